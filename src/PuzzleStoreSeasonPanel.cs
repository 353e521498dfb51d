/*
 * Lists the seasons of the chosen sub category, shows whether each one is owned, and lets the
 * player open an owned season or unlock one. OnEnable fetches the seasons and rebuilds the list.
 * It also subscribes to player data changes, so a new subscription hides the subscribe button and
 * redraws the list with every season owned. Tapping a season either shows its episodes or, after a
 * confirm dialog, spends a season pass through PlayerStoreService. The tapped item is kept in
 * pendingPurchaseItem so the purchase callback can mark it owned. Category and sub category keys
 * come from PuzzleCategoryManager, and season data comes from PuzzleCatalogService.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

public class PuzzleStoreSeasonPanel : MonoBehaviour
{

    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject storeSeasonItem;
    public Text categoryTitleText;
    public Text subCategoryTitleText;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;
    public Text TotalSeasonText;

    /// <summary>
    /// Shown only to players without a subscription; footerDummyObject takes its place for
    /// subscribed players.
    /// </summary>
    [SerializeField] private GameObject subscriptionButtonObject;
    [SerializeField] private GameObject footerDummyObject;
	/// <summary>
	/// The item whose season the player last tapped; it is set on click and read by
	/// OnPurchaseSeasonComplete to switch that item to owned.
	/// </summary>
	private StoreSeasonItem pendingPurchaseItem;

    void OnEnable()
    {
        UIManagerScript.Instance.backPanelName = this.gameObject.name;

        StartCoroutine(LoadSeasons());
        PuzzleManager.SetResumeEpisodeName(homeButton, resumeButton, resumeButtonText);

        // Removing the handler before adding it leaves exactly one subscription even if OnEnable
        // runs again, and OnDisable removes it so a hidden panel does not react.
        PlayerService.Instance.OnPlayerDataChanged -= OnPlayerDataChanged;
        PlayerService.Instance.OnPlayerDataChanged += OnPlayerDataChanged;

        if (PlayerService.Instance.Player.IsSubscribed)
        {
            subscriptionButtonObject.SetActive(false);
            footerDummyObject.SetActive(true);
        }
        else
        {
            subscriptionButtonObject.SetActive(true);
            footerDummyObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        PlayerService.Instance.OnPlayerDataChanged -= OnPlayerDataChanged;
    }

    private void OnPlayerDataChanged()
    {
        if (PlayerService.Instance.Player.IsSubscribed)
        {
            subscriptionButtonObject.SetActive(false);
            footerDummyObject.SetActive(true);
            // The list is rebuilt only when the player becomes subscribed, because every item then
            // has to switch to its owned state.
            StartCoroutine(LoadSeasons());
        }
        else
        {
            subscriptionButtonObject.SetActive(true);
            footerDummyObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Back();
    }

    public void Back()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && this.gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp())
        {
            OnBackButtonClick();
        }
    }

    private IEnumerator LoadSeasons()
    {
        // Waits until the sub category's season list has been fetched before reading it.
        yield return StartCoroutine(PuzzleCatalogService.Instance.FetchTitleSeasons(PuzzleCategoryManager.Instance.SubCategory));

        List<PuzzleTitleSeason> seasons = PuzzleCatalogService.Instance.GetSeasons(PuzzleCategoryManager.Instance.SubCategory);

        foreach (PuzzleTitleSeason season in seasons)
        {
            // Episode fetches are started for each season but not awaited, so the list below is
            // built while they may still be running.
            StartCoroutine(PuzzleCatalogService.Instance.FetchSeasonEpisodes(season.SeasonID));
        }

        UIManagerScript.Instance.IsEnableProgressPanel = false;

        // Old items are cleared so a rebuild does not append to the previous list.
        Helper.ClearOldListItems(gridLayout);

        string category = PuzzleCategoryManager.Instance.Category;
        string subCategory = PuzzleCategoryManager.Instance.SubCategory;

        categoryTitleText.text = PuzzleCategoryManager.Instance.GetCategoryTitle(category);
        subCategoryTitleText.text = PuzzleCategoryManager.Instance.GetSubCategoryTitle(subCategory);

        TotalSeasonText.text = string.Empty;

        // With no seasons, the total text stays empty and no items are created.
        if (seasons != null && seasons.Count > 0)
        {
            TotalSeasonText.text = GetSeasonTitleText(seasons.Count);

            foreach (PuzzleTitleSeason season in seasons)
            {
                InitializeSeasonList(category, subCategory, season.SeasonID);
            }
        }

        Helper.SetGridHeight(gridLayout, scrollContent, -1);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change);
    }

    /// <summary>
    /// Builds the header from a localized format and a singular or plural word. With the default
    /// strings, 3 gives "3 Seasons Available!" and 1 gives "1 Season Available!", while a value of
    /// 0 or less leaves the word empty.
    /// </summary>
    private string GetSeasonTitleText(int seasonAmount)
    {
        string topSeasonText = Localize.GetWord("season_toptext", "{0} {1} Available!");
        string seasonString = string.Empty;

        if (seasonAmount > 1)
        {
            seasonString = Localize.GetWord("seasons_text", "Seasons");
        }
        else if (seasonAmount == 1)
        {
            seasonString = Localize.GetWord("season_text", "Season");
        }

        return string.Format(topSeasonText, seasonAmount, seasonString);
    }

    private void InitializeSeasonList(string categoryKey, string subCategoryKey, string seasonKey)
    {
	    // Cleared on every item build, so a rebuild forgets any earlier tap.
	    pendingPurchaseItem = null;
	    
        string seasonTitle = PuzzleCategoryManager.Instance.GetSeasonTitle(seasonKey);
        PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(seasonKey);

        GameObject storeTempObj = GameObject.Instantiate(storeSeasonItem);
        storeTempObj.name = seasonTitle;
        storeTempObj.SetActive(true);
        storeTempObj.transform.SetParent(gridLayout.transform, false);
        storeTempObj.transform.localScale = Vector3.one;

        StoreSeasonItem uiItem = storeTempObj.GetComponent<StoreSeasonItem>();
        uiItem.LoadingObject.SetActive(true);

        // Existing listeners are removed first so only the two added here respond; the analytics
        // listener is added before the store click and runs first.
        uiItem.Button.RemoveAllListeners();
        uiItem.Button.AddListener(() => OnSeasonItemClickAnalyticsListener(seasonTitle));

        // A season with a sequence value shows it together with the episode count, for example
        // "Season 2 : 10 Episodes" with the default text; otherwise the item shows only "10
        // Episodes".
        if (!string.IsNullOrEmpty(season.Sequence))
        {
            uiItem.SeasonInfoText.text = string.Format(Localize.GetWord("season_non_owned_text", "Season {0} : {1} Episodes"), season.Sequence, season.Episode_count);
        }
        else
        {
            uiItem.SeasonInfoText.text = string.Format(Localize.GetWord("season_non_owned_no_season", "{0} Episodes"), season.Episode_count);
        }

        // A season counts as owned if it was bought or if the player is subscribed.
        if (PlayerStoreService.Instance.IsSeasonPurchased(seasonKey) || PlayerService.Instance.Player.IsSubscribed)
        {
            uiItem.AlreadyOwnedObject.SetActive(true);
            uiItem.NonOwnedObject.SetActive(false);
        }
        else
        {
            uiItem.NonOwnedObject.SetActive(true);
            uiItem.AlreadyOwnedObject.SetActive(false);
        }

        uiItem.Button.AddListener(() => OnStoreSeasonClick(uiItem, categoryKey, subCategoryKey, seasonKey));

        uiItem.NewestImageObject.SetActive(false);

        // The loading indicator stays visible until DownloadImage invokes this callback.
        Action cbAfterLoadNonOwnImage = () =>
        {
            uiItem.LoadingObject.SetActive(false);
        };

        string imageUrl = PuzzleCatalogService.Instance.GetSeason(seasonKey).Season_img;

        LoadApiDataManager.Instance.DownloadImage(imageUrl, uiItem.SeasonImage, cbAfterLoadNonOwnImage);
    }

    public void OnStoreSeasonClick(StoreSeasonItem uiItem, string category, string subCategory, string seasonKey)
    {
	    // Stored before any branch, so the purchase callback knows which item to update.
	    pendingPurchaseItem = uiItem;
	    
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        // Owned seasons open directly, without a confirm dialog.
        if (PlayerStoreService.Instance.IsSeasonPurchased(seasonKey) || PlayerService.Instance.Player.IsSubscribed)
        {
            ShowEpisodes(category, subCategory, seasonKey);

            return;
        }

        UIManagerScript.Instance.ShowConfirm(Localize.GetWord("purchase_season", "Unlock Season?"), () =>
        {
            UIManagerScript.Instance.CloseAlertPanel();

            PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(seasonKey);
            // A season pass is spent only when the balance holds at least one; otherwise the
            // subscription panel opens on its season-pass page.
            if(PlayerService.Instance.Player.player.balance.season_pass > 0)
            {
                UIManagerScript.Instance.ShowAlertProcessing();
                PlayerStoreService.Instance.PurchaseSeason(category, season, OnPurchaseSeasonComplete);
                return;
            }

            UIManagerScript.Instance.subscriptionPanel.SetCurrentState(State.SeasonPasses);
            UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
        });
    }

    /// <summary>
    /// Hides this panel, hands the season to the season list panel to show its episodes, then
    /// passes this object to PutToBack.
    /// </summary>
    private void ShowEpisodes(string category, string subCategory, string seasonKey)
    {
        UIManagerScript.Instance.IsEnablePuzzleStoreSeasonListPanel = false;
        UIManagerScript.Instance.puzzleSeasonList.GetComponent<MyPuzzleSeasonListPanel>().OnSeasonClick(category, subCategory, seasonKey);
        UIManagerScript.Instance.PutToBack(this.gameObject);
    }

    public void OnSeasonItemClickAnalyticsListener(string seasonName)
    {
        ConsoleLog.Log(seasonName);
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(seasonName);
    }

    /// <summary>
    /// Receives the result of PurchaseSeason. On success, it reads the category and sub category
    /// from the request parameters and the season from the response. It marks the tapped item owned
    /// if the services now report ownership, closes the processing alert, and then shows the
    /// episodes. Players not logged in to Facebook first see the purchase complete panel, which
    /// runs ShowEpisodes through its callback.
    /// </summary>
    private void OnPurchaseSeasonComplete(BaseAPI callbackData)
    {
        string message = null;

        if(callbackData.Success)
        {
            ConsoleLog.Log("APIPurchaseSeason Success");

            APIPurchaseSeason result = callbackData as APIPurchaseSeason;

            string category = result.Parameter.category_id;
            string subCategory = result.Parameter.subcategory_id;
            string seasonKey = result.Response.purchased_season;

			// Ownership is checked again through the services rather than taken from Success
			// alone.
			if (PlayerStoreService.Instance.IsSeasonPurchased(seasonKey) || PlayerService.Instance.Player.IsSubscribed)
			{
				pendingPurchaseItem.AlreadyOwnedObject.SetActive(true);
				pendingPurchaseItem.NonOwnedObject.SetActive(false);
			}
			
			UIManagerScript.Instance.CloseAlertPanel();

            if (!SA_Singleton<SPFacebook>.instance.IsLoggedIn)
            {
                PurchaseCompletePanelScript.callback = () =>
                {
                    ShowEpisodes(category, subCategory, seasonKey);
                };

                UIManagerScript.Instance.IsEnablePurchaseCompletePanel = true;
            }
            else
            {
                ShowEpisodes(category, subCategory, seasonKey);
            }
        }

        // The error is checked separately from Success, so any result carrying an error message
        // shows the alert.
        if(!string.IsNullOrEmpty(callbackData.Error))
        {
            ConsoleLog.LogError("APIPurchaseSeason Error: " + callbackData.Error);

            message = Localize.GetWord("purchase_season_complete_error", "Something went wrong =(");
            UIManagerScript.Instance.ShowAlert(message);
        }
    }

    public void OnBackButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        // Unlike the home button, this leaves the progress panel on while the category panel is
        // enabled.
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStoreSeasonListPanel = false;

        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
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

        UIManagerScript.Instance.IsEnablePuzzleStoreSeasonListPanel = false;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.store_mypuzzles);
    }

    public void OnSubscriptionButtonClick()
    {
        // Opens the subscription panel on its subscription page rather than on its season-pass
        // page.
        UIManagerScript.Instance.subscriptionPanel.SetCurrentState(State.Subscription);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStoreSeasonListPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        // Resumes the last played puzzle without first checking for its saved file.
        GameManagerScript.Instance.ResumeGame(PuzzleStateService.LastPlayedPuzzleId, this.gameObject);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }
}
