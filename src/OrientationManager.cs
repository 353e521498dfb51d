/*
 * Switches the puzzle screen's UI between portrait and landscape layouts every frame. Awake
 * publishes the instance. Start caches the canvas scaler's original match value and fills in the
 * fixed anchor, pivot, size and position values for the grid background, keyboard panel and title
 * panel. Update forces portrait while the play area is off and allows auto-rotation while it is
 * on. It then applies the layout for whatever orientation Screen reports, and shows the landscape
 * or portrait copy of each UIManagerScript panel according to isLandscapeOrientation. Start must
 * run before the first Update, because Update uses the scaler that Start caches.
 */
using UnityEngine;
using UnityEngine.UI;

#region

public class OrientationManager : MonoBehaviour
{
    #region private members

    /// <summary>
    /// Holds the last instance to run Awake; Instance returns null until some Awake has run.
    /// </summary>
    private static OrientationManager orientationInstance;
    private Vector2 landScapeImgGridAnchorMin;
    private Vector2 landScapeImgGridAnchorMax;
    private Vector2 landScapeImgGridPosition;
    private Vector2 portraitImgGridAnchorMin;
    private Vector2 portraitImgGridAnchorMax;
    private Vector2 portraitImgGridPosition;
    private Vector2 landScapeKeyBoardAnchorMin;
    private Vector2 landScapeKeyBoardAnchorMax;
    private Vector2 landscapeKeyboardPivot;

    private Vector2 landScapeKeyBoardSize;
    private Vector2 landScapeKeyBoardPosition;
    private Vector2 portraitKeyBoardAnchorMin;
    private Vector2 portraitKeyBoardAnchorMax;
    /// <summary>
    /// Set explicitly to zero, so the portrait keyboard pivots on its bottom-left corner.
    /// </summary>
    private Vector2 portraitKeyboardPivot = Vector2.zero;
    private Vector2 portraitKeyBoardSize;
    private Vector2 portraitKeyBoardPosition;
    private Vector2 landScapeTitleAnchorMin;
    private Vector2 landScapeTitleAnchorMax;
    private Vector2 landscapeTitlePivot;
    private Vector2 landScapeTitleAnchorPosition;
    private Vector2 portraitTitleAnchorMin;
    private Vector2 portraitTitleAnchorMax;
    private CanvasScaler canvasscaler;
    /// <summary>
    /// Holds the canvas scaler's match value, captured in Start before any landscape change and
    /// written back whenever portrait is applied.
    /// </summary>
    private float portraitMatchWidthOrHeight;
    /// <summary>
    /// Drives Update: false locks the screen to portrait, and true allows auto-rotation and the
    /// landscape layout.
    /// </summary>
    public bool isPlayAreaOn;
    /// <summary>
    /// Set by Update; it chooses which copy of each panel OnLandscapeOrientation or
    /// OnPortraitOrietation shows.
    /// </summary>
    public bool isLandscapeOrientation;
    /// <summary>
    /// The images grid panel rect transform.
    /// </summary>
    public RectTransform imgGridPanelRectTransform;
    /// <summary>
    /// The grid background.
    /// </summary>
    public RectTransform gridBackground;
    /// <summary>
    /// The keyboard panel rect transform.
    /// </summary>
    public RectTransform keyboardPanelRectTransform;
    /// <summary>
    /// The title panel rect transform.
    /// </summary>
    public RectTransform TitlePanel;
    public Canvas canvas;



    #endregion

    #region accessor functions

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static OrientationManager Instance
    {
        get
        {
            return orientationInstance;
        }
	
    }

    #endregion

    #region custom methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        orientationInstance = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {

        canvasscaler = canvas.GetComponent<CanvasScaler>();
        // This is read before Update ever writes 0.5, so it keeps the inspector value for use in
        // portrait.
        portraitMatchWidthOrHeight = canvasscaler.matchWidthOrHeight;
        landScapeImgGridAnchorMin = new Vector2(0, 0.5f);
        landScapeImgGridAnchorMax = new Vector2(0, 0.5f);
        landScapeImgGridPosition = new Vector2(-42.9f, 174);
        portraitImgGridAnchorMin = new Vector2(0.5f, 0.5f);
        portraitImgGridAnchorMax = new Vector2(0.5f, 0.5f);
        portraitImgGridPosition = new Vector2(-181.4045f, 228.5f);
        landScapeKeyBoardAnchorMin = new Vector2(1f, 0);
        landScapeKeyBoardAnchorMax = new Vector2(1, 1);
        landscapeKeyboardPivot = new Vector2(1f, 0.5f);
        landScapeKeyBoardSize = new Vector2(204,0);
        landScapeKeyBoardPosition = new Vector2(0, 0);
        portraitKeyBoardAnchorMin = new Vector2(0, 0);
        portraitKeyBoardAnchorMax = new Vector2(1, 0);
        portraitKeyBoardPosition = new Vector2(0, 0);
        portraitKeyBoardSize = new Vector2(0,152);
        landScapeTitleAnchorMin = new Vector2(1, 1);
        landScapeTitleAnchorMax = new Vector2(1, 1);
        landscapeTitlePivot = new Vector2(1, 1);
        landScapeTitleAnchorPosition = new Vector2(0, 0);
        portraitTitleAnchorMin = new Vector2(0, 1);
        portraitTitleAnchorMax = new Vector2(1, 1);
        Debug.Log("ScreenOrientation="+Screen.orientation);
    }

    /// <summary>
    /// Raises the landscape orientation event.
    /// </summary>
    void OnLandscapeOrientation()
    {

        // Each condition gates one landscape and portrait pair of objects; when a condition fails,
        // that pair is left as it was.
        if (UIManagerScript.Instance.IsEnableSettingPanel)
        {
            UIManagerScript.Instance.settingPanelLandscape.SetActive(true);
            UIManagerScript.Instance.settingPanelPortrait.SetActive(false);
        }
        if (UIManagerScript.Instance.subscriptionPanel)
        {
            UIManagerScript.Instance.subscriptionPanelLandscape.SetActive(true);
            UIManagerScript.Instance.subscriptionPanelPortrait.SetActive(false);
        }

        if (UIManagerScript.Instance.nextEpisodePanel)
        {
            UIManagerScript.Instance.nextEpisodePanelLandscape.SetActive(true);
            UIManagerScript.Instance.nextEpisodePanelPortrait.SetActive(false);
        }
        if (UIManagerScript.Instance.puzzleHintPanel)
        {
            UIManagerScript.Instance.puzzleHintPanelLandscape.SetActive(true);
            UIManagerScript.Instance.puzzleHintPanelPortrait.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the portrait orietation event.
    /// </summary>
    void OnPortraitOrietation()
    {

        // Mirrors OnLandscapeOrientation with the active flags swapped.
        if (UIManagerScript.Instance.IsEnableSettingPanel)
        {
            UIManagerScript.Instance.settingPanelPortrait.SetActive(true);
            UIManagerScript.Instance.settingPanelLandscape.SetActive(false);
        }
        if (UIManagerScript.Instance.subscriptionPanel)
        {
            UIManagerScript.Instance.subscriptionPanelLandscape.SetActive(false);
            UIManagerScript.Instance.subscriptionPanelPortrait.SetActive(true);
        }
        if (UIManagerScript.Instance.nextEpisodePanel)
        {
            UIManagerScript.Instance.nextEpisodePanelLandscape.SetActive(false);
            UIManagerScript.Instance.nextEpisodePanelPortrait.SetActive(true);
        }

        if (UIManagerScript.Instance.puzzleHintPanel)
        {
            UIManagerScript.Instance.puzzleHintPanelLandscape.SetActive(false);
            UIManagerScript.Instance.puzzleHintPanelPortrait.SetActive(true);
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Update runs every frame, so the orientation request and the layout are reapplied
        // continuously, not only when the orientation changes.
        if (!isPlayAreaOn)
        {
            Screen.orientation = ScreenOrientation.Portrait;
            isLandscapeOrientation = false;
        }
        else 
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        // When Screen reports any landscape value and the play area is on, the landscape layout
        // applies; with the play area off, this branch changes nothing.
        if (Screen.orientation==ScreenOrientation.Landscape||Screen.orientation==ScreenOrientation.LandscapeLeft||Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            if (isPlayAreaOn)
            {
                // A value of 0.5 weighs width and height equally when the canvas is scaled.
                canvasscaler.matchWidthOrHeight = 0.5f;
                isLandscapeOrientation = true;
                gridBackground.anchorMin = landScapeImgGridAnchorMin;
                gridBackground.anchorMax = landScapeImgGridAnchorMax;
                gridBackground.anchoredPosition = landScapeImgGridPosition;
                // Anchors (1,0) to (1,1) stretch the keyboard down the right edge; because its
                // horizontal anchors meet, sizeDelta.x of 204 becomes its width.
                keyboardPanelRectTransform.anchorMin = landScapeKeyBoardAnchorMin;
                keyboardPanelRectTransform.anchorMax = landScapeKeyBoardAnchorMax;
                keyboardPanelRectTransform.pivot = landscapeKeyboardPivot;
                keyboardPanelRectTransform.sizeDelta = new Vector2(landScapeKeyBoardSize.x, keyboardPanelRectTransform.sizeDelta.y);
                keyboardPanelRectTransform.anchoredPosition = new Vector2(landScapeKeyBoardPosition.x, keyboardPanelRectTransform.anchoredPosition.y);
                // The zero vertical offsets come after sizeDelta, so the keyboard fills the full
                // height whatever its earlier height was.
                keyboardPanelRectTransform.offsetMin = new Vector2(keyboardPanelRectTransform.offsetMin.x, 0);
                keyboardPanelRectTransform.offsetMax = new Vector2(keyboardPanelRectTransform.offsetMax.x, 0);
                TitlePanel.anchorMin = landScapeTitleAnchorMin;
                TitlePanel.anchorMax = landScapeTitleAnchorMax;
                TitlePanel.pivot = landscapeTitlePivot;
                // The title copies the keyboard width, 204 here, so it forms a column above the
                // keyboard in the top-right corner.
                TitlePanel.sizeDelta = new Vector2(keyboardPanelRectTransform.sizeDelta.x, TitlePanel.sizeDelta.y);
                TitlePanel.anchoredPosition = landScapeTitleAnchorPosition;
                Debug.Log("ScreenOrientation in if="+Screen.orientation);
            }

        }
        else if (Screen.orientation == ScreenOrientation.Portrait)
        {
            isLandscapeOrientation = false;
            canvasscaler.matchWidthOrHeight = portraitMatchWidthOrHeight;
            gridBackground.anchorMin = portraitImgGridAnchorMin;
            gridBackground.anchorMax = portraitImgGridAnchorMax;
            gridBackground.anchoredPosition = portraitImgGridPosition;
            // Anchors (0,0) to (1,0) stretch the keyboard along the bottom edge with a height of
            // 152, and the zero horizontal offsets below make it span the full width.
            keyboardPanelRectTransform.anchorMin = portraitKeyBoardAnchorMin;
            keyboardPanelRectTransform.anchorMax = portraitKeyBoardAnchorMax;
            keyboardPanelRectTransform.pivot = portraitKeyboardPivot;
            keyboardPanelRectTransform.sizeDelta = new Vector2(keyboardPanelRectTransform.sizeDelta.x, portraitKeyBoardSize.y);
            keyboardPanelRectTransform.anchoredPosition = new Vector2(keyboardPanelRectTransform.anchoredPosition.x, portraitKeyBoardPosition.y);
            keyboardPanelRectTransform.offsetMax = new Vector2(0, keyboardPanelRectTransform.offsetMax.y);
            keyboardPanelRectTransform.offsetMin = new Vector2(0, keyboardPanelRectTransform.offsetMin.y);
            TitlePanel.anchorMin = portraitTitleAnchorMin;
            TitlePanel.anchorMax = portraitTitleAnchorMax;
            // With stretched anchors and zero horizontal offsets, the keyboard's sizeDelta.x is 0,
            // so the title also gets 0 and spans exactly its full-width anchors.
            TitlePanel.sizeDelta = new Vector2(keyboardPanelRectTransform.sizeDelta.x, TitlePanel.sizeDelta.y);

        }

        // This runs every frame in both orientations, so the panels that pass their checks are
        // switched again continuously.
        if (isLandscapeOrientation)
        {
            OnLandscapeOrientation();
        }
        else
        {
            OnPortraitOrietation();
        }
    }

    #endregion
}

#endregion
