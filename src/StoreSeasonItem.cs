/*
 * A store entry for a season. It exposes the info text, image, newest marker, owned and not-owned
 * overlays and loading indicator. The base class's OnClick event is offered as Button, and
 * DestroyOverrideSprite is called on the image when the entry is destroyed.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class StoreSeasonItem : PreventDoubleClickComponent
{
    [SerializeField]
    GameObject loadingObject;

    [SerializeField]
    Text seasonInfoText;

    [SerializeField]
    Image seasonImage;

    [SerializeField]
    GameObject newestImageObject;

    [SerializeField]
    Button button;

    [SerializeField]
    GameObject alreadyOwnedObject;

    [SerializeField]
    GameObject nonOwnedObject;

	public Image SeasonImage{ get { return seasonImage; } }
    public UnityEvent Button { get { return OnClick; } }
    public GameObject AlreadyOwnedObject { get { return alreadyOwnedObject; } }
    public Text SeasonInfoText { get { return seasonInfoText; } }
    public GameObject NonOwnedObject { get { return nonOwnedObject; } }
    public GameObject NewestImageObject { get { return newestImageObject; } }

    public void OnBuySeasonButtonClick()
    {
        // The buy button raises the same event as Button, so it runs whatever listeners were added
        // through that property.
        Button.Invoke();
    }

    public GameObject LoadingObject { get { return loadingObject; } }

    void OnDestroy() {
        SeasonImage.DestroyOverrideSprite();
    }
}
