/*
 * Forwards custom events and purchase transactions to Unity Analytics through a static instance
 * set in Awake, and drops every call while InfinityGhost.IsGhost is true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class UnityAnalyticManagerScript : MonoBehaviour
{
    public static UnityAnalyticManagerScript Instance;


    void Awake()
    {
        Instance = this;
    }

    private bool ShouldSendAnalytics
    {
        get { return !InfinityGhost.IsGhost; }
    }

    public void SetAnalyticCustomEvent(string eventID , Dictionary<string, object> eventData= null)
    {
        if (!ShouldSendAnalytics) return;
        // A null eventData uses the single-argument CustomEvent overload instead of passing null
        // on.
        if (eventData == null)
        {
            Analytics.CustomEvent(eventID);
        }
        else
        {
            Analytics.CustomEvent(eventID, eventData);
        }
    }

    public void TransactionMade(string productId, decimal price, string currency)
    {
        if (!ShouldSendAnalytics) return;
        Analytics.Transaction(productId, price, currency);
    }
}
