/*
 * Controls a puzzle-screen button whose caption reads hints, next episode or home, depending on
 * whether the current puzzle is completed and whether a next puzzle exists. The primary instance
 * reacts to the game manager's progress event and recomputes its state in a coroutine hosted on
 * UIManagerScript. Instances in copy mode poll an original button every frame instead, and mirror
 * its state whenever its timestamp or loading flag changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HintButtonUI : MonoBehaviour
{
    const string wordKeyHome = "win_popup_home";
    const string wordKeyNext = "win_popup_next";
    const string wordKeyHint = "puzzle_button_hints";

    public bool copyMode;
    public HintButtonUI originalHintButton;

    public GameManagerScript gameManager;
    public Button button;
    public Text caption;
    public bool allowHint;

    // State
    public float ModifiedTime { get; private set; }
    public bool IsLoading { get; private set; }
    public bool IsCompleted { get; private set; }
    public PuzzleMetadata NextPuzzle { get; private set; }

    void Start()
    {
        ModifiedTime = 0f;
        ResetStateAndUI();

        if (!copyMode) {
            gameManager.OnProgressChanged += OnProgressChanged;
        }
    }

    void OnDestroy()
    {
        if (!copyMode && gameManager != null) {
            gameManager.OnProgressChanged -= OnProgressChanged;
        }
    }

    void Update()
    {
        // Copies compare only ModifiedTime and IsLoading. That is why the original stamps
        // ModifiedTime both when a lookup starts and when it ends.
        if (!copyMode || (ModifiedTime == originalHintButton.ModifiedTime &&
            IsLoading == originalHintButton.IsLoading)) {
            return;
        }

        ModifiedTime = originalHintButton.ModifiedTime;
        IsLoading = originalHintButton.IsLoading;
        IsCompleted = originalHintButton.IsCompleted;
        NextPuzzle = originalHintButton.NextPuzzle;

        if (IsLoading) {
            ResetStateAndUI();
        } else {
            UpdateUI();
        }
    }

    public void OnProgressChanged()
    {
        FindNextPuzzleState(true);
    }

    public void FindNextPuzzleState(bool skipFetch)
    {
        if (copyMode) {
            return;
        }

        // Hosting the coroutine on UIManagerScript means deactivating this button's GameObject
        // does not stop it.
        UIManagerScript.Instance.StartCoroutine(FindNextPuzzleStateRoutine(skipFetch));
    }

    IEnumerator FindNextPuzzleStateRoutine(bool skipFetch)
    {
        yield return null; // Wait for props to update.

        if (PuzzleStateService.CurrentPuzzleState == null) {
            yield break;
        }

        // The button stays disabled for the whole lookup. Only UpdateUI enables it again.
        ResetStateAndUI();
        IsCompleted = PuzzleStateService.CurrentPuzzleState.IsCompleted;
        ModifiedTime = Time.time;
        IsLoading = true;

        // Only a completed puzzle needs the next-puzzle lookup. skipFetch is passed through to the
        // owned-puzzle update.
        if (IsCompleted) {
            yield return UIManagerScript.Instance.StartCoroutine(PuzzleStateService.UpdateIncompletedOwnedPuzzles(false, skipFetch));
            NextPuzzle = PuzzleStateService.GetNextPuzzle();
        }

        ModifiedTime = Time.time;
        IsLoading = false;
        UpdateUI();
    }

    void ResetStateAndUI()
    {
        IsCompleted = false;
        NextPuzzle = null;
        button.enabled = false;
    }

    void UpdateUI()
    {
        if (caption == null || button == null) {
            return;
        }

        // With allowHint set, an incomplete puzzle shows HINTS. A completed puzzle shows NEXT
        // EPISODE if a next puzzle was found, and HOME otherwise.
        if (!IsCompleted && allowHint) {
            caption.text = Localize.GetWord(wordKeyHint, "HINTS");
        } else if (NextPuzzle != null) {
            caption.text = Localize.GetWord(wordKeyNext, "NEXT EPISODE");
        } else {
            caption.text = Localize.GetWord(wordKeyHome, "HOME");
        }

        button.enabled = true;
    }
}
