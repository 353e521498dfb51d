/*
 * Shows the titles of the selected store category as a grid of tappable items. OnEnable starts a
 * coroutine that shows the progress panel, waits for PuzzleCatalogService to fetch the category's
 * titles, rebuilds the grid, and hides the progress panel again. Each item downloads its icon and,
 * when tapped, opens the season list for that title through PuzzleManager. The category is read
 * from PuzzleCategoryManager, so it must be set before this panel is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

public class PuzzleStoreSubCategoryPanel : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject storeSubCategoryItem;
    public Text titleText;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;
    /// <summary>
    /// Shown in place of items when the category has no titles.
    /// </summary>
    public GameObject commingSoon;

    void OnEnable()
    {
        UIManagerScript.Instance.backPanelName = this.gameObject.name;

        PuzzleManager.SetResumeEpisodeName(homeButton, resumeButton, resumeButtonText);
        StartCoroutine(DownloadSubCategoriesCoroutine());
    }

    // Update is called once per frame
    void Update()
    {
        Back();
    }

    public void Back()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && this.gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp())
        {
            OnBackButtonClick();
        }
    }


    private void LoadStoreSubCategory()
    {
        // Old items are removed first, so re-enabling the panel does not duplicate the grid.
        Helper.ClearOldListItems(gridLayout);

        string category = PuzzleCategoryManager.Instance.Category;

        titleText.text = PuzzleCategoryManager.Instance.GetCategoryTitle(category);

        PuzzleCategory categoryObject = PuzzleCatalogService.Instance.GetCategory(category);

        // An unknown category leaves the grid empty and commingSoon unchanged.
        if (categoryObject != null)
        {
            List<PuzzleTitle> titles = PuzzleCatalogService.Instance.GetTitles(category);

            if (titles != null && titles.Count > 0)
            {
                commingSoon.SetActive(false);

                for (int i = 0; i < titles.Count; i++)
                {
                    PuzzleTitle title = titles[i];

                    // Titles without seasons are skipped, so a category whose titles all have zero
                    // seasons shows an empty grid with commingSoon hidden.
                    if (title.season_count == 0)
                        continue;

                    InitializeStoreSubCategory(category, title.SubCategoryID);
                }
            }
            else
            {
                commingSoon.SetActive(true);
            }
        }

        // Rows are counted from the active children using integer division by three columns; for
        // example, 7 items give 2 rows and 2 items give 0.
        int listLength = Helper.GetActiveChildLength(gridLayout);
        int colAmount = 3;
        int rowAmount = listLength / colAmount;
        Helper.SetGridHeight(gridLayout, scrollContent, rowAmount);
    }

    private void InitializeStoreSubCategory(string category, string subCategory)
    {
        GameObject storeTempObj = GameObject.Instantiate(storeSubCategoryItem);
        string titleKey = PuzzleCategoryManager.Instance.GetSubCategoryTitle(subCategory);
        storeTempObj.name = titleKey;
        storeTempObj.SetActive(true);
        storeTempObj.transform.SetParent(gridLayout.transform, false);
        storeTempObj.transform.localScale = Vector3.one;

        StoreSubCategoryItem storeSubCatItemUI = storeTempObj.GetComponent<StoreSubCategoryItem>();
        storeSubCatItemUI.LoadingObject.SetActive(true);

        storeSubCatItemUI.Button.onClick.RemoveAllListeners();
        // The captured category and sub category keys make each item open its own title.
        storeSubCatItemUI.Button.onClick.AddListener(() => OnStoreSubCategoryClick(category, subCategory));

        // The loading overlay stays up until the icon download calls back.
        Action cbAfterLoadImage = () =>
        {
            storeSubCatItemUI.LoadingObject.SetActive(false);
        };

        PuzzleTitle title = PuzzleCatalogService.Instance.GetTitle(subCategory);

        LoadApiDataManager.Instance.DownloadImage(title.icon_img, storeSubCatItemUI.CategoryImage, cbAfterLoadImage);
    }

    public void OnStoreSubCategoryClick(string category, string subCategory)
    {
        PuzzleManager.OpenStoreSeasonListPanel(category, subCategory);
        // This panel's flag is cleared only after the season list has been asked to open.
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = false;
    }

    public void OnBackButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        // The progress panel turned on above ends hidden once the start-up panel is shown.
        UIManagerScript.Instance.IsEnableProgressPanel = false;

        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.store_back);
    }

    public void OnSettingButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void OnMyPuzzleButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = false;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);

        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.store_mypuzzles);
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        GameManagerScript.Instance.ResumeGame(PuzzleStateService.LastPlayedPuzzleId, this.gameObject);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    private IEnumerator DownloadSubCategoriesCoroutine()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        // The grid is built only after this fetch finishes, so GetTitles reads the fetched data.
        yield return StartCoroutine(PuzzleCatalogService.Instance.FetchTitles(PuzzleCategoryManager.Instance.Category));

        LoadStoreSubCategory();

        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }
}
