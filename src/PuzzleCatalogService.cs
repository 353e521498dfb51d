/*
 * Keeps a local catalog of puzzle categories, titles, seasons and episodes, filled from API
 * coroutines and saved as JSON in PlayerPrefs. The constructor restores the last saved catalog, so
 * the getters can answer before any network call. Each Fetch coroutine merges its response into
 * the shared catalog and re-saves the whole catalog on success. Per-session ID lists stop a
 * category, title or season from being fetched twice until AllowFreshLoading clears them.
 * FetchTodayPuzzles also starts title and season fetches for the categories and titles of today's
 * puzzles.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds one catalog instance that every fetch updates and every getter reads.
/// </summary>
public class PuzzleCatalogService : CSharpSingleton<PuzzleCatalogService> {
	private const string puzzleCatalogKey = "puzzleCatalog";

	/// <summary>
	/// The whole object is serialized by JsonUtility, so only its public or serializable fields
	/// survive a round trip through the cache.
	/// </summary>
	[Serializable]
	public class PuzzleCatalog {
		public PuzzleMetadata[] todayPuzzles;
		public DateTime todayPuzzleRefreshTime;

		public List<PuzzleCategory> categories = new List<PuzzleCategory>();
		public List<PuzzleTitle> titles = new List<PuzzleTitle>();
		public List<PuzzleTitleSeason> seasons = new List<PuzzleTitleSeason>();
		public List<PuzzleMetadata> puzzles = new List<PuzzleMetadata>();
		public List<PuzzleTitleSeason> newSeasons = new List<PuzzleTitleSeason>();
	}

	/// <summary>
	/// Set only after a successful category fetch, so a failed request can be retried on the next
	/// call.
	/// </summary>
	bool categoryLoaded = false;

	PuzzleCatalog catalog = new PuzzleCatalog();
	/// <summary>
	/// IDs already fetched this session, used to skip repeat requests. They are not saved with the
	/// cache, so each app run fetches them again.
	/// </summary>
	List<string> categoriesLoadedThisSession = new List<string>();
	List<string> titlesLoadedThisSession = new List<string>();
	List<string> seasonsLoadedThisSession = new List<string>();

	public PuzzleCatalogService() {
		LoadFromCache();
	}

	public PuzzleMetadata[] TodayPuzzles => catalog.todayPuzzles;
	public DateTime TodayPuzzleRefreshTime => catalog.todayPuzzleRefreshTime;
	public List<PuzzleCategory> Categories => catalog.categories;
	public List<PuzzleTitleSeason> NewSeasons => catalog.newSeasons;

	/// <summary>
	/// Clears every session guard, so the next fetch calls hit the API again even for IDs already
	/// loaded.
	/// </summary>
	public void AllowFreshLoading() {
		categoryLoaded = false;
		categoriesLoadedThisSession.Clear();
		titlesLoadedThisSession.Clear();
		seasonsLoadedThisSession.Clear();
	}

	void SaveToCache() {
		PlayerPrefs.SetString(puzzleCatalogKey, JsonUtility.ToJson(catalog));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// An empty or missing key keeps the default empty catalog created by the field initializer.
	/// </summary>
	void LoadFromCache() {
		string cachedString = PlayerPrefs.GetString(puzzleCatalogKey, null);
		if (!string.IsNullOrEmpty(cachedString)) {
			catalog = (PuzzleCatalog)JsonUtility.FromJson(cachedString, typeof(PuzzleCatalog));
		}
	}

	/// <summary>
	/// Linear scan over today's list. A null or empty ID, or no today list yet, gives false rather
	/// than an exception.
	/// </summary>
	public bool IsTodayPuzzle(string puzzleID) {
		if (string.IsNullOrEmpty(puzzleID)) return false;
		if (catalog == null || catalog.todayPuzzles == null) return false;

		foreach (PuzzleMetadata puzzleMeta in catalog.todayPuzzles) {
			if (puzzleMeta.ID == puzzleID) return true;
		}

		return false;
	}

	public IEnumerator FetchCategories() {
		if (categoryLoaded) yield break;

		APIGetCategoryList request = new APIGetCategoryList();
		yield return request.Send();
		if (request.Success) {
			catalog.categories = request.Response.Data;
			categoryLoaded = true;
			SaveToCache();
		}
	}

	/// <summary>
	/// Always calls the API, with no session guard. On failure the cached today list and refresh
	/// time stay as they were.
	/// </summary>
	public IEnumerator FetchTodayPuzzles() {
		APIGetTodayPuzzles request = new APIGetTodayPuzzles();
		yield return request.Send();
		if (request.Success) {
			catalog.todayPuzzles = request.Response.puzzles;
			catalog.todayPuzzleRefreshTime = request.Response.refreshTime.ToDateTimeUTC();

			// Building list of titles and seasons that need to be loaded to properly display Today's puzzles
			List<string> todayCategoryIds = new List<string>();
			List<string> todayTitleIds = new List<string>();
			// Today's puzzles are added to the episode list only when no episode with that ID is
			// cached, so GetEpisode can find them before their season is loaded.
			foreach (PuzzleMetadata puzzleMeta in catalog.todayPuzzles) {
				if (GetEpisode(puzzleMeta.ID) == null) {
					catalog.puzzles.Add(puzzleMeta);
				}

				// Category and title IDs are collected without duplicates, so two puzzles from the
				// same title cause only one season fetch.
				todayCategoryIds.AddIfNotExist(puzzleMeta.CategoryID);
				todayTitleIds.AddIfNotExist(puzzleMeta.SubCategoryID);
			}

			List<IEnumerator> titleCategoriesToFetch = new List<IEnumerator>();
			foreach (string categoryID in todayCategoryIds) {
				titleCategoriesToFetch.Add(FetchTitles(categoryID));
			}
			
			foreach (string titleId in todayTitleIds) {
				titleCategoriesToFetch.Add(FetchTitleSeasons(titleId));
			}

			// The title and season coroutines are started, not awaited. The save below runs before
			// they finish, and each of them saves again when it succeeds.
			Singleton<RequestManager>.Instance.StartCoroutines(titleCategoriesToFetch);
			SaveToCache();
			LocalNotificationManager.Instance.Init();
			LocalNotificationManager.Instance.SetDailyPuzzleNotification();
		}
	}

	public IEnumerator FetchTitles(string categoryId) {
		// An empty category ID is skipped. A failed request leaves the ID unmarked, so a later
		// call retries it.
		if (categoriesLoadedThisSession.Contains(categoryId) || string.IsNullOrEmpty(categoryId)) yield break;

		APIGetTitleList request = new APIGetTitleList(categoryId);
		yield return request.Send();
		if (request.Success) {

			foreach (PuzzleTitle title in request.Response.Data) {
				// Any cached title with the same SubCategoryID is dropped first, so a title that
				// moved category is not listed twice. Each title is then stamped with the
				// requested category, which GetTitles filters on.
				catalog.titles.RemoveAll(existingTitle => existingTitle.SubCategoryID == title.SubCategoryID);
				title.CategoryID = categoryId;
			}

			catalog.titles.AddRange(request.Response.Data);
			categoriesLoadedThisSession.Add(categoryId);
			SaveToCache();
		}
	}

	public IEnumerator FetchTitleSeasons(string titleId) {
		if (titlesLoadedThisSession.Contains(titleId) || string.IsNullOrEmpty(titleId)) yield break;

		APIGetSeasonList request = new APIGetSeasonList(titleId);
		yield return request.Send();
		if (request.Success) {

			// Old seasons are cleared only when the response has at least one season, so an empty
			// reply keeps the cached seasons but still marks the title as loaded.
			if (request.Response.Data != null && request.Response.Data.Count > 0) {
				// Remove old ones from cache
				catalog.seasons.RemoveAll(existingSeason => existingSeason.SubCategoryID == titleId);
			}

			// Add fresh list of seasons to cache
			if (request.Response.Data != null) {
				foreach (PuzzleTitleSeason season in request.Response.Data) {
					// Seasons are stamped with the requesting title ID, which GetSeasons filters
					// on.
					season.SubCategoryID = titleId;
				}
				catalog.seasons.AddRange(request.Response.Data);
			}
			titlesLoadedThisSession.Add(titleId);
			SaveToCache();
		}
	}

	public IEnumerator FetchNewSeasons() {
		APILatestCompletedSeason request = new APILatestCompletedSeason();
		yield return request.Send();
		if (request.Success) {
			catalog.newSeasons = request.Response.Data;
			SaveToCache();
		}
	}


	/// <summary>
	/// Unlike the title fetches, an empty season ID is not skipped here.
	/// </summary>
	public IEnumerator FetchSeasonEpisodes(string seasonId) {
		if (seasonsLoadedThisSession.Contains(seasonId)) yield break;

		APIGetEpisodeList request = new APIGetEpisodeList(seasonId);
		yield return request.Send();
		if (request.Success) {
			foreach (PuzzleMetadata episode in request.Response.Data) {
				// Replacing by ID also replaces a today puzzle added by FetchTodayPuzzles, so it
				// gains a SeasonID and shows up in GetEpisodes.
				catalog.puzzles.RemoveAll(existingEpisode => existingEpisode.ID == episode.ID);
				episode.SeasonID = seasonId;
			}
			catalog.puzzles.AddRange(request.Response.Data);
			seasonsLoadedThisSession.Add(seasonId);
			SaveToCache();
		}
	}


	public PuzzleCategory GetCategory(string categoryId) {
		return catalog.categories.Find(category => category.CategoryID == categoryId);
	}

	/// <summary>
	/// Returns a new list from ToList, so changes to the result do not touch the catalog.
	/// </summary>
	public List<PuzzleTitle> GetTitles(string categoryId) {
		return catalog.titles.Where(title => title.CategoryID == categoryId).ToList();
	}

	public PuzzleTitle GetTitle(string subCategoryId) {
		return catalog.titles.Find(title => title.SubCategoryID == subCategoryId);
	}

	public List<PuzzleTitleSeason> GetSeasons(string titleId) {
		if (catalog == null || catalog.seasons == null) {
			ConsoleLog.LogWarning("PuzzleCatalogService.GetSeasons, Null catalog or catalog.seasons");
			return new List<PuzzleTitleSeason>();
		}

		return catalog.seasons.Where(season => season.SubCategoryID == titleId).ToList();
	}

	public PuzzleTitleSeason GetSeason(string seasonId) {
		if (catalog == null || catalog.seasons == null) {
			ConsoleLog.LogWarning("PuzzleCatalogService.GetSeason, Null catalog or catalog.seasons");
			return null;
		}

		return catalog.seasons.Find(season => season.SeasonID == seasonId);
	}

	public List<PuzzleMetadata> GetEpisodes(string seasonId) {
		if (catalog == null || catalog.puzzles == null) {
			ConsoleLog.LogWarning("PuzzleCatalogService.GetEpisodes, Null catalog or catalog.puzzles");
			return new List<PuzzleMetadata>();
		}

		return catalog.puzzles.Where(episode => episode.SeasonID == seasonId).ToList();
	}

	public PuzzleMetadata GetEpisode(string puzzleId) {
		if (catalog == null || catalog.puzzles == null) {
			ConsoleLog.LogWarning("PuzzleCatalogService.GetEpisode, Null catalog or catalog.puzzles");
			return null;
		}

		return catalog.puzzles.Find(puzzle => puzzle.ID == puzzleId);
	}

}
