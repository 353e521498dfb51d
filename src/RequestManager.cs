/*
 * Central HTTP layer built on Unity's WWW: Get and Post build a request with JSON headers and any
 * stored session cookie. A coroutine then waits for the response, saves any returned cookie per
 * server and runs the caller's handler. It also keeps a per-server online flag fed by
 * UpdateNetworkStatus, probes offline servers every GameConfig.AutoRetryInterval, and re-sends
 * registered BaseAPI requests on that interval until they succeed or are cancelled. Servers are
 * found by matching a URL against GameConfig.GetServers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class RequestManager : Singleton<RequestManager>
{
    public delegate void ResponseHandler(WWW request);

    public event System.Action OnNetworkStatusChanged;
    public event System.Action<BaseAPI> OnConnectionError;
    
    private int requestCount;
    /// <summary>
    /// Holds per-server reachability as last reported by UpdateNetworkStatus; a server appears only
    /// after its first reported request.
    /// </summary>
    private Dictionary<string, bool> serverOnlines = new Dictionary<string, bool>();
    private Dictionary<string, string> serverCoockieDict = new Dictionary<string, string>();
    private Dictionary<BaseAPI, System.Action> autoRetryRequests = new Dictionary<BaseAPI, System.Action>();
    /// <summary>
    /// Tracks requests in flight through RetryRequest, so a retry tick cannot send the same one
    /// twice.
    /// </summary>
    private List<BaseAPI> activeRequests = new List<BaseAPI>();

    public bool IsOnline
    {
        get
        {
            // With no server reported yet the app counts as offline; otherwise a single false
            // entry is enough.
            if (serverOnlines.Count == 0) return false;

            foreach (var isOnline in serverOnlines.Values)
            {
                if (!isOnline)
                    return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Counts auto-retry registrations plus WWW responses still awaited by WaitForResponse.
    /// </summary>
    public bool HasRequests { get => (autoRetryRequests.Count+ requestCount) > 0; }
    public bool HasActiveRequests { get => requestCount > 0; }

    #region Unity API
    void Start()
    {
        StartCoroutine(AutoRetryRoutine());
        StartCoroutine(OnlineStatusCheckRoutine());
    }    
    #endregion

    #region Online Checks
    IEnumerator AutoRetryRoutine()
    {
        while (Application.isPlaying)
        {
            yield return new WaitForSeconds(GameConfig.AutoRetryInterval);
            // Keys are copied first because finishing or cancelling a retry removes entries while
            // this loop is suspended; at most one request is sent per frame.
            var requests = autoRetryRequests.Keys.ToList();
            foreach (var request in requests)
            {
                RetryRequest(request);
                yield return null;
            }
        }
    }

    IEnumerator OnlineStatusCheckRoutine()
    {

        while (Application.isPlaying)
        {
            yield return new WaitForSeconds(GameConfig.AutoRetryInterval);
            var requests = new List<Coroutine>();
            foreach (var stateKVP in serverOnlines)
            {
                if (stateKVP.Value)
                {
                    continue;
                }

                // Only these two servers have a probe; an offline entry for any other server is
                // never rechecked here.
                if (stateKVP.Key == GameConfig.CMSServer)
                {
                    requests.Add(new APIConnectionCheck().Send());
                } else if (stateKVP.Key == GameConfig.GameAPIServer)
                {
                    requests.Add(new APIGetServerTime().Send());
                }
            }
            yield return this.WaitCoroutines(requests);
        }
    }

    public void AutoRetry(BaseAPI request, System.Action callback)
    {
        if (autoRetryRequests.ContainsKey(request))
        {
            return;
        }
        autoRetryRequests.Add(request, callback);
        RetryRequest(request);
    }

    /// Cancel the auto retry requests
    public void CancelAutoRetry(BaseAPI request)
    {
        request.Cancel();
        autoRetryRequests.Remove(request);
        activeRequests.Remove(request);
    }

    void RetryRequest(BaseAPI request)
    {
        if (activeRequests.Contains(request))
        {
            return;
        }
        if (!autoRetryRequests.ContainsKey(request))
        {
            return;
        }
        if (request.Cancelled)
        {
            CancelAutoRetry(request);
            return;
        }

        activeRequests.Add(request);
        request.Send(() =>
        {
            activeRequests.Remove(request);

            // A plain failure leaves the request registered, so the next AutoRetryRoutine tick
            // sends it again. A success runs the callback and unregisters the request, and a
            // cancelled one is unregistered without a callback.
            if ((!request.Success && !request.Cancelled) || !autoRetryRequests.ContainsKey(request))
            {
                return;
            }
            var callback = autoRetryRequests[request];
            if (request.Success)
            {
                callback();
            }
            autoRetryRequests.Remove(request);
        });
    }

    public void UpdateNetworkStatus(BaseAPI request)
    {
        // Remote-config requests and requests without a URL never change the online state.
        if (request == null || request is APIGetRemoteConfig || string.IsNullOrEmpty(request.RequestURL))
        {
            return;
        }

        var server = GetServerByUrl(request.RequestURL);
        if (string.IsNullOrEmpty(server))
        {
            server = "unknown";
        }
        var beforeIsOnline = IsOnline ;
        
        // Only a failure with an empty body marks the server offline, and only a success with a
        // body marks it online; the other two combinations leave the flag unchanged.
        var requestFailed = !request.Success && string.IsNullOrEmpty(request.www.text);
        var receivedDataFromServer = request.Success && !string.IsNullOrEmpty(request.www.text);

        if (requestFailed)
        {
            serverOnlines[server] = false;
        }

        if (receivedDataFromServer)
        {
            serverOnlines[server] = true;
        }

        // Fires only when the overall state flips: with A online and B offline, a successful B
        // response turns IsOnline from false to true and raises the event, while further B
        // successes do not.
        if (IsOnline != beforeIsOnline)
        {
            PrintNetworkStatus();
            if (OnNetworkStatusChanged != null)
            {
                OnNetworkStatusChanged();
            }
        }


        if (requestFailed && OnConnectionError != null)
        {
            OnConnectionError(request);
        }
    }

    void PrintNetworkStatus()
    {
        if (!IsOnline)
        {
            ConsoleLog.LogError("Offline, " + UnityEngine.Random.Range(0, 1000));
            foreach (KeyValuePair<string, bool> kvp in serverOnlines)
            {
                ConsoleLog.LogWarning(kvp.Key + ", online: " + kvp.Value);
            }
        } else
        {
            ConsoleLog.Log("Online, " + UnityEngine.Random.Range(0, 1000));
        }
    }
    #endregion

    #region External API
    public WWW Get(string url, bool skipMaintenanceCheck, ResponseHandler callback = null)
    {
        WWW request = Request("GET", url, null, skipMaintenanceCheck);
        StartCoroutine(WaitForResponse(request, callback));

        return request;
    }

    public WWW Post(string url, string bodyJson, bool skipMaintenanceCheck, ResponseHandler callback = null)
    {
        WWW request = Request("POST", url, bodyJson, skipMaintenanceCheck);
        StartCoroutine(WaitForResponse(request, callback));

        return request;
    }
    #endregion


    #region Internals

    IEnumerator WaitForResponse(WWW request, ResponseHandler callback = null)
    {
        requestCount++;
        yield return request;
        requestCount--;

        //Get cookie from response
        if (request.responseHeaders.ContainsKey("SET-COOKIE"))
        {
            // A cookie is stored only when a non-empty Cookie header can be built and the URL maps
            // to a known server; a later response replaces the earlier cookie.
            var cookies = UnityCookies.GetCookieRequestHeader(UnityCookies.ParseCookies(request));
            if (cookies.ContainsKey("Cookie") && !string.IsNullOrEmpty(cookies["Cookie"]))
            {
                var server = GetServerByUrl(request.url); //Does no matter what the domain
                if (!string.IsNullOrEmpty(server))
                {
                    serverCoockieDict[server] = cookies["Cookie"];

                    ConsoleLog.Log("Set Cookie for: " + server);
                }
            }
        }

        // The cookie is saved before the handler runs, so a request made from the handler already
        // carries it.
        if (callback != null)
        {
            callback(request);
        }
    }

    string GetServerByUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        var servers = GameConfig.GetServers();
        foreach (var server in servers)
        {
            // Substring match in GetServers order: if one server string is contained in another,
            // whichever is listed first decides.
            if (url.Contains(server))
            {
                return server;
            }
        }
        return null;
    }

    WWW Request(string method, string url, string bodyJson, bool skipMaintenanceCheck)
    {
        ConsoleLog.Log("Requesting: "+url);
        // When remote config is loaded and reports maintenance, the URL is replaced by a local
        // address so no configured server is contacted; skipMaintenanceCheck bypasses this.
        if (!skipMaintenanceCheck 
            && CSharpSingleton<RemoteConfigService>.Instance.Loaded 
            && CSharpSingleton<RemoteConfigService>.Instance.IsMaintenance)
        {
            ConsoleLog.Log("Not making request in Maintenance mode");
            url = "http://127.0.0.1:0000/";
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("X-HTTP-Method-Override", method);

        var server = GetServerByUrl(url);
        string sessionCookie = null;
        if (!string.IsNullOrEmpty(server) && serverCoockieDict.ContainsKey(server))
        {
            sessionCookie = serverCoockieDict[server];
        }
        if (!string.IsNullOrEmpty(sessionCookie))
        {
            headers.Add("Cookie", sessionCookie);
        }

        WWW request = null;
        // With an empty or null body the WWW gets no post data and is sent as a GET, so a Post
        // with an empty body carries its method only in the X-HTTP-Method-Override header.
        if (!string.IsNullOrEmpty(bodyJson))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyJson);
            request = new WWW(url, bodyRaw, headers);
        }
        else
        {
            request = new WWW(url, null, headers);
        }
        
        return request;
    }
    #endregion
}
