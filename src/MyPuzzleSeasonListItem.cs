/*
 * A season entry that exposes its loading indicator, name text, image and button, plus a public
 * title background object. It calls DestroyOverrideSprite on the image when the entry is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPuzzleSeasonListItem : MonoBehaviour
{
    [SerializeField]
    GameObject loadingObject;

    [SerializeField]
    Text seasonNameText;

    [SerializeField]
    Image seasonImage;

    [SerializeField]
    Button button;

    public GameObject seasonTitleBg;

    public Image SeasonImage{ get { return seasonImage; } }
    public Button Button { get { return button; } }
    public Text SeasonNameText { get { return seasonNameText; } }
    public GameObject LoadingObject { get { return loadingObject; } }

    void OnDestroy() {
        SeasonImage.DestroyOverrideSprite();
    }
}
