/*
 * Initializes Unity Ads on Start and shows an ad through WatchAd, logging an analytics event first
 * and handing the ShowResult to the caller's callback; Instance is the most recently awoken
 * component.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
    private static UnityAdsManager unityAdsIntance;
    
    void Awake()
    {
        unityAdsIntance = this;
    }

    bool TestMode
    {
        get
        {
            return false;
        }
    }

    void Start()
    {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", TestMode);
    }

    public void WatchAd(System.Action<ShowResult> adCallBack,string namePanel = "")
    {
        // When no ad is ready nothing is shown or logged and adCallBack is never called, so
        // callers should check IsLoaded first.
        if (Advertisement.IsReady())
        {
            string logTitle = string.Format(ANALYTIC_EVENT_NAMES.watch_ads_common, namePanel);
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(logTitle, null);

            ShowOptions options = new ShowOptions();
            options.resultCallback = adCallBack;

            Advertisement.Show(null, options);
        }
    }

    public bool IsLoaded
    {
        get
        {
            return Advertisement.IsReady();
        }
    }

    public static UnityAdsManager Instance
    {
        get
        {
            return unityAdsIntance;
        }
    }   

}
