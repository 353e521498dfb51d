/*
 * Runs the popup shown when an episode ends. On enable it resolves the episode's title and season
 * from the catalog, fetching and waiting for any that are missing. It sends the completion
 * analytics once per puzzle state, shows the season image, rebuilds the finished grid from the
 * puzzle's XML file and plays the success or failure sound and animation. Its buttons close the
 * popup, start the next puzzle offered by the hint button, go home, or share on Facebook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NextEpisodePanelScript : MonoBehaviour
{
    public GridLayoutGroup myEpisodeGrid;
    public HintButtonUI hintButtonUI;

    [SerializeField]
    Text homeOrNextText;
    [SerializeField]
    Text moreHintText;
    [SerializeField]
    Image episodeImage;

    public Animator episodeCompleteAnimator;

    /// <summary>
    /// Keys passed to Localize.GetWord for the button label; the literal fallbacks are used when a
    /// key has no entry.
    /// </summary>
    public string homeCSV = "win_popup_home";
    public string nextepisodeCSV = "win_popup_next";
    public string hintCSV = "puzzle_button_hints";

    void OnEnable ()
    {
        StartCoroutine (RenderingRoutine());
    }

    IEnumerator RenderingRoutine () {
        Helper.ClearOldListItems (myEpisodeGrid);

        PuzzleState state = PuzzleStateService.CurrentPuzzleState;
        PuzzleMetadata puzzle = PuzzleCatalogService.Instance.GetEpisode(state.puzzleId);
        PuzzleTitle title = PuzzleCatalogService.Instance.GetTitle(puzzle.SubCategoryID);
        PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(puzzle.SeasonID);

        // Missing entries are fetched on UIManagerScript, then the catalog is polled each frame
        // until they appear.
        if(season == null || title == null)
        {
            if (title == null)
            {
                UIManagerScript.Instance.StartCoroutine(PuzzleCatalogService.Instance.FetchTitles(puzzle.CategoryID));
            }

            if (season == null)
            {
                UIManagerScript.Instance.StartCoroutine(PuzzleCatalogService.Instance.FetchTitleSeasons(puzzle.SubCategoryID));
            }

            yield return new WaitUntil(() => 
            {
                title = PuzzleCatalogService.Instance.GetTitle (puzzle.SubCategoryID);
                season = PuzzleCatalogService.Instance.GetSeason(puzzle.SeasonID);
                // Once the analytic has been sent, the title is no longer needed and only the
                // season is waited for; title may then stay null, but below it is read only for
                // the analytic.
                return (state.completionAnalyticSent || title != null) && season != null;
            });
        }

        // The sent flag is saved with the puzzle state, so reopening the popup for the same puzzle
        // does not send the completion events again.
        if (!state.completionAnalyticSent)
        {
            SendAnalytic(title.SubCategoryName, season.Season_Name, puzzle.FormatedName);
            state.completionAnalyticSent = true;
            PuzzleStateService.SaveCurrentPuzzleState();
        }

        LoadApiDataManager.Instance.DownloadImage(season.Season_img, episodeImage);
        // The grid build runs as its own coroutine, alongside the rest of this routine.
        StartCoroutine(downloadXML(puzzle.SeasonID, myEpisodeGrid.gameObject));

        // The success or failure media choice comes from PuzzleStateService.IsCompleted for the
        // episode itself.
        bool isComplete = PuzzleStateService.IsCompleted(puzzle.ID);
        if (PuzzleCategoryManager.Instance.isPlayingTodaysPuzzle) {
            homeOrNextText.text = Localize.GetWord (homeCSV, "HOME");
        } else {
            homeOrNextText.text = Localize.GetWord (nextepisodeCSV, "NEXT EPISODE");
        }
        PlayMedia (isComplete);
        
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change, 1f);
        yield return null;
    }

    /// <summary>
    /// Downloads the current puzzle's XML and builds the grid from the response's cached local file
    /// path, read once Send has completed.
    /// </summary>
    IEnumerator downloadXML(string seasonId, GameObject myPuzzleGrid)
    {
        PuzzleMetadata puzzle = PuzzleCatalogService.Instance.GetEpisode(PuzzleStateService.CurrentPuzzleState.puzzleId);
        DownloadRequest request = new DownloadRequest(puzzle.XMLUrl);
        yield return request.Send();
        _UI_GridGenerator.Instance.BuildGrid(request.Response.cacheInfo.GetLocalFilePath(), myPuzzleGrid);
    }

    public void OnExzminePuzzleClick()
    {
        UIManagerScript.Instance.IsEnableNextEpisodePanel = false;
    }

    /// <summary>
    /// Starts the puzzle the hint button reports as next, recording its episode ID and the
    /// nextPanel marker; with no next puzzle it returns to the start-up screen. The popup closes in
    /// both cases.
    /// </summary>
    public void OnNextEpisodeClick()
    {
        if (hintButtonUI.NextPuzzle != null)
        {
            PuzzleMetadata nextPuzzle = hintButtonUI.NextPuzzle;
            PuzzleCategoryManager.Instance.Episode = nextPuzzle.ID;
            UIManagerScript.Instance.LastPanelName = "nextPanel";
            GameManagerScript.Instance.GenerateGrid(nextPuzzle.ID, UIManagerScript.Instance.startUpPanel);
        }
        else
        {

            GoHomeScreen();
        }
        UIManagerScript.Instance.IsEnableNextEpisodePanel = false;

    }

    void GoHomeScreen()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnBragOnFacebookClick()
    {
        MSP_FacebookShareScript.Instance.PostWithAuthCheck_Episode();
    }

    public void OnCloseButtonClick()
    {
        // Hands the back key back to gameplay before closing.
        UIManagerScript.Instance.backPanelName = "GAMEPLAY_BACK";
        UIManagerScript.Instance.IsEnableNextEpisodePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    /// <summary>
    /// Sends a plain completion event, then a second event carrying the title, season and episode
    /// names.
    /// </summary>
    private void SendAnalytic(string titleName, string seasonName, string episodeName)
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.puzzle_completion, null);

        Dictionary<string, object> completionData = new Dictionary<string, object>();
        completionData.Add("TV SHOW", titleName);
        completionData.Add("SEASON", seasonName);
        completionData.Add("EPISODE", episodeName);

        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.puzzle_completion_title, completionData);
    }

    void PlayMedia (bool isComplete)
    {
        if (isComplete)
        {
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_puzzle_corrent, 1f);
            episodeCompleteAnimator.SetTrigger("episodeAnimation");
        }
        else
        {
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_puzzle_incorrect, 1f);
            episodeCompleteAnimator.SetTrigger("idle");
        }
    }

    /// <summary>
    /// Releases the override sprite set on episodeImage when the popup is destroyed.
    /// </summary>
    void OnDestroy()
    {
        ImageExt.DestroyOverrideSprite(episodeImage);
    }
}
