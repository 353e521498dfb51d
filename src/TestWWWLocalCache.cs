/*
 * Downloads one page through DownloadRequest when the scene starts, then logs the resulting WWW
 * error, body text and each response header.
 */
using UnityEngine;
using System.Collections;

public class TestWWWLocalCache : MonoBehaviour
{
    IEnumerator Start()
    {
        string url = "http://blank.org/";
        DownloadRequest request = new DownloadRequest(url);
        yield return request.Send();

        LogWWW(request.www);
    }

    void LogWWW(WWW www)
    {
		ConsoleLog.LogError(www.error);
		ConsoleLog.LogWarning(www.text);
        foreach(var kv in www.responseHeaders)
            ConsoleLog.Log("Header." + kv.Key + ": " + kv.Value);
    }
}
