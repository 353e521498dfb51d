/*
 * Shows the season-complete screen for the puzzle in PuzzleStateService.CurrentPuzzleMetadata,
 * with the season's title and image. Each time the panel is enabled, it restarts its animation and
 * loads the season, fetching it first if the catalog does not have it yet. Its buttons share
 * through Facebook, open the subscription panel, or close the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonCompletePanelScript : MonoBehaviour
{

    public Image seasonImage;
    public Text seasonText;
    public Animator seasonCompeteAnimation;

    void OnEnable()
    {
        // Restarts the idle state from its beginning on the base layer, so the trigger below
        // replays the animation every time.
        seasonCompeteAnimation.Play("idle", -1, 0);
        seasonCompeteAnimation.SetTrigger("seasonAnim");
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change);

        StartCoroutine(LoadImageAndTitle());
    }

    private void OnDestroy()
    {
        seasonImage.DestroyOverrideSprite();
    }

    private IEnumerator LoadImageAndTitle()
    {
        if (PuzzleStateService.CurrentPuzzleMetadata == null)
            yield break;

        string currentSeason = PuzzleStateService.CurrentPuzzleMetadata.SeasonID;

        PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(currentSeason);

        // If the season is not cached, its title's seasons are fetched and the coroutine checks
        // every frame until GetSeason finds it; until then, the title and image stay unset.
        if(season == null)
        {
            StartCoroutine(PuzzleCatalogService.Instance.FetchTitleSeasons(PuzzleStateService.CurrentPuzzleMetadata.SubCategoryID));

            yield return new WaitUntil(() =>
            {
                season =
                    PuzzleCatalogService.Instance.GetSeason(currentSeason);
                return season != null;
            });
        }

        string seasonTitle = PuzzleCategoryManager.Instance.GetSeasonTitle(currentSeason);
        seasonText.text = "You've completed " + seasonTitle;

        LoadApiDataManager.Instance.DownloadImage(season.Season_img, seasonImage);

        yield return null;
    }

    public void OnBragOnFacebookClick()
    {
        MSP_FacebookShareScript.Instance.PostWithAuthCheck_Episode();
    }

    public void OnPlayAnyPuzzleButtonClick()
    {
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
    }

    public void OnCloseButtonClick()
    {
        // Hands the back target back to gameplay before this panel is hidden.
        UIManagerScript.Instance.backPanelName = "GAMEPLAY_BACK";
        UIManagerScript.Instance.IsEnableSeasonCompletePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }
}
