/*
 * Fills a horizontal scroller with today's puzzles from PuzzleCatalogService. The list is led by a
 * sample puzzle while the first-time puzzle is unplayed. Fetch restarts one coroutine on
 * UIManagerScript. That coroutine loads today's puzzles and the sample through
 * MonoExt.StartCoroutines, renders, then waits for the catalog's refresh time and fetches again.
 * Going back online also triggers a refetch.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TodayPuzzlePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject todayPuzzleLabel;
    [SerializeField]
    private GameObject todayPuzzlePluralLabel;
    [SerializeField]
    private Transform panelContainer;
    [SerializeField]
    private ScrollRect scroller;
    [SerializeField]
    private TodayPuzzleEntry entryBlueprint;
    PuzzleMetadata samplePuzzle;

    Coroutine todayPuzzleCoroutine;
    Coroutine fetchCoroutine;

    void Awake()
    {
        RequestManager.Instance.OnNetworkStatusChanged += OnNetworkStatusChanged;
    }

    void OnDestroy()
    {
        if (RequestManager.Instance != null) {
            RequestManager.Instance.OnNetworkStatusChanged -= OnNetworkStatusChanged;
        }
    }

    void OnNetworkStatusChanged()
    {
        if (RequestManager.Instance.IsOnline) {
            Fetch();
        }
    }

    public void Fetch()
    {
        if (fetchCoroutine != null) {
            UIManagerScript.Instance.StopCoroutine(fetchCoroutine);
            fetchCoroutine = null;
        }

        fetchCoroutine = UIManagerScript.Instance.StartCoroutine(FetchRoutineBody());
    }

    IEnumerator FetchRoutineBody()
    {

		yield return MonoExt.StartCoroutines (UIManagerScript.Instance,
			PuzzleCatalogService.Instance.FetchTodayPuzzles (),
            FetchSamplePuzzle());

        RenderPanel();
        // Each completed fetch schedules the next refresh.
        UIManagerScript.Instance.StartCoroutine(RefreshTodayPuzzleCoroutine());
    }

    IEnumerator FetchSamplePuzzle()
    {
        yield return null; // We need to allow the player to be created first.

        if (!ShouldShowSamplePuzzle()) {
            samplePuzzle = null;
            yield break;
        }

		// The season's episodes are awaited before the sample episode is looked up. The title and
		// title-season fetches are started without waiting for them.
		yield return UIManagerScript.Instance.StartCoroutine (PuzzleCatalogService.Instance.FetchSeasonEpisodes (GameConfig.firstTimeSeason));
		samplePuzzle = PuzzleCatalogService.Instance.GetEpisode (GameConfig.firstTimePuzzle);
		UIManagerScript.Instance.StartCoroutine (PuzzleCatalogService.Instance.FetchTitles (GameConfig.firstTimeCategory));
		UIManagerScript.Instance.StartCoroutine (PuzzleCatalogService.Instance.FetchTitleSeasons (GameConfig.firstTimeTitle));
    }

    bool ShouldShowSamplePuzzle()
    {
        bool isEpisodePlayed = !PuzzleStateService.IsUnplayedPuzzle(GameConfig.firstTimePuzzle);

        return !isEpisodePlayed;
    }

    public void RenderPanel()
    {
		if (PuzzleCatalogService.Instance.TodayPuzzles == null) {
            return;
        }

        panelContainer.ClearChildren();

		var itemList = PuzzleCatalogService.Instance.TodayPuzzles.ToList();

        bool shouldShowSamplePuzzle = ShouldShowSamplePuzzle();

        // With the sample shown, it goes first. Without it, 5 puzzles A,B,C,D,E become A,B,C,A,D,E
        // after inserting at FloorToInt(2.5)+1 = 3. Removing the first A then gives B,C,A,D,E.
        // Lists of two or fewer keep their order.
        if (shouldShowSamplePuzzle && samplePuzzle != null) {
            itemList.Insert(0, samplePuzzle);
        } else if (itemList.Count > 2) {
            int indexToMoveFirstItem = Mathf.FloorToInt(itemList.Count * 0.5f) + 1;
            itemList.Insert(indexToMoveFirstItem, itemList[0]);
            itemList.RemoveAt(0);
        }

        foreach (var puzzle in itemList) {
            
            bool isSamplePuzzle = puzzle == samplePuzzle;
            var entry = Instantiate(entryBlueprint);
            entry.transform.SetParent(panelContainer, false);
            entry.Init(puzzle, isSamplePuzzle);
        }

        // The singular label shows for zero or one entry, and the plural label for two or more.
        bool manyTodayPuzzles = itemList.Count > 1;
        todayPuzzleLabel.SetActive(!manyTodayPuzzles);
        todayPuzzlePluralLabel.SetActive(manyTodayPuzzles);

        if (shouldShowSamplePuzzle) {
            // Scrolling back to the start is deferred one frame, until after the new entries are
            // added.
            UIManagerScript.Instance.StartCoroutine(ScrollToFirst());
        }
    }

    IEnumerator ScrollToFirst()
    {
        yield return null;
        scroller.horizontalNormalizedPosition = 0;
    }

    IEnumerator RefreshTodayPuzzleCoroutine()
    {
		var refreshTime = PuzzleCatalogService.Instance.TodayPuzzleRefreshTime;

        // A refresh time already in the past is replaced with 30 minutes from now. Otherwise the
        // wait would end at once and refetch immediately.
        if (refreshTime < DateTime.UtcNow) {
            ConsoleLog.LogWarning("Missing TodayPuzzleRefreshTime");
            refreshTime = DateTime.UtcNow.AddMinutes(30);
        }
        

        yield return new WaitWhile(() => DateTime.UtcNow < refreshTime);

		PuzzleCatalogService.Instance.AllowFreshLoading ();
        Fetch();
    }
}
