/*
 * Builds the new-season entries from PuzzleCatalogService.NewSeasons. It refetches when the
 * network comes back online, and when a player-data change involves a listed season. Fetch
 * restarts one coroutine hosted on UIManagerScript. That coroutine waits for player
 * initialization, fetches new seasons, then renders. Each entry downloads its own image and, when
 * clicked, opens the store's season list for its category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewSeasonPanel : MonoBehaviour
{
    [SerializeField]
    private Transform panelContainer;
    [SerializeField]
    private AvailableSeasonItem entryBlueprint;
    [SerializeField]
    private GameObject loadingIndicator;

    /// <summary>
    /// The running fetch's handle is kept so a new Fetch can stop the previous one.
    /// </summary>
    Coroutine fetchCoroutine;
    /// <summary>
    /// Holds the comma-joined ids from the last render, used to skip rebuilding an identical list.
    /// </summary>
    string renderedSeasonIdsString;

    void Awake()
    {
        PlayerService.Instance.OnPlayerDataChanged += FetchIfNeeded;
        RequestManager.Instance.OnNetworkStatusChanged += OnNetworkStatusChanged;
    }

    void OnDestroy()
    {
        if (PlayerService.Instance != null) {
            PlayerService.Instance.OnPlayerDataChanged -= FetchIfNeeded;
        }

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

    public void FetchIfNeeded()
    {
        // A refetch happens when any listed new season's id is in the player's seasons, or when no
        // list has been loaded yet. Any other player-data change leaves the panel as it is.
        bool hasNewSeasonPassesOnPlayer = false;

		if (PuzzleCatalogService.Instance.NewSeasons != null) {
			foreach (var viewmodel in PuzzleCatalogService.Instance.NewSeasons) {
				if (PlayerService.Instance.Player.seasons.Contains (viewmodel.SeasonID)) {
                    hasNewSeasonPassesOnPlayer = true;
                    break;
                }
            }
        }

		if (hasNewSeasonPassesOnPlayer || PuzzleCatalogService.Instance.NewSeasons == null) {
            Fetch();
        }
    }

    public void Fetch()
    {
        // Stopping the earlier routine keeps at most one fetch in flight. The new routine turns
        // the loading indicator on again.
        if (fetchCoroutine != null) {
            UIManagerScript.Instance.StopCoroutine(fetchCoroutine);
            fetchCoroutine = null;
        }

        fetchCoroutine = UIManagerScript.Instance.StartCoroutine(FetchRoutineBody());
    }

    IEnumerator FetchRoutineBody()
    {
        ConsoleLog.Log("NewSeasonPanel.FetchRoutineBody, Loading Start");
        loadingIndicator.SetActive(true);
        yield return new WaitUntil(() => PlayerService.Instance.IsInitialized);

        yield return PuzzleCatalogService.Instance.FetchNewSeasons();

        ConsoleLog.Log("NewSeasonPanel.FetchRoutineBody, Loading Finish");
        loadingIndicator.SetActive(false);
        UIManagerScript.Instance.StartCoroutine(RenderPanel());
    }

    IEnumerator RenderPanel()
    {
		if (PuzzleCatalogService.Instance.NewSeasons == null) {
            yield break;
        }

        string seasonIdsString = GetSeasonIdsString();

        // Seasons 12 and 15 give "12,15,". If that string matches the last render, the existing
        // entries are kept, images included.
        if (seasonIdsString == renderedSeasonIdsString) {
            yield break;
        }

        renderedSeasonIdsString = seasonIdsString;
        panelContainer.ClearChildren();

		foreach (var titleSeason in PuzzleCatalogService.Instance.NewSeasons) {
            RenderEntry(titleSeason);
        }

        yield break;
    }

	string GetSeasonIdsString() {
		if (PuzzleCatalogService.Instance.NewSeasons == null) {
            return string.Empty;
        }

        string idsString = string.Empty;

		foreach (var viewmodel in PuzzleCatalogService.Instance.NewSeasons) {
            idsString += viewmodel.SeasonID + ",";
        }

        return idsString;
    }

	void RenderEntry(PuzzleTitleSeason titleSeason)
    {
        // SetParent with worldPositionStays false keeps the clone's local layout values instead of
        // its world position.
        var clone = Instantiate(entryBlueprint);
        clone.gameObject.SetActive(true);
        clone.transform.SetParent(panelContainer, false);
        clone.transform.localScale = Vector3.one;
		// Sequence 3 with the default word gives "Season 3".
		clone.SeasonText.text = string.Format(Localize.GetWord("season_text", "Season") + " {0}", titleSeason.Sequence);
        clone.LoadingObject.SetActive(true);

        clone.Button.RemoveAllListeners();
        clone.Button.AddListener(() => EntryClicked(titleSeason.CategoryID, titleSeason.SubCategoryID));

		UIManagerScript.Instance.StartCoroutine(ShowNewSeasonImage(titleSeason, clone));
    }

    void EntryClicked(string category, string subCategory)
    {
        PuzzleManager.OpenStoreSeasonListPanel(category, subCategory);
        // Opening the store season list also turns off the start-up panel.
        UIManagerScript.Instance.IsEnableStartUpPanel = false;
    }

    IEnumerator ShowNewSeasonImage(PuzzleTitleSeason titleSeason, AvailableSeasonItem seasonUIItem)
    {
        yield return UIManagerScript.Instance.StartCoroutine(LoadApiDataManager.Instance.DownloadImageRoutine(titleSeason.Season_img, seasonUIItem.SeasonImage, null));

        // The entry can be destroyed while its image downloads. In Unity a destroyed object
        // compares equal to null, so only a live entry has its loading indicator hidden.
        if (seasonUIItem != null) {
        seasonUIItem.LoadingObject.SetActive(false);
    }
    }
}
