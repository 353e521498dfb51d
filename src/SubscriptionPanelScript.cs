/*
 * Runs a store panel with two tabs, one for season passes and one for a subscription, plus a price
 * label for one configured product. Callers pick the tab with SetCurrentState before enabling the
 * panel. OnEnable then applies it one frame later in RenderSelectedTab, which keeps the toggles,
 * content panels and drawing order in step. Direct taps on a toggle go through the two tab
 * callbacks. The shared rendering flag stops those callbacks from fighting the render pass. The
 * subscription buttons only log analytics and play a sound.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Stores;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SubscriptionPanelScript : MonoBehaviour
{
    [SerializeField]
    private Toggle seasonPassesTab;

    [SerializeField]
    private Toggle subscriptionTab;

    [SerializeField]
    private GameObject seasonPassesContentPanel;

    [SerializeField]
    private GameObject subscriptionContentPanel;

    [SerializeField]
    private GameObject informationPanel;
    
    [SerializeField]
    private IAPUiPrefabs iapPrefabSettings;

    [SerializeField]
    private Text priceTagText;

    [SerializeField]
    private string priceTagProduct;

    /// <summary>
    /// The tab shown the next time the panel is enabled. It starts on season passes, and only
    /// SetCurrentState changes it.
    /// </summary>
    private State currentState = State.SeasonPasses;

    public string lastBack = string.Empty;

    /// <summary>
    /// True only while RenderSelectedTab sets the toggles. Setting Toggle.isOn raises
    /// onValueChanged, and the tab callbacks return early during that time.
    /// </summary>
    private bool rendering;

    public GameObject SeasonPassesContentPanel
    {
        get
        {
            return seasonPassesContentPanel;
        }   
    }

    public GameObject SubscriptionContentPanel
    {
        get
        {
            return subscriptionContentPanel;
        }
    }

    public IAPUiPrefabs IapPrefabSettings
    {
        get
        {
            return iapPrefabSettings;
        }
    }

    private void Awake()
    {
        // Removing existing listeners first means each toggle ends up with exactly one handler
        // here, even if listeners were set in the inspector.
        seasonPassesTab.onValueChanged.RemoveAllListeners();
        seasonPassesTab.onValueChanged.AddListener(OnSeasonPassesTabChoice);
        subscriptionTab.onValueChanged.RemoveAllListeners();
        subscriptionTab.onValueChanged.AddListener(OnSubscriptionTabChoice);
        // Both content panels start hidden. RenderSelectedTab shows the chosen one once the panel
        // is enabled.
        OnSeasonPassesTabChoice(false);
        OnSubscriptionTabChoice(false);
    }

    private void Start()
    {
        UpdatePriceTag();
    }

    private void OnEnable()
    {
        StartCoroutine(RenderSelectedTab());
    }

    private IEnumerator RenderSelectedTab()
    {
        // The one-frame wait lets a caller set the tab and then enable the panel in the same
        // frame. TodayPuzzlePopup, for example, selects Subscription just before turning the panel
        // on.
        yield return null;
        rendering = true;
        UpdatePriceTag();
        seasonPassesTab.isOn = currentState == State.SeasonPasses;
        seasonPassesContentPanel.SetActive(currentState == State.SeasonPasses);
        subscriptionTab.isOn = currentState == State.Subscription;
        subscriptionContentPanel.SetActive(currentState == State.Subscription);
        if (currentState == State.SeasonPasses)
        {
            // Moving the active tab to the last sibling makes the UI draw it on top of the other
            // tab.
            seasonPassesTab.transform.SetAsLastSibling();
        }
        else
        {
            subscriptionTab.transform.SetAsLastSibling();
        }
        rendering = false;
    }

    public void SetCurrentState(State newState)
    {
        currentState = newState;
    }

    private void OnSeasonPassesTabChoice(bool isActive)
    {
        if (rendering)
        {
            return;
        }
        // When one toggle turns on and the other turns off, each callback shows or hides only its
        // own content panel.
        seasonPassesContentPanel.SetActive(isActive);
        if (isActive)
        {
            seasonPassesTab.transform.SetAsLastSibling();
        }
    }

    private void OnSubscriptionTabChoice(bool isActive)
    {
        if (rendering)
        {
            return;
        }
        subscriptionContentPanel.SetActive(isActive);
        if (isActive)
        {
            subscriptionTab.transform.SetAsLastSibling();
        }
    }

    public void UpdatePriceTag()
    {
        var product = CSharpSingleton<IAPService>.Instance.GetProduct(priceTagProduct);
        if (product == null)
        {
            // If the store does not return the product, for example before products are available,
            // the label keeps its previous text.
            return;
        }
        // Uses the store's localized price string, so the currency and format come from the
        // platform store.
        priceTagText.text = product.metadata.localizedPriceString;
    }

    public void ShowInformation()
    {
        informationPanel.SetActive(true);
    }

    public void HideInformation()
    {
        informationPanel.SetActive(false);
    }

    public void OnCloseButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.subscription_cancel_tap);
        UIManagerScript.Instance.IsEnableSubscriptionPanel = false;
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress);
    }

    public void HideAllTabs()
    {
        // Hides both content panels but leaves the toggles and currentState as they are. The next
        // enable shows the chosen tab again.
        seasonPassesContentPanel.SetActive(false);
        subscriptionContentPanel.SetActive(false);
    }

    public void OnMonthToMonthSubscriptionButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.subscription_month_tap);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_purchase_complete);
    }

    public void OnSixMonthsSubscriptionButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.subscription_biannual_tap);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_purchase_complete);
    }

    public void OnOneYearSubscriptionButtonClick()
    {
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.subscription_annual_tap);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_purchase_complete);
    }
}
