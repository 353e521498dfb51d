/*
 * Central UI switchboard exposed through a static Instance set in Awake: it holds references to
 * the game's panels and opens or closes each through an IsEnable property whose getter reads the
 * panel's activeSelf and whose setter starts the WaitAndOpen coroutine. WaitAndOpen plays the
 * panel's show or hide animator trigger, toggles the shared backImage, and sets the panel active
 * after a wait. It also shows alert and confirm dialogs, listens for puzzle completion to offer
 * the rating dialog, refetches remote config on resume, and keeps a queue of panels to reopen
 * through BackToPrevious.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIManagerScript : MonoBehaviour {

    /// <summary>
    /// Set in Awake and never cleared, so Instance points at the last UIManagerScript to wake and
    /// is null before that.
    /// </summary>
    private static UIManagerScript uiInstance;
    public RatingDialog ratingDialog;

	public GameObject startUpPanel;
    public GameObject adSupportPanel;
    public GameObject backImage;
    public GameObject settingPanel;
    public GameObject MyPuzzlePanel;
    public GameObject puzzleEpisodeListPanel;
    public GameObject puzzleSeasonList;
    public GameObject puzzleStorePanel;
    public GameObject puzzleStoreCategoryList;
    public GameObject puzzleStoreSeasonList;
    public SubscriptionPanelScript subscriptionPanel;
    public GameObject puzzleHintPanel;
    public GameObject nextEpisodePanel;
    public GameObject seasonCompletePanel;
    public GameObject bySeasionPanel;
    public GameObject welcomePlanel;
    public GameObject purchaseComplete;
    public PurchaseWarningPanel purchaseWarning;
    public PurchasePassesCompletePanel purchasePassesCompletePanel;
    public GameObject progressPanel;
    public AlertPanel alertPanel;
    public AlertPanel confirmPanel;
    public GameObject fbLeaderboard;

    public GameObject subscriptionPanelPortrait;
    public GameObject subscriptionPanelLandscape;
    public GameObject nextEpisodePanelPortrait;
    public GameObject nextEpisodePanelLandscape;
    public GameObject settingPanelPortrait;
    public GameObject settingPanelLandscape;
    public GameObject puzzleHintPanelPortrait;
    public GameObject puzzleHintPanelLandscape;

    private int rateUsPanelCounter = 0;

    private string lastPanelname = string.Empty;
    public string backPanelName = string.Empty;
    /// <summary>
    /// Panels to reopen, filled by PutToBack and drained by BackToPrevious in first-in, first-out
    /// order.
    /// </summary>
    Queue<GameObject> orderBack = new Queue<GameObject>();

    void Awake ()
	{
		uiInstance = this;
        // The event is static, so the handler is removed in OnDestroy; otherwise the event would
        // keep calling into a destroyed manager.
        PuzzleStateService.OnPuzzleCompleted += OnPuzzleCompleted;
	}

    void OnDestroy()
    {
        PuzzleStateService.OnPuzzleCompleted -= OnPuzzleCompleted;
    }

    void OnPuzzleCompleted()
    {
        // Any puzzle completion can open the rating dialog, but only while RatingDialog.ShouldShow
        // is true.
        if (RatingDialog.ShouldShow)
        {
            ShowRatingDialog ();
        }
    }

    /// <summary>
    /// On resume (isPause false) and after yielding once, config is refetched only if
    /// RemoteConfigService has loaded before; a pause does nothing.
    /// </summary>
    IEnumerator OnApplicationPause(bool isPause)
    {
        yield return null;

        if (!isPause)
        {
            if (CSharpSingleton<RemoteConfigService>.Instance.Loaded)
            {
                yield return StartCoroutine(CSharpSingleton<RemoteConfigService>.Instance.FetchConfig());
            }
        }
    }

    public void ShowRatingDialog()
    {
        ratingDialog.gameObject.SetActive(true);
    }

    public void ShowMaintenance()
    {
        // Passes the English message as the default for the maintenance_closed key.
        string maintenanceText = Localize.GetWord("maintenance_closed", "Our server is down for maintenance! You can continue to play any puzzles you own in \"My Puzzles.\"");
        ShowAlert(maintenanceText);
    }

    public void ShowAlert(string alertText)
    {
        // Plain alert: close button shown and progress hidden, so the user can dismiss it.
        alertPanel.AlertText.text = alertText;
        alertPanel.CloseButtonObject.SetActive(true);
        alertPanel.ProgressObject.SetActive(false);
        alertPanel.gameObject.SetActive(true);
    }

    public void ShowAlertProcessing()
    {
        // Uses the same alertPanel as ShowAlert but hides the close button, so it stays up until
        // code calls CloseAlertPanel or replaces it through ShowAlert.
        string alertText = Localize.GetWord("purchase_processing", "Processing..");
        alertPanel.AlertText.text = alertText;
        alertPanel.ProgressObject.SetActive(true);
        alertPanel.CloseButtonObject.SetActive(false);
        alertPanel.gameObject.SetActive(true);
    }

    public void ShowConfirm(string confirmText, System.Action okCallback)
    {
        confirmPanel.AlertText.text = confirmText;
        confirmPanel.ProgressObject.SetActive(false);
        confirmPanel.CloseButtonObject.SetActive(true);
        confirmPanel.okButton.gameObject.SetActive(true);
        confirmPanel.gameObject.SetActive(true);

        // Clearing runtime listeners first keeps earlier confirms' callbacks from firing; the new
        // listener also removes itself, so okCallback runs at most once per ShowConfirm, and this
        // listener does not hide the panel.
        confirmPanel.okButton.onClick.RemoveAllListeners();
        confirmPanel.okButton.onClick.AddListener(() => {
            confirmPanel.okButton.onClick.RemoveAllListeners();
            if (okCallback != null)
            {
                okCallback();
            }
        });
    }

    /// <summary>
    /// Hides both dialogs at once, since alerts and confirms use separate panels.
    /// </summary>
    public void CloseAlertPanel()
    {
        alertPanel.gameObject.SetActive(false);
        confirmPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false when any of the subscription, ad-support, setting, season-complete or
    /// next-episode panels is active, and true only when all five are inactive.
    /// </summary>
    public bool isOpenPopUp()
    {
        if(Instance.IsEnableSubscriptionPanel || Instance.IsEnableAdSupportPanel || Instance.IsEnableSettingPanel || Instance.IsEnableSeasonCompletePanel || Instance.IsEnableNextEpisodePanel)
        {
            return false;
        }
        return true;

    }

    public static UIManagerScript Instance
	{
		get{ return uiInstance; }
	}

    /// <summary>
    /// Pattern shared by the IsEnable properties: both setter branches pass value as the background
    /// flag, so opening any panel shows backImage and closing any panel hides it even if another
    /// panel is still open. Right after setting false the getter can still read true, because
    /// deactivation happens after WaitAndOpen's yield.
    /// </summary>
    public bool IsEnableAdSupportPanel
    {
        get { return this.adSupportPanel.activeSelf; }
        set
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.adSupportPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.adSupportPanel, value, 0, false));
            }
        }
    }

    public bool IsEnableStartUpPanel
    {
        get { return this.startUpPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.startUpPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.startUpPanel, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleEpisodeListPanel
    {
        get { return this.puzzleEpisodeListPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleEpisodeListPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleEpisodeListPanel, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleSeasonList
    {
        get { return this.puzzleSeasonList.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleSeasonList, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleSeasonList, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleStorePanel
    {
        get { return this.puzzleStorePanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStorePanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStorePanel, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleStoreCategoryPanel
    {
        get { return this.puzzleStoreCategoryList.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStoreCategoryList, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStoreCategoryList, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleStoreSeasonListPanel
    {
        get { return this.puzzleStoreSeasonList.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStoreSeasonList, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleStoreSeasonList, value, 0, false));
            }
        }
    }

    public bool IsEnablePuzzleHintPanel
    {
        get { return this.puzzleHintPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleHintPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.puzzleHintPanel, value, 0, false));
            }
        }
    }

    public bool IsEnableNextEpisodePanel
    {
        get { return this.nextEpisodePanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.nextEpisodePanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.nextEpisodePanel, value, 0, false));
            }
        }
    }

    public bool IsEnableSeasonCompletePanel
    {
        get { return this.seasonCompletePanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.seasonCompletePanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.seasonCompletePanel, value, 0, false));
            }
        }
    }

    public bool IsEnableBySeasonPanel
    {
        get { return this.bySeasionPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.bySeasionPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.bySeasionPanel, value, 0, false));
            }
        }
    }

    public bool IsEnableProgressPanel
    {
        get { return this.progressPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.progressPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.progressPanel, value, 0, false));
            }
        }
    }

    public bool IsEnableMyPuzzlePanel
    {
        get { return this.MyPuzzlePanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.MyPuzzlePanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.MyPuzzlePanel, value, 0, false));
            }
        }
    }

    /// <summary>
    /// value doubles as the background flag here too, and closing also calls HideAllTabs on the
    /// subscription panel right away, before the coroutine deactivates it.
    /// </summary>
    public bool IsEnableSubscriptionPanel
    {
        get { return this.subscriptionPanel.gameObject.activeSelf; }
        set 
        {
            StartCoroutine (this.WaitAndOpen (this.subscriptionPanel.gameObject, value, 0, value));

            if (!value) {
                this.subscriptionPanel.HideAllTabs ();
            }
        }
    }
        
    public bool IsEnablePurchasePassesCompletePanel
    {
        get { return this.purchasePassesCompletePanel.gameObject.activeSelf; }
        set 
        {
            // Same form as the subscription setter, without any extra cleanup on close.
            StartCoroutine (this.WaitAndOpen (this.purchasePassesCompletePanel.gameObject, value, 0, value));
        }
    }

    public bool IsEnableFBLeaderboar
    {
        get { return this.fbLeaderboard.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.fbLeaderboard, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.fbLeaderboard, value, 0, false));
            }
        }
    }

    public bool IsEnableSettingPanel
    {
        get { return this.settingPanel.activeSelf; }
        set 
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.settingPanel, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.settingPanel, value, 0, false));
            }
        }
    }

	public bool IsEnableWelcomePanel
	{
		get { return this.welcomePlanel.activeSelf; }
		set 
		{
			if (value)
			{
				StartCoroutine(this.WaitAndOpen(this.welcomePlanel, value, 0, true));
			}
			else
			{
				StartCoroutine(this.WaitAndOpen(this.welcomePlanel, value, 0, false));
			}
		}
	}

	public bool IsEnablePurchaseCompletePanel
	{
		get { return this.purchaseComplete.activeSelf; }
		set
		{
			if (value)
			{
				StartCoroutine(this.WaitAndOpen(this.purchaseComplete, value, 0, true));
			}
			else
			{
				StartCoroutine(this.WaitAndOpen(this.purchaseComplete, value, 0, false));
			}
		}
	}

    public bool IsEnablePurchaseWarningPanel
    {
        get { return this.purchaseWarning.gameObject.activeSelf; }
        set
        {
            if (value)
            {
                StartCoroutine(this.WaitAndOpen(this.purchaseWarning.gameObject, value, 0, true));
            }
            else
            {
                StartCoroutine(this.WaitAndOpen(this.purchaseWarning.gameObject, value, 0, false));
            }
        }
    }

    public string LastPanelName
    {
        get { return this.lastPanelname; }
        set { this.lastPanelname = value; }
    }

    public int RateUsPanelCounter
    {
        get { return this.rateUsPanelCounter; }
        set { this.rateUsPanelCounter = value; }
    }

    /// <summary>
    /// Persisted in PlayerPrefs under isOpenRateUsPanel: a stored 0 or a missing key reads true,
    /// and setting false stores 1, so the choice survives restarts.
    /// </summary>
    public bool IsOpenRateUsPanel
    {
        get
        {
            if (PlayerPrefs.GetInt("isOpenRateUsPanel", 0) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isOpenRateUsPanel", 0);
            }
            else
            {
                PlayerPrefs.SetInt("isOpenRateUsPanel", 1);
            }
        }
    }

    /// <summary>
    /// Queued panels are not hidden here; this only records them for BackToPrevious.
    /// </summary>
    public void PutToBack(GameObject panel)
    {
        orderBack.Enqueue(panel);

    }

    /// <summary>
    /// Opens the oldest queued panel with the background shown, e.g. after PutToBack(A) then
    /// PutToBack(B) the first call reopens A; an empty queue does nothing.
    /// </summary>
    public void BackToPrevious()
    {
        if (orderBack.Count == 0) return;
        GameObject gm = orderBack.Dequeue();
        StartCoroutine(this.WaitAndOpen(gm, true, 0, true));
    }

    /// <summary>
    /// With an Animator, opening activates the panel at once and fires "show", while closing fires
    /// "hide" and leaves the panel active until the wait ends; without one, the panel's state
    /// changes only after the wait. backImage follows isEnableBackground immediately.
    /// </summary>
    IEnumerator WaitAndOpen(GameObject gm ,bool isEnable,float t,bool isEnableBackground)
    {
        Animator animPanel = gm.GetComponent<Animator>();

        if (animPanel != null)
        {
            if(isEnable)
            {
                gm.SetActive(true);
                animPanel.SetTrigger("show");
            }
            else
            {
                animPanel.SetTrigger("hide");
            }
        }

        if (isEnableBackground)
        {
            backImage.SetActive(true);
        }
        else
        {
            backImage.SetActive(false);
        }
        // t delays the final SetActive; every caller in this class passes 0.
        yield return new WaitForSeconds(t);
        gm.SetActive(isEnable);
    }

    /// <summary>
    /// Slides the panel's anchoredPosition from from to to over time seconds: i grows by
    /// deltaTime/time each frame, e.g. time 0.5 at 60 fps adds about 0.033 per frame and reaches 1
    /// in about 30 frames, and Lerp clamps an overshoot to exactly to. It uses scaled deltaTime, so
    /// it stalls while Time.timeScale is 0.
    /// </summary>
    IEnumerator Move(GameObject gm, Vector2 from, Vector2 to, float time)
    {

        float rate = 1 / time;
        float i = 0;
        // The panel must have a RectTransform; otherwise GetComponent returns null and the first
        // step fails.
        RectTransform rectTrans = gm.GetComponent<RectTransform>();
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            rectTrans.anchoredPosition = Vector2.Lerp(from, to, i);
            yield return 0;
        }
    }
		
}
