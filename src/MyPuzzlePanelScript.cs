/*
 * Builds the "my puzzles" grid. On enable it fetches the title list of every catalog category and
 * waits for the fetches to finish. It then adds a header row and one cell per owned title for each
 * category where the player has a purchased season. The grid has three columns, so headers and
 * category blocks are padded with blank cells before the grid height is set from the active cell
 * count. A title tap stores the chosen category and title in PuzzleCategoryManager and switches to
 * the season list panel, which reads that selection when it opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyPuzzlePanelScript : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public GameObject myPuzzleSubCategoryItem;
    public GameObject blankGridCell;
    public GameObject[] myPuzzleCategories;
    public Text resumeButtonText;
    public GameObject resumeButton;
    public GameObject homeButton;
    public GameObject dontHavePuzzle;

    void Update ()
    {
        Back();
    }

    /// <summary>
    /// Polled every frame from Update. Escape acts only while this panel is the recorded back panel
    /// and isOpenPopUp returns true, so the key is ignored when another panel owns it.
    /// </summary>
    public void Back()
    {
        if (Input.GetKeyDown (KeyCode.Escape) && gameObject.name == UIManagerScript.Instance.backPanelName && UIManagerScript.Instance.isOpenPopUp ()) {
            OnBackButtonClick ();
        }
    }

    void OnEnable()
    {
        // Claims the back key for this panel; Back compares against this name.
        UIManagerScript.Instance.backPanelName = gameObject.name;
        PuzzleManager.SetResumeEpisodeName (homeButton, resumeButton, resumeButtonText);
        homeButton.SetActive (true);
        StartCoroutine (DownloadSubCategoriesCoroutine ());
    }

    IEnumerator DownloadSubCategoriesCoroutine()
    {
        // The progress panel stays on across the downloads and is turned off only after the grid
        // is built.
        if(!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        const int CATEGORY_DOWNLOAD_AT_A_TIME = 4;
        // One fetch is queued per category; the constant only sets the list's starting capacity
        // and does not limit how many fetches are added.
        List<IEnumerator> coroutines = new List<IEnumerator>(CATEGORY_DOWNLOAD_AT_A_TIME);
        foreach (PuzzleCategory category in PuzzleCatalogService.Instance.Categories)
        {
            coroutines.Add(PuzzleCatalogService.Instance.FetchTitles(category.CategoryID));
        }

        // LoadCategories must run only after this yield, because it reads the titles the fetches
        // stored in the catalog.
        yield return this.StartCoroutines(coroutines);

        LoadCategories();

        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_screen_change, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }


    void LoadCategories()
    {
        // Starts shown and is hidden once any category has a purchased season, so the empty
        // message remains only when nothing is owned.
        dontHavePuzzle.SetActive (true);
        Helper.ClearOldListItems (gridLayout);

        for(int index = 0; index < PuzzleCatalogService.Instance.Categories.Count; index++){
            PuzzleCategory category = PuzzleCatalogService.Instance.Categories [index];
            if (PuzzleCategoryManager.Instance.IsAnySeasonPurchasedInCategory (category.CategoryID)) {
                dontHavePuzzle.SetActive (false);
                List<PuzzleTitle> subCategory = PuzzleCatalogService.Instance.GetTitles (category.CategoryID);
                if (subCategory != null && subCategory.Count > 0) {
                    // The header prefab is picked by category index, so myPuzzleCategories needs
                    // an entry for every catalog position.
                    InitializeCategoryTitle (category.CategoryName, index);

                    int remainRowCells = 0;
                    foreach (var item in subCategory) {
                        // Only titles holding a bought season get a cell; other titles in the
                        // category are skipped.
                        if (PuzzleCategoryManager.Instance.IsAnySeasonByInSubCategory (item.SubCategoryID)) {
                            InitializeCategoryItem (category.CategoryID, item.SubCategoryID);
                            remainRowCells++;
                        }
                    }

                    InstantiateRemainRowObjectAsBlanck (remainRowCells);
                }
            }
        }
        // Row count uses integer division of the active cells by three; for example, 10 active
        // cells give 3.
        const int NUMBER_OF_COLUMN_IN_ROW = 3;
        var activeCellLength = Helper.GetActiveChildLength(gridLayout);
        var verticalGridCount = activeCellLength / NUMBER_OF_COLUMN_IN_ROW;
        Helper.SetGridHeight(gridLayout, scrollContent, verticalGridCount);
    }

    /// <summary>
    /// Pads a category block with blank cells up to a full row. A count of 2 gives 3 - 2 = 1 blank,
    /// a count of 5 gives 3 - 5 % 3 = 1, and a count of 3 or 6 gives none.
    /// </summary>
    void InstantiateRemainRowObjectAsBlanck(int remainRowCells)
    {
        int numberOfBlankObjectAdded = 0;

        const int NUMBER_OF_COLUMN_IN_ROW = 3;

        if (remainRowCells <= NUMBER_OF_COLUMN_IN_ROW)
        {
            numberOfBlankObjectAdded = NUMBER_OF_COLUMN_IN_ROW - remainRowCells;
        }
        else
        {
            numberOfBlankObjectAdded = (NUMBER_OF_COLUMN_IN_ROW - remainRowCells % NUMBER_OF_COLUMN_IN_ROW) % NUMBER_OF_COLUMN_IN_ROW;
        }

        for(int index = 0; index < numberOfBlankObjectAdded; index++)
        {
            InstantiateBlankObject ();
        }
    }

    /// <summary>
    /// Parents without keeping the world position so the grid layout places the cell, and resets
    /// scale to one.
    /// </summary>
    void InstantiateBlankObject()
    {
        GameObject newItem = Instantiate (blankGridCell);
        newItem.SetActive (true);
        newItem.transform.SetParent (gridLayout.transform, false);
        newItem.transform.localScale = Vector3.one;
    }

    void InstantiateBlankCategoryItem()
    {
        GameObject newItem = Instantiate (blankGridCell);
        newItem.SetActive (true);
        newItem.transform.SetParent (gridLayout.transform, false);
        newItem.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Builds one title cell. Its loading indicator stays on until DownloadImage invokes the
    /// callback with the icon loaded.
    /// </summary>
    void InitializeCategoryItem(string category, string subCategory)
    {
        string titleText = PuzzleCategoryManager.Instance.GetSubCategoryTitle (subCategory);
        string imageUrl = PuzzleCatalogService.Instance.GetTitle (subCategory).icon_img;
        GameObject newItem = Instantiate (myPuzzleSubCategoryItem);
        newItem.name = titleText;
        newItem.SetActive (true);
        newItem.transform.SetParent (gridLayout.transform, false);
        newItem.transform.localScale = Vector3.one;

        MyPuzzleItem uiItem = newItem.GetComponent<MyPuzzleItem> ();
        uiItem.LoadingObject.SetActive (true);

        Action callback = () => {
            uiItem.LoadingObject.SetActive (false);
        };

        // Clearing first leaves the button with a single handler, which captures this cell's
        // category and title IDs.
        uiItem.Button.onClick.RemoveAllListeners ();
        uiItem.Button.onClick.AddListener (() => {
            OnSubCategoryClick (category, subCategory);
        });
        LoadApiDataManager.Instance.DownloadImage (imageUrl, uiItem.ThumbnailImage, callback);
    }

    /// <summary>
    /// A blank cell on each side makes the header fill the middle of its own three-column row.
    /// </summary>
    void InitializeCategoryTitle(string titleText, int index)
    {
        InstantiateBlankObject ();

        GameObject newItem = Instantiate (myPuzzleCategories[index]);
        newItem.SetActive (true);
        newItem.transform.SetParent (gridLayout.transform, false);
        newItem.transform.localScale = Vector3.one;

        InstantiateBlankObject ();
    }

    /// <summary>
    /// Stores the selection that MyPuzzleSeasonListPanel reads when it is enabled, then swaps the
    /// panels. The progress panel is left on here for the season list to turn off.
    /// </summary>
    public void OnSubCategoryClick(string category, string subCategory)
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        PuzzleCategoryManager.Instance.Category = category;
        PuzzleCategoryManager.Instance.SubCategory = subCategory;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = false;
        UIManagerScript.Instance.IsEnablePuzzleSeasonList = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);

        string subCategoryTitle = PuzzleCategoryManager.Instance.GetSubCategoryTitle (subCategory);
        // The event name embeds the lower-cased title; for example, "Drama" yields "Player taps
        // drama in their puzzles".
        string buttonName = "Player taps " + subCategoryTitle.ToLower () + " in their puzzles";
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent (buttonName, null);
    }

    public void OnBackButtonClick()
    {
        if(!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnSettingButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = true;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    public void OnPuzzleStoreButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);

        if (!UIManagerScript.Instance.IsEnableProgressPanel)
        {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        // The store opens on the first catalog category, so the category list must not be empty
        // here.
        PuzzleCategoryManager.Instance.Category = PuzzleCatalogService.Instance.Categories [0].CategoryID;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = false;
        UIManagerScript.Instance.IsEnablePuzzleStoreCategoryPanel = true;

        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnHomeButtonClick()
    {
        if (!UIManagerScript.Instance.IsEnableProgressPanel) {
            UIManagerScript.Instance.IsEnableProgressPanel = true;
        }

        UIManagerScript.Instance.IsEnableStartUpPanel = true;
        UIManagerScript.Instance.IsEnableMyPuzzlePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UIManagerScript.Instance.IsEnableProgressPanel = false;
    }

    public void OnResumeButtonClick()
    {
        GameManagerScript.Instance.ResumeGame (PuzzleStateService.LastPlayedPuzzleId, gameObject);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }
}
