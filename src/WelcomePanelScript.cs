/*
 * Handles the welcome panel's buttons: Facebook login closes the panel once a successful login
 * result arrives, guest login closes it at once, and privacy and terms open their configured URLs;
 * each login button also sends its install analytics event.
 */
using UnityEngine;

public class WelcomePanelScript : MonoBehaviour {



	public WelcomePanelScript()
	{}

	public void OnFacebookLoginButtonClick()
	{
        MSP_FacebookShareScript.Instance.postingScreenName = "welcomeScreen";
        SA_Singleton<SPFacebook>.instance.Login(false);
        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += OnLoginComplete;

		UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.install_facebook, null);
	}

    void OnLoginComplete(Facebook.Unity.ILoginResult result)
    {
        // On cancel or error the handler stays subscribed and the panel stays open, so a later
        // successful login can still close it.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= OnLoginComplete;
        UIManagerScript.Instance.IsEnableWelcomePanel = false;
    }

	public void OnGuestLoginButtonClick()
	{
		PlayerService.LoginChoiceMade = true;

		UIManagerScript.Instance.IsEnableWelcomePanel = false;

		UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.install_guest, null);
    }

    public void OnPrivacyButtonCLicked()
    {
        Application.OpenURL(GameConfig.privacyTextUrl);
    }

    public void OnTermsButtonClicked()
    {
        Application.OpenURL(GameConfig.termsTextUrl);
    }
}
