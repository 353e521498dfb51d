/*
 * Provides the shared request machinery for the game's HTTP calls. Each subclass supplies a route,
 * and optionally a server and a parser, then calls Get, Post or Download from its Send. Those
 * methods hand the request to RequestManager with Callback as the completion hook, and return a
 * coroutine that waits until Done or Cancelled. Callback sets Success and Error, runs the parser
 * and then calls the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseAPI
{
    /// <summary>
    /// Get, Post or Download store this before starting, and Callback invokes it unless the request
    /// was cancelled. Sending the same instance again replaces it.
    /// </summary>
    protected Action callback;

    protected BaseAPI()
    {
    }

    protected virtual void ParseResonse(string response)
    {
    }

    protected virtual string ServerUrl
    {
        get
        {
            return GameConfig.GameAPIServer;
        }
    }

    protected abstract string APIRoute { get; }

    protected virtual bool SkipMaintenanceCheck
    {
        get
        {
            return false;
        }
    }

    public WWW www { get; private set; }

    public bool Success { get; private set; }

    public string Error { get; private set; }

    public bool Cancelled { get; private set; }

    public string APIUrl
    {
        get
        {
            return ServerUrl + APIRoute;
        }
    }

    public bool Done { get; private set; }

    public bool IsAutoRetry { get; private set; }

    public string RequestURL { get; private set; }

    public abstract Coroutine Send(Action callback);

    public Coroutine Send()
    {
        return Send(null);
    }

    public void AutoRetry(Action callback)
    {
        IsAutoRetry = true;
        RequestManager.Instance.AutoRetry(this, callback);
    }

    protected Coroutine Get(Dictionary<string, string> parameters, Action callback)
    {
        this.callback = callback;

        Done = false;

        try
        {
            // Each pair becomes key=escapedValue&, so {platform: ios} yields ?platform=ios& with a
            // trailing ampersand. Null parameters leave just the route followed by ?.
            string paramString = string.Empty;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in parameters)
                {
                    paramString += kvp.Key + "=" + WWW.EscapeURL(kvp.Value) + "&";
                }
            }

            RequestURL = APIUrl + "?" + paramString;
            www = RequestManager.Instance.Get(RequestURL, SkipMaintenanceCheck, Callback);
        }
        catch (Exception e)
        {
            // The exception text becomes Error before Callback runs, so the failure is logged and
            // the caller's callback still fires.
            Error = e.ToString();
            Callback(null);
        }

        return RequestManager.Instance.StartCoroutine(WaitUntilRequestDone());
    }

    protected Coroutine Post(object parameter, Action callback)
    {
        this.callback = callback;

        Done = false;

        try
        {
            RequestURL = APIUrl;

            string json = "{}";
            if (parameter != null)
            {
                json = JsonUtility.ToJson(parameter);
            }
            www = RequestManager.Instance.Post(APIUrl, json, SkipMaintenanceCheck, Callback);
        }
        catch (Exception e)
        {
            Error = e.ToString();
            Callback(null);
        }

        return RequestManager.Instance.StartCoroutine(WaitUntilRequestDone());
    }

    protected Coroutine Download(string url, CacheDownloadService.DownloadResult result, Action callback)
    {
        this.callback = callback;

        Done = false;

        return RequestManager.Instance.StartCoroutine(DownloadRoutine(url, result));
    }

    IEnumerator DownloadRoutine(string url, CacheDownloadService.DownloadResult result)
    {
        yield return RequestManager.Instance.StartCoroutine(CacheDownloadService.Download(url, result));
        www = result.www;
        Callback(www);
        yield return null;
    }

    IEnumerator WaitUntilRequestDone()
    {
        // This finishes once Callback sets Done after the caller's callback, or as soon as Cancel
        // sets Cancelled.
        yield return new WaitWhile(() => !Done && !Cancelled);
        ConsoleLog.Log("WaitUntilRequestDone, exit");
    }

    void Callback(WWW request)
    {
        // After Cancel, a late response is ignored: nothing is parsed, the network status is not
        // updated and the caller's callback is not called.
        if (Cancelled)
        {
            return;
        }

        // A null www is treated as a failure with whatever Error already holds. This path skips
        // parsing and the network status update.
        if (www == null)
        {
            ConsoleLog.LogError(RequestURL + ": " + Error);
            Success = false;
            if (callback != null)
            {
                callback();
            }
            Done = true;
            return;
        }

        string response = null;
        Error = null;
        Success = false;

        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            Error = www.error + ", " + www.text;
        }

        if (www != null)
        {
            response = www.text;
        }

        try
        {
            // The parser runs only for an error-free, non-empty body. A parse exception becomes
            // the Error, which turns Success false.
            if (string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(response))
            {
                ParseResonse(response);
            }
        }
        catch (Exception e)
        {
            Error = "Parsing Error > " + e.Message + ", " + response;
        }

        // For example, an HTTP error fails here even if text arrived, and an empty body with no
        // error also fails.
        Success = string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(response);

        string requestURL = RequestURL;
        if (www != null)
        {
            requestURL = www.url;
        }

        if (!Success)
        {
            ConsoleLog.LogError(requestURL + ": " + Error);
        }
        else
        {
            ConsoleLog.Log(requestURL + ": " + response);
        }

        RequestManager.Instance.UpdateNetworkStatus(this);

        if (callback != null)
        {
            callback();
        }

        // Done is set last so that WaitUntilRequestDone resumes only after the caller's callback
        // has run.
        Done = true;
    }

    public void Cancel()
    {
        // Disposes the pending www and flags the request, so that Callback and the waiting
        // coroutine both stop.
        Cancelled = true;
        Success = false;
        Error = "cancelled";
        if (www != null)
        {
            www.Dispose();
        }
        www = null;
    }
}
