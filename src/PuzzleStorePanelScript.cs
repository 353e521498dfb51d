/*
 * Wires the store's top-level category buttons and handles this store screen's navigation buttons.
 * Start attaches a click listener to each catalog category's button by position, plus one extra
 * season-pass button. A click either opens the subscription panel or records the chosen category
 * and swaps this panel for the category panel. OnEnable records this panel as the current back
 * target, refreshes the resume and home buttons, and plays the screen-change sound, while Update
 * checks for Escape every frame. All panel switching goes through flags on the shared
 * UIManagerScript instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleStorePanelScript : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject[] storeCategoryItem;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;

    // Use this for initialization
    void Start()
    {
        LoadCategories();
    }


    void OnEnable()
    {
        UIManagerScript.Instance.backPanelName = this.gameObject.name;

        PuzzleManager.SetResumeEpisodeName(homeButton, resumeButton, resumeButtonText);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change);
    }

    // Update is called once per frame
    void Update()
    {
        Back();
    }

    public void Back()
    {
        // Escape acts here only while this panel is the recorded back target and isOpenPopUp
        // returns true; otherwise the key press is ignored by this panel.
        if (Input.GetKeyDown(KeyCode.Escape) && this.gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp())
        {
            OnBackButtonClick();
        }
    }

    private void LoadCategories()
    {
        // Category i is bound to storeCategoryItem[i], so the array needs at least as many entries
        // as the catalog has categories.
        for (int i = 0; i < PuzzleCatalogService.Instance.Categories.Count; i++)
        {
            InitializeCategory(PuzzleCatalogService.Instance.Categories[i].CategoryID, i);
        }

        // The season-pass entry is bound to the fourth button, index 3, with isInApp set so its
        // click opens the subscription panel instead of a category.
        InitializeCategory("Season Pass " + System.DateTime.Now.Year + "\n $ 4.99", 3, true);
    }

    private void InitializeCategory(string categoryTitleKey, int buttonIndex, bool isInApp = false)
    {
        GameObject storeTempObj = storeCategoryItem[buttonIndex];
        Button button = storeTempObj.GetComponent<Button>();
        // The lambda captures this call's key and flag, so each button reports its own category
        // when clicked.
        button.onClick.AddListener(() => OnStoreCategoryClick(categoryTitleKey, isInApp));
    }

    public void OnStoreCategoryClick(string category, bool isInApp)
    {
        if(isInApp)
        {
            UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
            return;
        }

        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        // The category is stored on the shared PuzzleCategoryManager before the category panel is
        // enabled, so it is already in place when that panel opens.
        PuzzleCategoryManager.Instance.Category = category;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStorePanel = false;
    }

    public void OnBackButtonClick()
    {
        // The progress panel is switched on here and off again at the end, so it finishes hidden
        // after this click.
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStorePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnSettingButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void OnMyPuzzleButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnablePuzzleStorePanel = false;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.store_mypuzzles);
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStorePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        // Example: a last played id of 42 gives persistentDataPath/42.xml; if that saved file does
        // not exist, no resume happens, but the button sound still plays.
        string filePath = Application.persistentDataPath + "/" + PuzzleStateService.LastPlayedPuzzleId + ".xml";

        if (File.Exists(filePath))
        {
            GameManagerScript.Instance.ResumeGame(PuzzleStateService.LastPlayedPuzzleId, this.gameObject);
        }

        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }
}
