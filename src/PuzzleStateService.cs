/*
 * Keeps each puzzle's play state in PlayerPrefs as JSON under a key built from the puzzle id,
 * tracks the puzzle being played, and caches progress and completion per id. LoadPuzzle and the
 * cache fill read the stored JSON, and SetProgress and SaveCurrentPuzzleState write it back.
 * SetProgress also raises OnPuzzleCompleted and bumps the completed count when a puzzle first
 * becomes complete. MakePuzzleAsCurrent records the last played puzzle, title and season.
 * GetNextPuzzle combines those records with the incomplete-puzzle lists that the
 * UpdateIncompletedOwnedPuzzles coroutine rebuilds from the player's owned seasons and puzzles.
 * All members are static, so every caller shares one state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PuzzleStateService
{
	private const string puzzleStateKeyPrefix = "savedState_";
	private const string lastPlayedPuzzleKey = "lastPuzzleId";
    private const string lastPlayedSeasonKey = "lastPuzzleSeason";
    private const string lastPlayedTitleKey = "lastPuzzleTitle";
    private const string completedPuzzleCountKey = "completedPuzzleCount";
	
    /// <summary>
    /// Raised after the state is saved, and only on the SetProgress call that turns a not-completed
    /// puzzle into a completed one.
    /// </summary>
    public static event System.Action OnPuzzleCompleted;

	/// <summary>
	/// Set only by MakePuzzleAsCurrent; while it is null, SaveCurrentPuzzleState does nothing.
	/// </summary>
	public static PuzzleState CurrentPuzzleState { get; private set; }

    private static PuzzleMetadata currentPuzzleMetadata;
    /// <summary>
    /// The cached value is dropped whenever the current state is null or its puzzleId no longer
    /// matches, then fetched again from the catalog. Example: the current state switches from
    /// puzzle A to B, so A's metadata is cleared and B's is fetched on the next read.
    /// </summary>
    public static PuzzleMetadata CurrentPuzzleMetadata
    {
        get
        {
            if (CurrentPuzzleState == null || currentPuzzleMetadata != null && currentPuzzleMetadata.ID != CurrentPuzzleState.puzzleId)
                currentPuzzleMetadata = null;

            if (currentPuzzleMetadata == null && CurrentPuzzleState != null)
                currentPuzzleMetadata = PuzzleCatalogService.Instance.GetEpisode(CurrentPuzzleState.puzzleId);

            return currentPuzzleMetadata;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs so it lasts across sessions; only SetProgress raises it, and
    /// RatingDialog.ShouldShow reads it.
    /// </summary>
    public static int CompletedPuzzleCount
    {
        get { return UnityEngine.PlayerPrefs.GetInt(completedPuzzleCountKey, 0); }
        private set { UnityEngine.PlayerPrefs.SetInt(completedPuzzleCountKey, value); }
    }

    public static string LastPlayedPuzzleId
    {
        get { return UnityEngine.PlayerPrefs.GetString(lastPlayedPuzzleKey, string.Empty); }
        private set { UnityEngine.PlayerPrefs.SetString(lastPlayedPuzzleKey, value); }
    }

    public static string LastPlayedSeasonId
    {
        get { return UnityEngine.PlayerPrefs.GetString(lastPlayedSeasonKey, string.Empty); }
        private set { UnityEngine.PlayerPrefs.SetString(lastPlayedSeasonKey, value); }
    }

    public static string LastPlayedTitleId
    {
        get { return UnityEngine.PlayerPrefs.GetString(lastPlayedTitleKey, string.Empty); }
        private set { UnityEngine.PlayerPrefs.SetString(lastPlayedTitleKey, value); }
    }

    /// <summary>
    /// Rebuilt by UpdateIncompletedOwnedPuzzles and null until its first run finishes; each list
    /// holds unique ids in the order they were first met.
    /// </summary>
    public static List<string> IncompletedOwnedPuzzles { get; private set; }
    public static List<string> IncompletedOwnedTitles { get; private set; }
    public static List<string> IncompletedOwnedSeasons { get; private set; }
    /// <summary>
    /// True while an update runs; a later call without forceUpdate waits for it to turn false.
    /// </summary>
    public static bool IncompletedOwnedPuzzlesUpdating { get; private set; }

    public static bool HasIncompletedOwnedPuzzles { get { return IncompletedOwnedPuzzles != null && IncompletedOwnedPuzzles.Count > 0; } }
    
    /// <summary>
    /// Per-id caches filled on first query by CachePuzzleProgressAndCompletion and overwritten by
    /// SetProgress, so repeated queries skip parsing JSON.
    /// </summary>
    private static Dictionary<string, float> cachedProgress = new Dictionary<string, float>();
    private static Dictionary<string, bool> cachedCompletion = new Dictionary<string, bool>();

    public static PuzzleState LoadPuzzle(string puzzleId)
    {
		// With nothing stored, the "{}" default yields a state with default field values; the id
		// is then set so a later save lands under the same key.
		string savedJson = UnityEngine.PlayerPrefs.GetString(GetPuzzleStateKey(puzzleId), "{}");
		PuzzleState puzzleState = UnityEngine.JsonUtility.FromJson<PuzzleState>(savedJson);
		puzzleState.puzzleId = puzzleId;
		return puzzleState;
    }

    public static void MakePuzzleAsCurrent(PuzzleState puzzleState)
    {
        CurrentPuzzleState = puzzleState;

		LastPlayedPuzzleId = puzzleState.puzzleId;

        PuzzleMetadata metadata = PuzzleCatalogService.Instance.GetEpisode(puzzleState.puzzleId);
        // Title and season change only when the catalog knows the puzzle; otherwise they keep the
        // values from an earlier puzzle.
        if(metadata != null)
        {
            LastPlayedTitleId = metadata.SubCategoryID;
            LastPlayedSeasonId = metadata.SeasonID;
        }
    }

    public static string GetStateString(string puzzleId)
    {
		return UnityEngine.PlayerPrefs.GetString(GetPuzzleStateKey(puzzleId), "{}");
    }

    /// <summary>
    /// Writes the raw string under the puzzle's key without going through PuzzleState, and cached
    /// progress and completion for the id stay as they were.
    /// </summary>
    public static void SetStateString(string puzzleId, string state)
    {
		UnityEngine.PlayerPrefs.SetString(GetPuzzleStateKey(puzzleId), state);
    }

	public static void SaveCurrentPuzzleState()
	{
		if(CurrentPuzzleState == null)
			return;

        // Cells whose value is null or empty are dropped before saving, while null cells
        // themselves are kept.
        PruneEmptyCell();

		SavePuzzleState(CurrentPuzzleState);
	}

	static void SavePuzzleState(PuzzleState state)
	{
		string puzzleId =  state.puzzleId;
		string jsonString = UnityEngine.JsonUtility.ToJson(state);

		// save to player pref
		UnityEngine.PlayerPrefs.SetString(GetPuzzleStateKey(puzzleId), jsonString);
		// Flushes PlayerPrefs to disk at once instead of waiting for the application to quit.
		UnityEngine.PlayerPrefs.Save();
	}

	public static bool IsCompleted(string puzzleId)
	{
        // The first query for an id loads and parses its saved JSON once; later queries read the
        // cache.
        if (!cachedCompletion.ContainsKey(puzzleId))
            CachePuzzleProgressAndCompletion(puzzleId);

        return cachedCompletion[puzzleId];
	}

	public static float GetProgress(string puzzleId)
	{
        if (!cachedProgress.ContainsKey(puzzleId))
            CachePuzzleProgressAndCompletion(puzzleId);

        return cachedProgress[puzzleId];
	}

    static void CachePuzzleProgressAndCompletion(string puzzleId)
    {
        PuzzleState state = LoadPuzzle(puzzleId);
        cachedProgress[puzzleId] = state.Progress;
        cachedCompletion[puzzleId] = state.IsCompleted;
    }

    public static void SetProgress(string puzzleId, float progress)
    {
		PuzzleState state = null;
		// When the ids match, the current state object is reused so CurrentPuzzleState stays in
		// step with what is saved; otherwise the stored state is loaded.
		if(CurrentPuzzleState != null && CurrentPuzzleState.puzzleId == puzzleId)
		{
			state = CurrentPuzzleState;
		}
		else
		{
			state = LoadPuzzle(puzzleId);
		}

        // Captured before the update so the count and the event fire only on the false-to-true
        // change. Example: the count is 3 and a call completes the puzzle, so the count becomes 4
        // and the event fires; another call on the now complete puzzle changes neither.
        bool prevIsCompleted = state.IsCompleted;

		state.SetProgress(progress);
		// Both caches are refreshed so later IsCompleted and GetProgress calls see the new values
		// without reloading.
		cachedProgress[puzzleId] = progress;
		cachedCompletion[puzzleId] = state.IsCompleted;
		if(state.IsCompleted)
			ConsoleLog.LogWarning("Set Completed, puzzleId: " + puzzleId);

		SavePuzzleState(state);

        if(!prevIsCompleted && state.IsCompleted)
        {
            CompletedPuzzleCount++;

            if(OnPuzzleCompleted != null)
                OnPuzzleCompleted();
        }
    }

    public static bool IsUnplayedPuzzle(string puzzleId)
	{
		// Unlike LoadPuzzle, the id is not filled in after parsing, so the result depends only on
		// the puzzleId read from storage.
		string savedJson = UnityEngine.PlayerPrefs.GetString(GetPuzzleStateKey(puzzleId), "{}");
		PuzzleState state = UnityEngine.JsonUtility.FromJson<PuzzleState>(savedJson);
        if(string.IsNullOrEmpty(state.puzzleId))
            return true;
        
        return false;
    }

    /// <summary>
    /// forceUpdate lets a call run alongside one already in progress; skipFetch skips both catalog
    /// fetch rounds and works from whatever the catalog already holds.
    /// </summary>
    public static IEnumerator UpdateIncompletedOwnedPuzzles(bool forceUpdate, bool skipFetch)
    {
        yield return null;

        // Without forceUpdate, a call that finds another update running waits until it clears the
        // flag, then runs its own full update.
        if(!forceUpdate && IncompletedOwnedPuzzlesUpdating)
            yield return new UnityEngine.WaitUntil(() => !IncompletedOwnedPuzzlesUpdating);

        IncompletedOwnedPuzzlesUpdating = true;

        List<string> seasonIds = new List<string>();
        seasonIds.AddRange(PlayerService.Instance.Player.seasons);
        foreach(string subSeasonId in PlayerService.Instance.Player.parent_seasons)
            seasonIds.Add(subSeasonId);

        // Episodes of every owned and parent season are fetched together, and the coroutine waits
        // on the combined run before it reads the catalog.
        if(!skipFetch)
        {
            List<IEnumerator> fetchSeasonCoroutines = new List<IEnumerator>();
            foreach(string seasonId in seasonIds)
                fetchSeasonCoroutines.Add(PuzzleCatalogService.Instance.FetchSeasonEpisodes(seasonId));

            yield return UIManagerScript.Instance.StartCoroutines(fetchSeasonCoroutines);
        }

        // construct list of puzzle metadata
        List<PuzzleMetadata> list = new List<PuzzleMetadata>();
        foreach(string seasonId in PlayerService.Instance.Player.seasons)
        {
            List<PuzzleMetadata> episodes = PuzzleCatalogService.Instance.GetEpisodes(seasonId);
            if(episodes != null)
                list.AddRange(episodes);
        }
        
        foreach(string puzzleId in PlayerService.Instance.Player.puzzles)
        {
            PuzzleMetadata puzzleMetadata = PuzzleCatalogService.Instance.GetEpisode(puzzleId);
            if(puzzleMetadata != null)
                list.Add(puzzleMetadata);
        }

        List<string> updatedIncompletedOwnedTitles = new List<string>();
        List<string> updatedIncompletedOwnedSeasons = new List<string>();
        List<string> updatedIncompletedOwnedPuzzles = new List<string>();

        // Null and completed entries are skipped, and each id enters its list once in first-seen
        // order. Example: two incomplete episodes of one season add that season only once.
        foreach(PuzzleMetadata puzzle in list)
        {
            if(puzzle == null || PuzzleStateService.IsCompleted(puzzle.ID))
                continue;

            if(!updatedIncompletedOwnedTitles.Contains(puzzle.SubCategoryID))
				updatedIncompletedOwnedTitles.Add(puzzle.SubCategoryID);

            if(!updatedIncompletedOwnedSeasons.Contains(puzzle.SeasonID))
				updatedIncompletedOwnedSeasons.Add(puzzle.SeasonID);

            if(!updatedIncompletedOwnedPuzzles.Contains(puzzle.ID))
				updatedIncompletedOwnedPuzzles.Add(puzzle.ID);
        }

        // Seasons of each title that still has incomplete puzzles are fetched, so GetSeasons in
        // GetFirstIncompletedOwnedPuzzleInTitle can rank them.
        if(!skipFetch)
        {
            List<IEnumerator> fetchTitlesCoroutines = new List<IEnumerator>();
            foreach(string titleId in updatedIncompletedOwnedTitles)
                fetchTitlesCoroutines.Add(PuzzleCatalogService.Instance.FetchTitleSeasons(titleId));
            
            yield return UIManagerScript.Instance.StartCoroutines(fetchTitlesCoroutines);
        }

        // The three lists are swapped in together only at the end, so readers keep the previous
        // lists until the new ones are complete.
        IncompletedOwnedTitles = updatedIncompletedOwnedTitles;
        IncompletedOwnedSeasons = updatedIncompletedOwnedSeasons;
        IncompletedOwnedPuzzles = updatedIncompletedOwnedPuzzles;

        IncompletedOwnedPuzzlesUpdating = false;
    }

    /// <summary>
    /// Each of the three lookups returns null until UpdateIncompletedOwnedPuzzles has published its
    /// lists, so the result is null before then.
    /// </summary>
    public static PuzzleMetadata GetNextPuzzle()
    {
        // try to match season
        PuzzleMetadata nextPuzzle = GetFirstIncompletedOwnedPuzzleInSeason(LastPlayedSeasonId);

        // match title (try to find non completed one no matter the season it is)
        if(nextPuzzle == null)
            nextPuzzle = GetFirstIncompletedOwnedPuzzleInTitle(LastPlayedTitleId);

        // lastly if still no puzzle found, find any non-completed puzzle
        if(nextPuzzle == null)
            nextPuzzle = GetFirstIncompletedOwnedPuzzleAnywhere();

        return nextPuzzle;
    }

    /// <summary>
    /// Picks the episode with the lowest numeric Sequence among the season's episodes still listed
    /// as incomplete; a tie keeps the earlier episode because the comparison is strict. Example:
    /// incomplete episodes with Sequence "3", "1" and "2" give the one with "1". Sequence must
    /// parse as an int.
    /// </summary>
    static PuzzleMetadata GetFirstIncompletedOwnedPuzzleInSeason(string seasonId)
    {
        if(IncompletedOwnedPuzzles == null || string.IsNullOrEmpty(seasonId))
            return null;

        PuzzleMetadata nextPuzzle = null;
        int lowestSeq = int.MaxValue;

        // IncompletedOwnedPuzzles will affected updating incomplete puzzle
        // Call GetEpisodes instead, which cached for each season.
        var puzzles = PuzzleCatalogService.Instance.GetEpisodes(seasonId);
        foreach (var puzzle in puzzles)
        {
            if (!IncompletedOwnedPuzzles.Contains(puzzle.ID))
                continue;

            if(int.Parse(puzzle.Sequence) < lowestSeq)
            {
                nextPuzzle = puzzle;
                lowestSeq = int.Parse(puzzle.Sequence);
            }
        }

        return nextPuzzle;
    }

    /// <summary>
    /// Ranks the title's seasons that still have incomplete puzzles by Sequence, with a value that
    /// does not parse counted as 0. It then returns the first incomplete puzzle of the
    /// lowest-ranked season. Example: seasons "2" and "1" pick season "1".
    /// </summary>
    static PuzzleMetadata GetFirstIncompletedOwnedPuzzleInTitle(string titleId)
    {
        if(IncompletedOwnedSeasons == null || string.IsNullOrEmpty(titleId))
            return null;

        PuzzleTitleSeason nextSeason = null;
        int lowestSeq = int.MaxValue;
        
        // IncompletedOwnedSeasons will affected updating incomplete puzzle
        // Call GetSeasons instead, which cached for each title.
        var seasons = PuzzleCatalogService.Instance.GetSeasons(titleId);
        foreach (var season in seasons)
        {
            int seq = 0;
            int.TryParse(season.Sequence, out seq);
            if (!IncompletedOwnedSeasons.Contains(season.SeasonID))
                continue;
            
            if(seq < lowestSeq)
            {
                nextSeason = season;
                lowestSeq = seq;
            }
        }

        PuzzleMetadata nextPuzzle = null;
        if(nextSeason != null)
            nextPuzzle = GetFirstIncompletedOwnedPuzzleInSeason(nextSeason.SeasonID);

        return nextPuzzle;
    }

    /// <summary>
    /// Uses the first title in IncompletedOwnedTitles, which is the title of the first incomplete
    /// puzzle met during the last update.
    /// </summary>
    static PuzzleMetadata GetFirstIncompletedOwnedPuzzleAnywhere()
    {
        if(IncompletedOwnedTitles == null || IncompletedOwnedTitles.Count == 0)
            return null;

        string titleId = IncompletedOwnedTitles.First();

        return GetFirstIncompletedOwnedPuzzleInTitle(titleId);
    }

	static void PruneEmptyCell()
	{
        if(CurrentPuzzleState == null)
        {
            ConsoleLog.LogError("Current puzzle = null, it seems puzzle wasn't played yet.");
            return;
        }
        
		CurrentPuzzleState.cells.RemoveAll(cell => cell != null && string.IsNullOrEmpty(cell.value));
	}

	/// <summary>
	/// Example: id "42" maps to the key "savedState_42".
	/// </summary>
	static string GetPuzzleStateKey(string puzzleID)
	{
        return puzzleStateKeyPrefix + puzzleID;
	}
}
