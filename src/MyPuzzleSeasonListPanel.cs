/*
 * Shows the seasons the player owns for the title chosen on the my-puzzles panel. On enable it
 * fetches that title's seasons. With exactly one season it jumps straight to the episode list;
 * otherwise it builds a grid of the seasons the player has through parent_seasons or a store
 * purchase. Picking a season stores category, title and season in PuzzleCategoryManager, fetches
 * the season's episodes and then swaps to the episode list panel. Back returns to the my-puzzles
 * panel, which rebuilds its grid on enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyPuzzleSeasonListPanel : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject myPuzzleSeasonItem;
    public Text seasonTitleText;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;

    void OnEnable()
    {
        StartCoroutine (OnEnableCoroutine ());
    }

    IEnumerator OnEnableCoroutine()
    {
        // Set before the fetch so the back key targets this panel while seasons download.
        UIManagerScript.Instance.backPanelName = gameObject.name;
        // LoadSeasones reads the seasons from the catalog, so the fetch is awaited first.
        yield return PuzzleCatalogService.Instance.FetchTitleSeasons(PuzzleCategoryManager.Instance.SubCategory);
        LoadSeasones ();
        PuzzleManager.SetResumeEpisodeName (homeButton, resumeButton, resumeButtonText);
        homeButton.SetActive (true);
    }

    void Update ()
    {
        Back();
    }

    public void Back () {
        if (Input.GetKeyDown (KeyCode.Escape) && gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp ()) {
            OnBackButtonClick ();
        }
    }

    /// <summary>
    /// Rebuilds the season grid for the stored title; the header shows the category's title, not
    /// the title's name.
    /// </summary>
    void LoadSeasones ()
    {
        if(!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        Helper.ClearOldListItems(gridLayout);

        string category = PuzzleCategoryManager.Instance.Category;
        string subCategory = PuzzleCategoryManager.Instance.SubCategory;
        string categoryTitle = PuzzleCategoryManager.Instance.GetCategoryTitle (category);
        seasonTitleText.text = categoryTitle;

        var seasons = PuzzleCatalogService.Instance.GetSeasons (subCategory);
        // With exactly one season the list is skipped: that season is stored and its episodes load
        // directly, with no ownership check here. The early return leaves the progress panel on
        // because no grid is built.
        if (seasons != null && seasons.Count == 1)
        {
            var season = seasons [0];
            PuzzleCategoryManager.Instance.Season = season.SeasonID;
            StartCoroutine (LoadSeasonEpisodes (season.SeasonID));
            // In this path the my-puzzles panel is sent back; the list path sends this panel back
            // instead.
            UIManagerScript.Instance.PutToBack (UIManagerScript.Instance.MyPuzzlePanel);
            return;
        }

        if(seasons != null && seasons.Count > 0)
        {
            for (int index = 0; index < seasons.Count; index++)
            {
                var season = seasons[index];
                // A season is listed if the player has it through parent_seasons or the store
                // reports it purchased; seasons failing both get no cell.
                if (PlayerService.Instance.Player.parent_seasons.Contains(season.SeasonID) || PlayerStoreService.Instance.IsSeasonPurchased(season.SeasonID)) {
                    InitializeSeasonesList (category, subCategory, season.SeasonID, index);
                }
            }
        }

        Helper.SetGridHeight (gridLayout, scrollContent, -1);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
        UIManagerScript.Instance.PutToBack(this.gameObject);
    }

    /// <summary>
    /// Builds one season cell. The label and its background show only when the season has a
    /// Sequence, formatted through the season_title pattern; for example, Sequence "2" gives
    /// "Season 2" with the fallback text.
    /// </summary>
    void InitializeSeasonesList(string category, string subCategory, string seasonId, int index)
    {
        string titleText = PuzzleCategoryManager.Instance.GetSeasonTitle (seasonId);
        PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason (seasonId);
        GameObject newItem = Instantiate (myPuzzleSeasonItem);
        newItem.name = titleText;
        newItem.SetActive (true);
        newItem.transform.SetParent (gridLayout.transform, false);
        newItem.transform.localScale = Vector3.one;

        MyPuzzleSeasonListItem seasonListItemUI = newItem.GetComponent<MyPuzzleSeasonListItem> ();

        if (!string.IsNullOrEmpty (season.Sequence)) {
            seasonListItemUI.seasonTitleBg.SetActive (true);
            seasonListItemUI.SeasonNameText.text = string.Format (Localize.GetWord ("season_title", "Season {0}"), season.Sequence);
        } else {
            seasonListItemUI.seasonTitleBg.SetActive (false);
            seasonListItemUI.SeasonNameText.text = string.Empty;
        }
        seasonListItemUI.LoadingObject.SetActive (true);

        // Hides the loading indicator once DownloadImage finishes the season image.
        Action callback = () => {
            seasonListItemUI.LoadingObject.SetActive (false);
        };
        string seasonUrl = PuzzleCatalogService.Instance.GetSeason(seasonId).Season_img;

        LoadApiDataManager.Instance.DownloadImage (seasonUrl, seasonListItemUI.SeasonImage, callback);

        // Clearing first leaves only this season's handler, which captures its category, title and
        // season IDs.
        seasonListItemUI.Button.onClick.RemoveAllListeners ();
        seasonListItemUI.Button.onClick.AddListener (() => {
            OnSeasonClick (category, subCategory, seasonId);
        });
    }


    /// <summary>
    /// Stores the full selection before loading episodes. The coroutine runs on UIManagerScript so
    /// it is not stopped if this panel is deactivated while the episodes download.
    /// </summary>
    public void OnSeasonClick(string category, string subCategory, string seasonKey)
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = true;
        PuzzleCategoryManager.Instance.Category = category;
        PuzzleCategoryManager.Instance.SubCategory = subCategory;
        PuzzleCategoryManager.Instance.Season = seasonKey;
        UIManagerScript.Instance.StartCoroutine(LoadSeasonEpisodes(seasonKey));
    }
    
    /// <summary>
    /// The progress panel is left on; MyPuzzlePanelScript turns it off after its downloads when
    /// re-enabled.
    /// </summary>
    public void OnBackButtonClick()
    {
        if(!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableMyPuzzlePanel = true;
        UIManagerScript.Instance.IsEnablePuzzleSeasonList = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    public void OnSettingButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    public void OnPuzzleStoreButtonClick()
    {
        if(!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        // As on the my-puzzles panel, the store opens on the first catalog category.
        PuzzleCategoryManager.Instance.Category = PuzzleCatalogService.Instance.Categories [0].CategoryID;
        UIManagerScript.Instance.IsEnablePuzzleSeasonList = false;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleSeasonList = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        GameManagerScript.Instance.ResumeGame (PuzzleStateService.LastPlayedPuzzleId, gameObject);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    /// <summary>
    /// Waits for the season's episodes before showing the episode list. Hiding this panel comes
    /// last because in the single-season path this coroutine runs on this panel itself.
    /// </summary>
    IEnumerator LoadSeasonEpisodes(string seasonId)
    {
        yield return UIManagerScript.Instance.StartCoroutine(PuzzleCatalogService.Instance.FetchSeasonEpisodes(seasonId));

        UIManagerScript.Instance.IsEnablePuzzleEpisodeListPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleSeasonList = false;
    }
}
