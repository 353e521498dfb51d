using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts puzzles and store navigation shared by several panels.
/// </summary>
public static class PuzzleManager
{
    /// <summary>
    /// An unfinished last played episode the catalog knows shows the resume button with its name
    /// in place of the home and store buttons; otherwise those two show and resume hides.
    /// </summary>
    public static void SetResumeEpisodeName(GameObject homeButton, GameObject resumeButton, Text resumeButtonText, GameObject storeButton = null)
    {
        string puzzleId = PuzzleStateService.LastPlayedPuzzleId;
        PuzzleMetadata episode = string.IsNullOrEmpty(puzzleId) ? null : PuzzleCatalogService.Instance.GetEpisode(puzzleId);
        bool canResume = episode != null && !PuzzleStateService.IsCompleted(puzzleId);

        if (canResume)
        {
            resumeButtonText.text = episode.FormatedName;
        }

        resumeButton.SetActive(canResume);
        homeButton.SetActive(!canResume);
        if (storeButton != null)
        {
            storeButton.SetActive(!canResume);
        }
    }

    /// <summary>
    /// Today's puzzle is unlocked first when the player does not own it yet. The only start point,
    /// "AdSupport", is today's puzzle popup over the home panel, which its caller closes after
    /// this; the game hides the home panel and goes back to it.
    /// </summary>
    public static IEnumerator LoadPuzzle(PuzzleMetadata puzzle, string from)
    {
        ConsoleLog.Log("PuzzleManager.LoadPuzzle, " + puzzle.ID + " from " + from);

        bool isTodayPuzzle = PuzzleCatalogService.Instance.IsTodayPuzzle(puzzle.ID);
        if (isTodayPuzzle
            && !PlayerStoreService.Instance.IsEpisodeUnlocked(puzzle.ID)
            && !PlayerStoreService.Instance.IsSeasonPurchased(puzzle.SeasonID))
        {
            PlayerStoreService.Instance.UnlockToday(puzzle);
        }

        PuzzleCategoryManager.Instance.Category = puzzle.CategoryID;
        PuzzleCategoryManager.Instance.SubCategory = puzzle.SubCategoryID;
        PuzzleCategoryManager.Instance.Season = puzzle.SeasonID;
        PuzzleCategoryManager.Instance.Episode = puzzle.ID;
        PuzzleCategoryManager.Instance.isPlayingTodaysPuzzle = isTodayPuzzle;

        GameObject fromPanel = UIManagerScript.Instance.startUpPanel;
        if (puzzle.ID == PuzzleStateService.LastPlayedPuzzleId && !PuzzleStateService.IsCompleted(puzzle.ID))
        {
            GameManagerScript.Instance.ResumeGame(puzzle.ID, fromPanel);
        }
        else
        {
            GameManagerScript.Instance.GenerateGrid(puzzle.ID, fromPanel);
        }

        yield return null;
    }

    public static void OpenStoreSeasonListPanel(string category, string subCategory)
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        PuzzleCategoryManager.Instance.Category = category;
        PuzzleCategoryManager.Instance.SubCategory = subCategory;
        UIManagerScript.Instance.IsEnablePuzzleStoreSeasonListPanel = true;
    }
}
