/*
 * Shows the pop-up that appears before the daily puzzle starts. SetPuzzle must store the puzzle
 * before the pop-up is enabled, because Init reads it right away. Init decides whether an ad is
 * needed: only when the puzzle's season is not purchased and its episode is not unlocked. Continue
 * then either plays a Unity ad and starts the puzzle only if the ad finishes, or starts the puzzle
 * directly. Either way it logs which path was taken. StartPuzzle runs on UIManagerScript and
 * closes this pop-up when loading is done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class TodayPuzzlePopup : MonoBehaviour
{
    public Button continueButton;

    public GameObject watchAdLabel;

    public GameObject playWithoutAdLabel;

    public Text description;

    private bool shouldShowAd;

    /// <summary>
    /// Static, so SetPuzzle can be called before the pop-up object is active. Every instance reads
    /// the same puzzle.
    /// </summary>
    private static PuzzleMetadata puzzle;

    public static void SetPuzzle(PuzzleMetadata puzzle)
    {
        TodayPuzzlePopup.puzzle = puzzle;
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        // An ad is needed only when both checks fail. Owning the season or having the episode
        // unlocked is enough to skip it.
        shouldShowAd = !CSharpSingleton<PlayerStoreService>.Instance.IsSeasonPurchased(puzzle.SeasonID) &&
                       !CSharpSingleton<PlayerStoreService>.Instance.IsEpisodeUnlocked(puzzle.ID);
        watchAdLabel.SetActive(shouldShowAd);
        playWithoutAdLabel.SetActive(!shouldShowAd);
        // The continue button is made interactable every time the popup opens; a started puzzle
        // turns it off.
        continueButton.interactable = true;
        // Uses the puzzle's own description if it has one. Otherwise it uses a localized default
        // message.
        if (!string.IsNullOrEmpty(puzzle.description))
        {
            description.text = puzzle.description;
        }
        else
        {
            description.text = Localize.GetWord("daily_adwarning_default", "Geekwords provides a daily custom puzzle based on geek culture. In order to continue development we must make money. You can support us directly with your money<comma> or by watching ads whenever you play the daily.");
        }
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change);
    }

    public void OnCloseButtonClick()
    {
        UIManagerScript.Instance.IsEnableAdSupportPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void OnWatchVideoButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.daily_popup_button_puzzle_tap);
        // If an ad is needed but none is loaded, the puzzle starts anyway without one.
        if (shouldShowAd && UnityAdsManager.Instance.IsLoaded)
        {
            UnityAdsManager.Instance.WatchAd(HandleUnityAdsResult, "AdSupport");
        }
        else
        {
            UIManagerScript.Instance.StartCoroutine(StartPuzzle());
            // The logged event tells the two no-ad cases apart. An ad that was needed but not
            // loaded logs ads_not_loaded_skipped. A player who needs no ad logs
            // ads_watched_skipped.
            var message = string.Format(ANALYTIC_EVENT_NAMES.ads_not_loaded_skipped, "AdSupport");
            if (!shouldShowAd)
            {
                message = string.Format(ANALYTIC_EVENT_NAMES.ads_watched_skipped, "AdSupport");
            }
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(message);
        }
    }

    private void HandleUnityAdsResult(ShowResult result)
    {
        // Only a finished ad starts the puzzle. Skipped or failed ads leave the pop-up open.
        switch (result)
        {
            case ShowResult.Finished:
                UIManagerScript.Instance.StartCoroutine(StartPuzzle());
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
        // The result name is lower-cased into the event, for example Finished becomes "finished".
        var message = string.Format(ANALYTIC_EVENT_NAMES.finished_watch_ads, result.ToString().ToLower());
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(message);
    }

    private IEnumerator StartPuzzle()
    {
        // Off until the popup opens again, so a second tap can't start a second load.
        continueButton.interactable = false;
        // Waits until the catalog knows the puzzle's title and season, because loading the puzzle
        // depends on both.
        yield return new WaitUntil(() => CSharpSingleton<PuzzleCatalogService>.Instance.GetTitle(puzzle.SubCategoryID) != null && CSharpSingleton<PuzzleCatalogService>.Instance.GetSeason(puzzle.SeasonID) != null);
        yield return UIManagerScript.Instance.StartCoroutine(PuzzleManager.LoadPuzzle(puzzle, "AdSupport"));
        UIManagerScript.Instance.IsEnableAdSupportPanel = false;
    }

    public void OnKillAdsForeverButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.daily_popup_button_subscribe_tap);
        // Selects the subscription tab before enabling the panel. The panel applies that tab one
        // frame after it is enabled.
        UIManagerScript.Instance.subscriptionPanel.SetCurrentState(State.Subscription);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
        UIManagerScript.Instance.IsEnableAdSupportPanel = false;
    }
}
