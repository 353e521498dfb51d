/*
 * Settings panel for sound, the Facebook account, subscription and contact. OnEnable logs a
 * settings visit and shows either the Facebook login button or the change-account button with the
 * user name. It also copies the volume and sound state from AudioManager into the controls, and
 * shows the subscribe button only to players without a subscription. The sound toggle writes back
 * to AudioManager, forcing the volume to full or to zero. The email button opens a mail draft that
 * includes device and player details.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SettingPanelScript : MonoBehaviour
{
    [SerializeField] private GameObject subscribeButtonObject;
    [SerializeField] private GameObject geekwordsImageObject;
    [SerializeField] private Toggle soundOnOffToggle;
    [SerializeField] private GameObject restoreActiveButtonObject;
    [SerializeField] private GameObject restoreNonActiveButtonObject;

    public Slider soundToggle;
    public GameObject facebookLoginButton;
    public GameObject changeAccountButton;
    public Text userNameText;

    public Text subscriptionPrice;
    public string subscriptionID;
    public int subscriptionMonths;

    public string lastBackName = string.Empty;
    public string mainLast = string.Empty;

    void OnEnable()
    {
        InitializeStastitics();

        // HIDE OR SHOW SUBSCRIPTION BUTTON
        if (PlayerService.Instance.IsInitialized
            && PlayerService.Instance.Player.IsSubscribed)
        {
            subscribeButtonObject.SetActive(false);
            geekwordsImageObject.SetActive(true);
        }
        else
        {
            subscribeButtonObject.SetActive(true);
            geekwordsImageObject.SetActive(false);
        }

        restoreNonActiveButtonObject.SetActive(true);
    }

    /// <summary>
    /// Shows the store's per-month price for subscriptionID over subscriptionMonths, or empty text
    /// when IAPService has no such product.
    /// </summary>
    private void UpdateSubscriptionPrice()
    {
        Product product = IAPService.Instance.GetProduct(subscriptionID);
        if(product != null)
        {
            subscriptionPrice.text = product.GetFormatedPricePerMonth(subscriptionMonths);
        }
        else
        {
            subscriptionPrice.text = string.Empty;
        }
    }
    
    private void InitializeStastitics()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_tap);

        // Both buttons are hidden first, then exactly one is shown according to the login state.
        facebookLoginButton.SetActive(false);
        changeAccountButton.SetActive(false);

        if (!SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            facebookLoginButton.SetActive(true);
            userNameText.text = string.Empty;
        }
        else
        {
            changeAccountButton.SetActive(true);
            userNameText.text = "Login as: " + MSP_FacebookShareScript.Instance.UserName;
        }

        // The controls are filled from AudioManager each time the panel opens, so they reflect the
        // current sound settings.
        soundToggle.value = AudioManager.Instance.AudioVolume;
        soundOnOffToggle.isOn = AudioManager.Instance.IsSound;
    }

    public void OnSubscribeButtonClicked()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_subscription);

        UIManagerScript.Instance.subscriptionPanel.SetCurrentState(State.Subscription);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = true;
        UIManagerScript.Instance.IsEnableSettingPanel = false;
    }

    public void OnFacebookLoginClick()
    {
        if (!SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_loginfacebook);

            // The screen name is set before Login starts.
            MSP_FacebookShareScript.Instance.postingScreenName = "settingLogin";
            SA_Singleton<SPFacebook>.instance.Login(false);
        }
    }

    public void OnRestorePurchaseButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_restorepurchase);
    }

    public void OnChangeFbAccountButtonClick()
    {
        if (SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_logoutfacebook);
            // The current user id is kept as oldUserID before the logout clears the session.
            MSP_FacebookShareScript.Instance.oldUserID = MSP_FacebookShareScript.Instance.UserID;
            SA_Singleton<SPFacebook>.instance.Logout();
            facebookLoginButton.SetActive(true);
            userNameText.text = string.Empty;
            changeAccountButton.SetActive(false);
        }
    }

    public void OnCloseButtonClick()
    {
        UIManagerScript.Instance.IsEnableSettingPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void OnVolumeSliderClick()
    {

    }

    public void OnVolumeOnOffButton()
    {
        // Turning sound on sets the slider to full volume (1), and turning it off sets it to 0.
        // The slider value is then written as the AudioManager volume, so toggling replaces any
        // earlier slider position.
        if (soundOnOffToggle.isOn)
        {
            AudioManager.Instance.IsSound = true;
            soundToggle.value = 1;
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.setting_max);
        }
        else
        {
            AudioManager.Instance.IsSound = false;
            soundToggle.value = 0;
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.settings_mute);
        }
        AudioManager.Instance.AudioVolume = soundToggle.value;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_unmute);
    }

    public void OnEmailUsClick()
    {
        string email = GameConfig.contactEmail;
        string subject = StringExt.WWWEscapeURL("FEEDBACK/SUGGESTION");
        // Subject and body are URL-escaped so spaces and line breaks survive in the mailto link;
        // the player id is left empty when no player is loaded.
        string body = StringExt.WWWEscapeURL
            (
                "Please enter your message here"
                + "\n\n\n\n________\n\n"
                + "Please Do Not Modify This\n\n"
                + "Model: " + SystemInfo.deviceModel + "\n\n"
                + "OS: " + SystemInfo.operatingSystem + "\n\n"
                + "PlayerID: " + (PlayerService.Instance.Player != null ? PlayerService.Instance.Player.player.player_id : string.Empty) + "\n\n"
                + "________\n"
            );

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
}
