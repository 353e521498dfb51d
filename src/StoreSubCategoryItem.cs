/*
 * A store sub-category entry that exposes its loading indicator, image and button. It calls
 * DestroyOverrideSprite on the image when the entry is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreSubCategoryItem : MonoBehaviour
{
    [SerializeField]
    GameObject loadingObject;

    [SerializeField]
    Image categoryImage;

    [SerializeField]
    Button button;

    public Image CategoryImage { get { return categoryImage; } }
    public Button Button { get { return button; } }
    public GameObject LoadingObject { get { return loadingObject; } }

    void OnDestroy() {
        CategoryImage.DestroyOverrideSprite();
    }
}
