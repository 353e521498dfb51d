/*
 * Each time the panel is enabled, it shows the current sub-category and season as one title on
 * both the panel and its button. The close button hides the panel with a click sound, and the
 * three plan buttons only write a log line.
 */
using UnityEngine;
using UnityEngine.UI;

public class BySeasonPanelScript : MonoBehaviour
{
    public Text seasionPanelTitle;
    public Text seasionButtonTitle;

    void OnEnable()
    {
        string subCatId = PuzzleCategoryManager.Instance.SubCategory;
        string seasonId = PuzzleCategoryManager.Instance.Season;
        string subCatTitle = PuzzleCategoryManager.Instance.GetSubCategoryTitle (subCatId);
        string seasonTitle = PuzzleCategoryManager.Instance.GetSeasonTitle (seasonId);

        this.seasionPanelTitle.text = subCatTitle + " " + seasonTitle;
        this.seasionButtonTitle.text = subCatTitle + " " + seasonTitle;
    }

    public void OnCloseButtonClick()
    {
        UIManagerScript.Instance.IsEnableBySeasonPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }

    public void OnMonthToMonthSubscriptionButtonClick()
    {
        Debug.Log ("one months");
    }

    public void OnBySeasonButtonClick()
    {
        Debug.Log ("six months");
    }

    public void OnOneYearSubscriptionButtonClick()
    {
        Debug.Log ("One Year");
    }
}
