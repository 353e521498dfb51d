/*
 * Shows the rating prompt after the first and the twentieth completed puzzle. Four or more stars
 * open the store page; fewer stars open the email confirm dialog with that rating.
 */
using UnityEngine;

public class RatingDialog : MonoBehaviour {
    const string shownAtPuzzleCompletedCountKey = "shownAtPuzzleCompletedCount";

    public RatingConfirmDialog confirmDialog;

    bool rated;

    public static int ShownAtPuzzleCompletedCount
    {
        get { return PlayerPrefs.GetInt(shownAtPuzzleCompletedCountKey, 0); }
        private set { PlayerPrefs.SetInt(shownAtPuzzleCompletedCountKey, value); }
    }

    public static bool ShouldShow
    {
        get
        {
            int playedCount = PuzzleStateService.CompletedPuzzleCount;
            int lastShownCount = ShownAtPuzzleCompletedCount;
            // Example: the count is 1 and the recorded count is 0, so this is true; once Awake
            // records 1 it is false until the count reaches 20.
            return lastShownCount < playedCount && (playedCount == 1 || playedCount == 20);
        }
    }

    void Awake()
    {
        rated = false;
        // Records the count at which the dialog appeared, so it does not show again at that same
        // count.
        ShownAtPuzzleCompletedCount = PuzzleStateService.CompletedPuzzleCount;
    }

    public void DoRate(int stars)
    {
        if(rated) return;

        if(stars >= 4)
            ShowStore();
        else
            ShowEmailConfirm(stars);
        
        // Hides the dialog after either path.
        gameObject.SetActive(false);
    }

    void ShowStore()
    {
        Application.OpenURL(GameConfig.storeURL);

        gameObject.SetActive(false);
    }

    void ShowEmailConfirm(int stars)
    {
        confirmDialog.stars = stars;
        confirmDialog.gameObject.SetActive(true);
    }
}
