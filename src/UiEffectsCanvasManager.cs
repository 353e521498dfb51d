/*
 * Flies a season-pass icon from a given point to a green counter, then writes the carried amount
 * into the counter and currentBalance and pulses both animators. Flights can overlap. Once a
 * written amount equals the player's season_pass balance, the green panel's alpha is set to 0
 * after 0.4 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEffectsCanvasManager : Singleton<UiEffectsCanvasManager>
{
    [SerializeField] private CanvasGroup greenObjectCanvasGroup = null;
    [SerializeField] private Transform iconPassParent = null;
    [SerializeField] private GameObject iconPassPrefab = null;
    [SerializeField] private Transform iconPassGreenTransform = null;
    [SerializeField] private Text passesAmountGreenText = null;
    [SerializeField] private Animator iconpassGreenAnimator = null;
    [SerializeField] private Animator textpassGreenAnimator = null;
    private int currentBalance = 0;
    /// <summary>
    /// Created once and reused by every HidePurchaseEffectPanel run.
    /// </summary>
    private WaitForSeconds waitBeforeHideTime = new WaitForSeconds(0.4f);

    public float AlphaGreenObject
    {
        set
        {
            if (greenObjectCanvasGroup == null)
            {
                ConsoleLog.LogError("UiEffectsCanvasManager.set_AlphaGreenObject, missing greenObjectCanvasGroup");
                return;
            }
            greenObjectCanvasGroup.alpha = value;
        }
    }

    public void MoveIconPass(Vector3 startPosition, int newAmount)
    {
        // Makes the panel fully visible before each flight starts.
        AlphaGreenObject = 1;
        GameObject iconPass = Instantiate(iconPassPrefab, startPosition, Quaternion.identity);
        // SetParent keeps the world position set by Instantiate, and the scale is then reset to
        // one so the parent's scale does not resize the icon.
        iconPass.transform.SetParent(iconPassParent);
        iconPass.transform.localScale = Vector3.one;
        iconPass.gameObject.SetActive(true);
        FlyedUiObject flyIconPass = iconPass.GetComponent<FlyedUiObject>();
        // The lambda captures this call's newAmount and icon, so each overlapping flight reports
        // its own amount.
        flyIconPass.OnEndPositionReached += () => OnEndPositionReached(newAmount, flyIconPass);
        flyIconPass.Fly(iconPassGreenTransform.position);
    }

    private void OnEndPositionReached(int newAmount, FlyedUiObject invoker)
    {
        invoker.OnEndPositionReached -= () => OnEndPositionReached(0 , null);
        passesAmountGreenText.text = "" + newAmount;
        currentBalance = newAmount;
        iconpassGreenAnimator.SetTrigger("StopScale");
        iconpassGreenAnimator.SetTrigger("Scale");
        textpassGreenAnimator.SetTrigger("StopScale");
        textpassGreenAnimator.SetTrigger("Scale");

        // Example: with a balance of 5 and flights carrying 3, 4 and 5, only the arrival that
        // writes 5 hides the panel.
        if (currentBalance == PlayerService.Instance.Player.player.balance.season_pass)
        {
            iconpassGreenAnimator.SetTrigger("StopScale");
            textpassGreenAnimator.SetTrigger("StopScale");
            StartCoroutine(HidePurchaseEffectPanel());
        }
    }

    private System.Collections.IEnumerator HidePurchaseEffectPanel()
    {
        yield return waitBeforeHideTime;
        AlphaGreenObject = 0;
    }

	private void OnDestroy ()
	{
	}
}
