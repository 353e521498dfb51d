/*
 * Lists the episodes of the selected season as a grid of items. Each item carries a lock,
 * completed or progress badge and a miniature puzzle grid built from the episode's downloaded XML.
 * OnEnable starts DownloadEpisodesCoroutine, which fetches the season's episodes only when the
 * catalog has none cached; LoadEpisodes then rebuilds the list through InitializeEpisodeList. A
 * click on an item either opens the puzzle, unlocking it first for subscribers, or asks to buy the
 * season. The clicked item is kept in pendingEpisodeItem so the purchase callback can remove its
 * lock badge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MyPuzzleEpisodeListPanel : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject myPuzzleEpisodeItem;
    public Text subCategoryTitleText;
    public Text seasonTitleText;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;

    private MyEpisodeListItem pendingEpisodeItem;

    /// <summary>
    /// Registering this object's name as backPanelName is what lets Back react to Escape.
    /// </summary>
    void OnEnable ()
    {
        UIManagerScript.Instance.backPanelName = this.gameObject.name;

        PuzzleManager.SetResumeEpisodeName (homeButton, resumeButton, resumeButtonText, null);
        homeButton.SetActive (true);

        StartCoroutine(DownloadEpisodesCoroutine());
    }

    void Update()
    {
        Back ();
    }

    /// <summary>
    /// Acts only when Escape was pressed this frame, this panel is the current back panel and
    /// isOpenPopUp returns true.
    /// </summary>
    public void Back(){
        if(Input.GetKeyDown(KeyCode.Escape) && this.gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp()){
            OnBackButtonClick ();
        }
    }

    /// <summary>
    /// Old items are cleared before rebuilding. The grid height call gets episodes.Count / 3 in
    /// integer division, so 7 episodes pass 2 and 2 episodes pass 0.
    /// </summary>
    void LoadEpisodes()
    {
        Helper.ClearOldListItems (gridLayout);

        string categoryId = PuzzleCategoryManager.Instance.Category;
        string subCategoryId = PuzzleCategoryManager.Instance.SubCategory;
        string seasonId = PuzzleCategoryManager.Instance.Season;
        string subCategoryTitle = PuzzleCategoryManager.Instance.GetSubCategoryTitle (subCategoryId);
        string seasonTitle = PuzzleCategoryManager.Instance.GetSeasonTitle (seasonId);
        subCategoryTitleText.text = subCategoryTitle;
        seasonTitleText.text = seasonTitle;
        List<PuzzleMetadata> episodes = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisodes (seasonId);
        if (episodes != null) {
            for(int i=0; i<episodes.Count; i++) {
                PuzzleMetadata episode = episodes[i];
                InitializeEpisodeList (categoryId, subCategoryId, seasonId, episode.ID, i); 
            }
            Helper.SetGridHeight (gridLayout, scrollContent, episodes.Count/3);
        }

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    /// <summary>
    /// Shows at most one badge, checked in order. The lock shows when the season is not purchased,
    /// the player is not subscribed and the episode is not in the player's puzzles. Otherwise the
    /// completed badge shows, otherwise the resume badge with the percentage when progress is above
    /// 0. An unlocked episode with no progress shows no badge.
    /// </summary>
    void InitializeEpisodeList(string category, string subCategory, string seasonId, string episodeKey, int index)
    {
        // Reset for every item built, so after a reload no item is pending until the next click.
        pendingEpisodeItem = null;
        GameObject newListItem = Instantiate(myPuzzleEpisodeItem);
        MyEpisodeListItem uiItem = newListItem.GetComponent<MyEpisodeListItem> ();

        var title = PuzzleCategoryManager.Instance.GetEpisodeTitle(episodeKey);
        uiItem.Title.text = title;
        uiItem.CompleteObject.SetActive (false);
        uiItem.LockObject.SetActive (false);
        uiItem.ResumeObject.SetActive (false);

        if (!CSharpSingleton<PlayerStoreService>.Instance.IsSeasonPurchased (seasonId)
            && !CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed
            && !CSharpSingleton<PlayerService>.Instance.Player.puzzles.Contains(episodeKey)) {
            uiItem.LockObject.SetActive (true);
        } else if (PuzzleStateService.IsCompleted (episodeKey)) {
            uiItem.CompleteObject.SetActive (true);
        } else if (PuzzleStateService.GetProgress (episodeKey) > 0f) {
            uiItem.ResumeObject.SetActive (true);
            uiItem.ProgressText.text = PuzzleStateService.GetProgress(episodeKey) + "%";
        }

        PuzzleMetadata episode = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisode (episodeKey);
        uiItem.EpisodeNumberText.text = string.Format(Localize.GetWord(string.Empty, "E0{0}"), episode.Sequence);

        newListItem.name = title;
        newListItem.SetActive(true);
        // Passing false keeps the item's local layout values instead of preserving its world
        // position.
        newListItem.transform.SetParent(gridLayout.transform, false);
        newListItem.transform.localScale = Vector3.one;

        // Every item of the season shows the season image as its icon.
        string iconImgUrl = CSharpSingleton<PuzzleCatalogService>.Instance.GetSeason(seasonId).Season_img;
        LoadApiDataManager.Instance.DownloadImage (iconImgUrl, uiItem.Image, null);
        StartCoroutine (downloadXML(uiItem, episodeKey, uiItem.PuzzleGridObject));

        // Listeners are cleared before adding, so the item carries only this handler. Clicks are
        // ignored while busy is set around the miniature grid build.
        uiItem.Button.RemoveAllListeners ();
        uiItem.Button.AddListener (delegate {
            if (uiItem.busy) {
                return;
            }
            OnEpisodeClick (category, subCategory, seasonId, episodeKey, uiItem);
        });
    }

    /// <summary>
    /// Waits for the XML download, then builds the miniature grid from the cached local file.
    /// BuildGrid goes through the shared _UI_GridGenerator and _UI_XmlParser instances, whose cell
    /// list each build clears and refills.
    /// </summary>
    IEnumerator downloadXML(MyEpisodeListItem uiItem, string episodeKey, GameObject myPuzzleGrid){
        PuzzleMetadata puzzle = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisode (episodeKey);
        DownloadRequest request = new DownloadRequest (puzzle.XMLUrl);

        yield return request.Send();

        uiItem.busy = true;
        _UI_GridGenerator.Instance.BuildGrid (request.Response.cacheInfo.GetLocalFilePath (), myPuzzleGrid);

        uiItem.busy = false;
    }

    /// <summary>
    /// Entry is allowed when the season is purchased, the player is subscribed or the episode is
    /// unlocked. A subscriber who has neither the season nor an unlocked episode gets the episode
    /// unlocked first. Completed episodes, and episodes other than LastPlayedPuzzleId, get a fresh
    /// grid; only the last played unfinished one resumes.
    /// </summary>
    public void OnEpisodeClick(string categoryKey, string subCategoryKey, string seasonKey, string EpisodeKey, MyEpisodeListItem uiItem = null)
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        PuzzleCategoryManager.Instance.Episode = EpisodeKey;
        this.pendingEpisodeItem = uiItem;

        if (CSharpSingleton<PlayerStoreService>.Instance.IsSeasonPurchased(seasonKey)
            || CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed 
            || CSharpSingleton<PlayerStoreService>.Instance.IsEpisodeUnlocked (EpisodeKey))
        {
            PuzzleCategoryManager.Instance.isPlayingTodaysPuzzle = false;
            if (!CSharpSingleton<PlayerStoreService>.Instance.IsSeasonPurchased (seasonKey) &&
                CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed &&
                !CSharpSingleton<PlayerStoreService>.Instance.IsEpisodeUnlocked (EpisodeKey))
            {
                CSharpSingleton<PlayerStoreService>.Instance.SubscriberUnlockEpisode (CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisode (EpisodeKey));
            }
            if (PuzzleStateService.IsCompleted(EpisodeKey))
            {
                GameManagerScript.Instance.GenerateGrid (EpisodeKey, this.gameObject);
            }
            else if (EpisodeKey == PuzzleStateService.LastPlayedPuzzleId) 
            {
                GameManagerScript.Instance.ResumeGame (EpisodeKey, this.gameObject);
            }
            else 
            {
                GameManagerScript.Instance.GenerateGrid(EpisodeKey, this.gameObject);
            }
        } 
        else 
        {
            // Without access, confirming starts the purchase behind a processing alert when
            // balance.season_pass is above 0. With a balance of 0 it opens the subscription panel
            // on its SeasonPasses state instead.
            UIManagerScript.Instance.ShowConfirm (Localize.GetWord ("purchase_season", "Unlock Season?"), delegate {
                UIManagerScript.Instance.CloseAlertPanel ();
                PuzzleTitleSeason season = CSharpSingleton<PuzzleCatalogService>.Instance.GetSeason(seasonKey);

                if (CSharpSingleton<PlayerService>.Instance.Player.player.balance.season_pass > 0) {
                    UIManagerScript.Instance.ShowAlertProcessing ();
                    CSharpSingleton<PlayerStoreService>.Instance.PurchaseSeason(categoryKey, season, OnPurchaseSeasonComplete);
                } else {
                    UIManagerScript.Instance.subscriptionPanel.SetCurrentState (State.SeasonPasses);
                    UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
				}                
            });
        }
    }

    /// <summary>
    /// The success and error checks are separate, so a result that is successful and also carries
    /// an error text runs both branches. The lock badge is removed only when the returned season
    /// now counts as purchased or the player is subscribed.
    /// </summary>
    private void OnPurchaseSeasonComplete (BaseAPI callbackData)  
    {
        string alert = null; 

        if (callbackData.Success) 
        {
            ConsoleLog.LogError ("APIPurchaseSeason Success"); 
            APIPurchaseSeason response = callbackData as APIPurchaseSeason; 
            string purchasedSeasonId = response.Response.purchased_season;
            if (CSharpSingleton<PlayerStoreService>.Instance.IsSeasonPurchased (purchasedSeasonId) ||
                CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed) {
                this.pendingEpisodeItem.LockObject.SetActive (false);
            }
            UIManagerScript.Instance.CloseAlertPanel ();
        }

        if (!string.IsNullOrEmpty(callbackData.Error)) 
        {
            ConsoleLog.LogError ("APIPurchaseSeason Error: " + callbackData.Error); 
            alert = Localize.GetWord("purchase_season_complete_error", "Something went wrong =(");
            UIManagerScript.Instance.ShowAlert (alert);  
        }
    }

    public void OnBackButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnablePuzzleEpisodeListPanel = false;
        UIManagerScript.Instance.BackToPrevious();
    }

    public void OnSettingButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableSettingPanel = true;
    }

    public void OnPuzzleStoreButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }
        // Opens the store on the first catalog category, so the catalog must hold at least one
        // category.
        PuzzleCategoryManager.Instance.Category = CSharpSingleton<PuzzleCatalogService> .Instance.Categories[0].CategoryID;
        UIManagerScript.Instance.IsEnablePuzzleEpisodeListPanel = false;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleEpisodeListPanel = false;
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        GameManagerScript.Instance.ResumeGame (PuzzleStateService.LastPlayedPuzzleId, this.gameObject);
    }

    /// <summary>
    /// The progress panel stays up through the optional fetch. The season's episodes are requested
    /// only when the cached list is null or empty, and LoadEpisodes runs after the fetch finishes.
    /// </summary>
    IEnumerator DownloadEpisodesCoroutine()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }
        List<PuzzleMetadata> ep = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisodes (PuzzleCategoryManager.Instance.Season);
        if (ep == null || ep.Count == 0) {
            yield return StartCoroutine (CSharpSingleton<PuzzleCatalogService>.Instance.FetchSeasonEpisodes (PuzzleCategoryManager.Instance.Season));          
        }
        LoadEpisodes();
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change, 1f);

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }
}
