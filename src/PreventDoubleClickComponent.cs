/*
 * Passes a pointer click on to OnClick only when more than delayBetweenClick seconds have passed
 * since the last accepted click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PreventDoubleClickComponent : MonoBehaviour, IPointerClickHandler
{
    private float lastClickTime = 0;
    [SerializeField] private float delayBetweenClick = 0.7f;

    protected UnityEvent OnClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        // Example: with a delay of 0.7 and the last click accepted at 1.0, a click at 1.5 is
        // ignored and one at 1.8 fires. Because lastClickTime starts at 0, clicks at clickTime 0.7
        // or earlier are dropped.
        if (eventData.clickTime > lastClickTime + delayBetweenClick)
        {
            lastClickTime = eventData.clickTime;
            OnClick.Invoke();
        }
    }
}
