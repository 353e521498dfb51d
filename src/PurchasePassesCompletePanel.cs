/*
 * Animates the passes gained by a purchase. The old balance comes from a snapshot taken when the
 * player initializes, or from SetOldAmount. On enable the gain is the current balance minus that
 * snapshot; for example, 8 minus 5 gives 3. Each animation event starts a pass emission until
 * defaultTicketEmits events have been used. An emission spreads the gain over fullEmitTime
 * seconds, raising the shown balance one pass at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PurchasePassesCompletePanel : MonoBehaviour
{
    private const float fullEmitTime = 3f;
    [SerializeField]
	private Animator iconPassAnimator;
    [SerializeField]
    private Text purchasedPassesText;
    [SerializeField]
    private Image passesImage;
    [SerializeField]
    private IAPUiPrefabs iapIconSettings;
    [SerializeField]
    private AnimatioEventListener animationEventListener;

    private int currentPassesBalance;
	private int purchasedPassesAmount;
	private int remainingTicketEmits;

    public int defaultTicketEmits = 3;

    private void Awake()
    {
        animationEventListener.onEventTriggered += OnAnimateEvent;
        PlayerService.Instance.OnPlayerInitialized += OnPlayerInitialized;
    }

    void OnPlayerInitialized()
    {
        currentPassesBalance = PlayerService.Instance.Player.player.balance.season_pass;
    }

    void OnEnable()
	{
        remainingTicketEmits = defaultTicketEmits;
        purchasedPassesAmount = PlayerService.Instance.Player.player.balance.season_pass - currentPassesBalance;
		purchasedPassesText.text = string.Format(Localize.GetWord("purchased_season_passes_text", "You've just purchased \n {0} Season Passes"), purchasedPassesAmount);
		UIManagerScript.Instance.IsEnableSubscriptionPanel = false;

		if (purchasedPassesAmount > 0) {
			iconPassAnimator.SetTrigger("Fly");
		}
    }

    /// <summary>
    /// Called by the animation event listener; when no emits remain, it stops the fly animation
    /// instead of starting another emission.
    /// </summary>
    public void OnAnimateEvent()
    {
        if (remainingTicketEmits == 0) {
            iconPassAnimator.SetTrigger("StopFly");
        }
        else
        {
            StartCoroutine(DoAnimatePassTickets());
            remainingTicketEmits--;
        }
    }

    private IEnumerator DoAnimatePassTickets()
    {
        // With 3 passes each step waits 3 / 3 = 1 second, so the whole gain takes about
        // fullEmitTime.
        var timeToWait = fullEmitTime / purchasedPassesAmount;
        while (purchasedPassesAmount > 0)
        {
            currentPassesBalance++;
            UiEffectsCanvasManager.Instance.MoveIconPass(passesImage.transform.position, currentPassesBalance);
            purchasedPassesAmount--;
            if (purchasedPassesAmount <= 0)
            {
                // The fly animation stops as soon as the last pass has been emitted.
                iconPassAnimator.SetTrigger("StopFly");
            }
            yield return new WaitForSeconds(timeToWait);
        }
    }

    public void SetPurchasedProductIcon(string productId)
    {
        passesImage.sprite = iapIconSettings.GetIconImage(productId);
    }

    public void SetOldAmount(int amount)
    {
        currentPassesBalance = amount;
    }

    public void OnCloseClicked()
    {
        UIManagerScript.Instance.IsEnablePurchasePassesCompletePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        UiEffectsCanvasManager.Instance.AlphaGreenObject = 0f;
    }

    void OnDestroy()
    {
        // Removes the handlers subscribed in Awake.
        animationEventListener.onEventTriggered -= OnAnimateEvent;
        PlayerService.Instance.OnPlayerInitialized -= OnPlayerInitialized;
    }
}
