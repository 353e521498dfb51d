/*
 * A puzzle thumbnail entry that exposes its loading indicator, thumbnail image and button. It
 * calls DestroyOverrideSprite on the thumbnail when the entry is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPuzzleItem : MonoBehaviour
{
    [SerializeField]
    protected GameObject loadingObject;
    [SerializeField]
    protected Image thumbnailImage;
    [SerializeField]
    protected Button button;

    public Image ThumbnailImage { get { return thumbnailImage; } }
    public Button Button { get { return button; } }
    public GameObject LoadingObject { get { return loadingObject; } }

    void OnDestroy() {
        ThumbnailImage.DestroyOverrideSprite();
    }
}
