/*
 * Handles the purchase-complete popup's login offer. Both choices close the popup, then run the
 * static callback once and clear it, so whichever code set callback is notified a single time. The
 * close button only hides the popup and leaves callback set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseCompletePanelScript : MonoBehaviour
{
	public static Action callback;

	public void OnFacebookLoginButtonClick()
	{
		if(!UIManagerScript.Instance.IsEnableProgressPanel)
		{
			UIManagerScript.Instance.IsEnableProgressPanel = true;
		}

		MSP_FacebookShareScript.Instance.postingScreenName = "purchaseComplete";
		SA_Singleton<SPFacebook>.instance.Login(false);

		UIManagerScript.Instance.IsEnablePurchaseCompletePanel = false;

		if(callback != null)
		{
			callback();
		}

		callback = null;
	}

	public void OnNotNowButtonClick()
	{
		if(!UIManagerScript.Instance.IsEnableProgressPanel)
		{
			UIManagerScript.Instance.IsEnableProgressPanel = true;
		}

		UIManagerScript.Instance.IsEnablePurchaseCompletePanel = false;


		if(callback != null)
		{
			callback();
		}

		callback = null;
	}

    public void OnCloseButtonClick()
    {
        UIManagerScript.Instance.IsEnablePurchaseCompletePanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
    }
}
