/*
 * Runs the hint popup during a puzzle: on enable it shows either the subscribe button or the
 * subscribed icon, and sets the hint texts by subscription status. The one-tile and three-tile
 * buttons each close the panel, check that the hint can apply, then wrap the grid change in a
 * delegate. ApplyHint runs that delegate at once for subscribers, or after a finished ad for
 * everyone else. Each hint delegate saves the puzzle state as its last step, after the use
 * counters are raised.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintPanelScript : MonoBehaviour
{
    [SerializeField]
    private GameObject subscribeButtonObject;
    [SerializeField]
    private GameObject subscribedIconObject;
    [SerializeField]
    private Text oneTileHintText;
    [SerializeField]
    private Text threeTilesHintText;
    int siblingIndexAtStart = 0;

    private void Start()
    {
        siblingIndexAtStart = this.transform.GetSiblingIndex();
    }

    void OnEnable()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change, 1f);

        string hintText1 = string.Empty;
        string hintText2 = string.Empty;
        // Subscribers get the 02 texts, which drop the video ad mention carried by the 01 texts.
        if (CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed)
        {
            this.subscribeButtonObject.SetActive(false);
            this.subscribedIconObject.SetActive(true);

            hintText1 = Localize.GetWord ("hints_popup_1tile_info02", "Place 1 Tile!");
            hintText2 = Localize.GetWord ("hints_popup_3tile_info02", "Remove 3 random tiles!");
        }
        else
        {
            this.subscribeButtonObject.SetActive(true);
            this.subscribedIconObject.SetActive(false);

            hintText1 = Localize.GetWord ("hints_popup_1tile_info01", "Place 1 Tile! Just watch a video Ads.");
            hintText2 = Localize.GetWord ("hints_popup_3tile_info01", "Remove 3 random tiles!\nJust watch a video ads.");
        }

        this.oneTileHintText.text = hintText1;
        this.threeTilesHintText.text = hintText2;
    }
    
    public void OnOneHintButtonClick()
    {
        // Analytics, the back target and closing the panel all happen before the cell check, so
        // they also occur when no hint cell is found.
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.hints_1tile, null);
        UIManagerScript.Instance.backPanelName = "GAMEPLAY_BACK";
        UIManagerScript.Instance.IsEnablePuzzleHintPanel = false;
        CellScript cell = GridInteraction.Instance.GetHintCell();
        if (cell == null)
        {
            return;
        }
        // The cell is captured at click time, but the tile is placed only when ApplyHint runs this
        // delegate, which for non-subscribers can be after the ad.
        System.Action placeTile = delegate
        {
            GridInteraction.Instance.PlaceHintTile(cell);
            PuzzleStateService.CurrentPuzzleState.hintOneLetterUseCount++;
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_hint_one, 1f);
            GameManagerScript.Instance.SaveGridPuzzleState();
        };
        ApplyHint(placeTile);
    }

    public void OnThreeRandomHintButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.hints_3tile, null);
        UIManagerScript.Instance.backPanelName = "GAMEPLAY_BACK";
        UIManagerScript.Instance.IsEnablePuzzleHintPanel = false;
        if (GridInteraction.Instance.GetRemovableExtraKeys().Count == 0)
        {
            return;
        }
        // currentSelectedWord is read when the delegate runs, not when the button is clicked. Both
        // the word's counter and the puzzle's counter are raised for each use.
        System.Action removeKeys = delegate
        {
            GridWord word = GridInteraction.Instance.currentSelectedWord;
            GridInteraction.Instance.RemoveExtraKeys(3);
            word.hintThreeLettersUseCount++;
            PuzzleStateService.CurrentPuzzleState.hintThreeLettersUseCount++;
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_hint_three, 1f);
            GameManagerScript.Instance.SaveGridPuzzleState();
        };
        ApplyHint(removeKeys);
    }

    /// <summary>
    /// Subscribers get the hint at once; everyone else only after a finished ad.
    /// </summary>
    void ApplyHint(System.Action hint)
    {
        if (CSharpSingleton<PlayerService>.Instance.Player.IsSubscribed)
        {
            hint();
        }
        else
        {
            // Any ad result other than Finished, such as a skipped or failed ad, leaves the hint
            // unapplied.
            UnityAdsManager.Instance.WatchAd(result =>
            {
                if (result == UnityEngine.Advertisements.ShowResult.Finished)
                {
                    hint();
                }
            }, "Hint");
        }
    }

    public void AskFriendAskButtonClick()
    {
        MSP_FacebookShareScript.Instance.PostWithAuthCheck_Hint ();
        // Analytics
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent (ANALYTIC_EVENT_NAMES.hints_askafriend, null);
    }

    public void OnSubscribeButtonClicked()
    {
        UIManagerScript.Instance.subscriptionPanel.SetCurrentState (State.Subscription);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleHintPanel = false;
    }

    public void OnCloseButtonClick()
    {
        UIManagerScript.Instance.backPanelName = "GAMEPLAY_BACK";
        UIManagerScript.Instance.IsEnablePuzzleHintPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        // Analytics
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent (ANALYTIC_EVENT_NAMES.hints_cancel, null);
    }
}
