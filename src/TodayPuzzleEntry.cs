/*
 * Shows one puzzle entry with its cover image, name and season number. Init stops any coroutines
 * left from a previous Init and starts fresh ones. The button hands the puzzle to TodayPuzzlePopup
 * and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TodayPuzzleEntry : MonoBehaviour
{
	public GameObject loadingIndicator;
	public Text puzzleNameText;
    public Text seasonNumberText;
    public GameObject seasonNumberContainer;
	public Image puzzleImage;

	/// <summary>
	/// Handles to coroutines that run on UIManagerScript.Instance, not on this object; each is
	/// cleared when its coroutine finishes.
	/// </summary>
	private Coroutine updatePuzzleDetailCoroutine;
	private Coroutine loadCoverImageCoroutine;

	private PuzzleMetadata puzzle;
    private bool hideEpNumber;

	public void Init(PuzzleMetadata puzzle, bool hideEpNumber)
	{
		this.puzzle = puzzle;
        this.hideEpNumber = hideEpNumber;

		if(loadCoverImageCoroutine != null)
			UIManagerScript.Instance.StopCoroutine(loadCoverImageCoroutine);

		if(updatePuzzleDetailCoroutine != null)
			UIManagerScript.Instance.StopCoroutine(updatePuzzleDetailCoroutine);
		
		LoadAndDisplayPuzzleInformation();
	}
		
    void OnDestroy()
	{
		// The coroutines outlive this object because they run elsewhere, so they are stopped here.
		ImageExt.DestroyOverrideSprite(puzzleImage);
		
		if(loadCoverImageCoroutine != null)
			UIManagerScript.Instance.StopCoroutine(loadCoverImageCoroutine);

		if(updatePuzzleDetailCoroutine != null)
			UIManagerScript.Instance.StopCoroutine(updatePuzzleDetailCoroutine);
	}

	void LoadAndDisplayPuzzleInformation()
	{
		loadCoverImageCoroutine = UIManagerScript.Instance.StartCoroutine(LoadCoverImage());
		updatePuzzleDetailCoroutine = UIManagerScript.Instance.StartCoroutine(UpdatePuzzleDetail());
	}

    IEnumerator LoadCoverImage()
    {
        yield return null;

        loadingIndicator.SetActive(true);

        string img = puzzle.Backgroundimg;
        // Without its own image, the puzzle waits each frame until its season reaches the catalog
        // and uses the season image.
        if(string.IsNullOrEmpty(img))
        {
            PuzzleTitleSeason season = null;
            yield return new WaitUntil(
                () =>
                {
                    season = PuzzleCatalogService.Instance.GetSeason(puzzle.SeasonID);
                    return season != null;
                }
            );

            img = season.Season_img;
        }

        LoadApiDataManager.Instance.DownloadImage(
            img,
            puzzleImage,
            () => loadingIndicator.SetActive(false)
        );

        loadCoverImageCoroutine = null;
    }

	IEnumerator UpdatePuzzleDetail()
	{
		// nothing changed, just set it
		if(!hideEpNumber)
			puzzleNameText.text = "Ep" + puzzle.Sequence + "  " + puzzle.Name;
        else
            puzzleNameText.text = puzzle.Name;

		// season will be changed, wait
        if(!hideEpNumber)
        {
            PuzzleTitleSeason season = null;
            // The season number appears only once the season reaches the catalog, checked again
            // each frame.
            yield return new WaitUntil(
                () =>
                {
                    season = PuzzleCatalogService.Instance.GetSeason(puzzle.SeasonID);
                    return season != null;
                }
            );

            seasonNumberText.text = Localize.GetWord("season_text", "Season") + " " + season.Sequence;
            seasonNumberContainer.SetActive(true);
        }
        else
        {
            seasonNumberText.text = string.Empty;
            seasonNumberContainer.SetActive(false);
        }

		updatePuzzleDetailCoroutine = null;
	}

	public void OnPlayTodaysPuzzleButtonClick()
	{
		TodayPuzzlePopup.SetPuzzle(puzzle);
		// Also turns on the ad support panel before the popup is used.
		UIManagerScript.Instance.IsEnableAdSupportPanel = true;
	
		UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.main_daily_tap, null);
	}
}
