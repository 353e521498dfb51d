/*
 * Passes an animation event on to the onEventTriggered callback, if one is assigned.
 */
using System;
using UnityEngine;
public class AnimatioEventListener : MonoBehaviour
{

    public Action onEventTriggered;
    public void OnEventTrigered()
    {
        if (onEventTriggered != null)
            onEventTriggered();
    }
}
