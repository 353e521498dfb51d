/*
 * A season entry in a list. It exposes the entry's image, caption and loading indicator, and
 * offers the base class's OnClick event as Button so callers can attach click listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AvailableSeasonItem : PreventDoubleClickComponent
{
    [SerializeField]
    Image seasonImage;

    [SerializeField]
    Text seasonText;

    [SerializeField]
    GameObject loadingObject;

    public Image SeasonImage { get { return seasonImage; } }
    public GameObject LoadingObject { get { return loadingObject; } }
    public Text SeasonText { get { return seasonText; } }
    public UnityEvent Button { get { return OnClick; } }
}
