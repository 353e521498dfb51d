/*
 * Drives a connection-lost banner through an Animator bool in two modes. A timed show hides itself
 * after visibleDuration seconds. A held show stays up until Hide is called. A held show cancels
 * any running timed show and blocks new timed shows.
 */
using System.Collections;
using UnityEngine;

public class ConnectionLostPanel : MonoBehaviour
{
    [SerializeField]
    Animator anim;

    Coroutine showAndHideRoutine;

    [SerializeField]
    float visibleDuration = 2.0f;
    const string visibleKey = "visible";

    public bool IsShowingUntilHide {
        get;
        private set;
    }

    public void ShowAndHide()
    {
        if (IsShowingUntilHide) {
            return;
        }

        // An earlier timed show is stopped, so only the latest one can hide the banner.
        if (showAndHideRoutine != null) {
            StopCoroutine(showAndHideRoutine);
        }

        showAndHideRoutine = StartCoroutine(ShowAndHideRoutine());
    }

    public void Show()
    {
        IsShowingUntilHide = true;

        if (showAndHideRoutine != null) {
            StopCoroutine(showAndHideRoutine);
            showAndHideRoutine = null;
        }

        SetVisible(true);
    }

    /// <summary>
    /// If a timed show is still running, Hide only clears the held flag and lets the timer hide the
    /// banner.
    /// </summary>
    public void Hide()
    {
        IsShowingUntilHide = false;

        if (showAndHideRoutine != null) {
            return;
        }

        SetVisible(false);
    }

    IEnumerator ShowAndHideRoutine()
    {
        SetVisible(true);
        yield return new WaitForSeconds(visibleDuration);
        SetVisible(false);
        // Clearing the handle lets later Hide calls hide the banner directly.
        showAndHideRoutine = null;
    }

    void SetVisible(bool visible)
    {
        anim.SetBool(visibleKey, visible);
    }
}
