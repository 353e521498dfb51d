/*
 * Runs the main start-up screen. Start first waits for the remote config fetch, then Init shows
 * the welcome panel once, fetches the new-season and today-puzzle panels, and subscribes the
 * free-season badge to player data changes. OnEnable refreshes the badge, the resume, home and
 * store buttons and the connection-lost panel each time the screen appears. Start also calls
 * OnEnable itself, so that refresh runs again after Unity's own call. The button handlers switch
 * panels through UIManagerScript flags and log analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StartUpPanel : MonoBehaviour
{
    public Text resumeButtonText;

    public GameObject resumeButton;

    public GameObject homeButton;

    [SerializeField]
    private GameObject freeBubleObject;

    [SerializeField]
    private Text seasonPassesAmountText;

    [SerializeField]
    private TodayPuzzlePanel todayPuzzlePanel;

    [SerializeField]
    private NewSeasonPanel newSeasonPanel;

    public GameObject storeButton;

    /// <summary>
    /// Static, so it is shared by every instance and stays set for the rest of the session once
    /// Init has shown the welcome panel.
    /// </summary>
    private static bool welcomeShown;

    private IEnumerator Start()
    {
        OnEnable();
        yield return StartCoroutine(CSharpSingleton<RemoteConfigService>.Instance.FetchConfig());
        Init();
    }

    private void OnDestroy()
    {
        // Pairs with the subscription at the end of Init. Without it, the service would keep
        // calling UpdateFreeTag on a destroyed panel.
        CSharpSingleton<PlayerService>.Instance.OnPlayerDataChanged -= UpdateFreeTag;
    }

    private void Init()
    {
        // The welcome panel opens only on the first Init of the session, and only if the player
        // has not yet made a login choice.
        if (!welcomeShown && !PlayerService.LoginChoiceMade)
        {
            welcomeShown = true;
            UIManagerScript.Instance.IsEnableWelcomePanel = true;
        }
        newSeasonPanel.Fetch();
        todayPuzzlePanel.Fetch();
        UpdateFreeTag();
        CSharpSingleton<PlayerService>.Instance.OnPlayerDataChanged += UpdateFreeTag;
    }

    private void UpdateFreeTag()
    {
        if (UIManagerScript.Instance != null)
        {
            // The routine runs on UIManagerScript rather than on this panel. It keeps running if
            // this panel is deactivated before the player data is ready. If UIManagerScript has no
            // instance, the badge is simply not updated.
            UIManagerScript.Instance.StartCoroutine(UpdateFreeTagRoutine());
        }
    }

    private IEnumerator UpdateFreeTagRoutine()
    {
        yield return new WaitUntil(() => CSharpSingleton<PlayerService>.Instance.IsInitialized);

        // Check if player have purchased any 'free seasons', downloaded, but have not played the unplayed puzzle episode.
        var allPuzzlesFromFreeSeasons = new List<IEnumerator>();
        // First pass: for each free season with no cached episodes, it queues a fetch. All the
        // fetches are awaited together before anything is counted.
        foreach (var freeSeason in CSharpSingleton<PlayerService>.Instance.Player.freeseasons)
        {
            var episodes = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisodes(freeSeason);
            if (episodes == null || episodes.Count == 0)
            {
                allPuzzlesFromFreeSeasons.Add(CSharpSingleton<PuzzleCatalogService>.Instance.FetchSeasonEpisodes(freeSeason));
            }
        }
        yield return UIManagerScript.Instance.StartCoroutines(allPuzzlesFromFreeSeasons);

        var allEpisodeIDsFromFreeSeasons = new List<string>();
        foreach (var freeSeason in CSharpSingleton<PlayerService>.Instance.Player.freeseasons)
        {
            var episodes = CSharpSingleton<PuzzleCatalogService>.Instance.GetEpisodes(freeSeason);
            // A fetch can still leave a season without episodes, so that season adds no IDs.
            if (episodes == null) continue;

            foreach (var episode in episodes)
            {
                allEpisodeIDsFromFreeSeasons.Add(episode.ID);
            }
        }

        var anPuzzleUnplayed = false;
        foreach (var episodeID in allEpisodeIDsFromFreeSeasons)
        {
            if (PuzzleStateService.IsUnplayedPuzzle(episodeID))
            {
                anPuzzleUnplayed = true;
                break;
            }
        }
        // With no free seasons, or with every episode already played, the badge is hidden.
        freeBubleObject.SetActive(anPuzzleUnplayed);
    }

    private void OnEnable()
    {
        UpdateFreeTag();
        PuzzleManager.SetResumeEpisodeName(homeButton, resumeButton, resumeButtonText, storeButton);
        Singleton<ConnectionStateUIService>.Instance.ShowTemporarilyHiddenConnectionLostPanel();
    }

    public void OnSettingButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void OnPuzzleStoreButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.main_store_tap);
        // Opens the store on the first catalog category, so Categories must hold at least one
        // entry.
        PuzzleCategoryManager.Instance.Category = CSharpSingleton<PuzzleCatalogService>.Instance.Categories[0].CategoryID;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;
        UIManagerScript.Instance.IsEnableStartUpPanel = false;
    }

    public void OnSeeAllClicked()
    {
        OnPuzzleStoreButtonClick();
    }

    public void OnMyPuzzleButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.main_mypuzzles);
        // The progress panel is switched on only if it is off, and it stays on alongside the
        // my-puzzles panel.
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }
        UIManagerScript.Instance.IsEnableStartUpPanel = false;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
        PlayerService.UpdateLastMyPuzzlesOpenTime();
    }

    public void OnResumeButtonClick()
    {
        GameManagerScript.Instance.ResumeGame(PuzzleStateService.LastPlayedPuzzleId, gameObject);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.main_resume);
    }

    public void OnHomeButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    private IEnumerator LoadStartUpData()
    {
        // Waits one frame before fetching the two panels.
        yield return null;
        newSeasonPanel.Fetch();
        todayPuzzlePanel.Fetch();
    }
}
