using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads API data nothing else starts: the catalog's categories once the remote config is loaded
/// (again when the network comes back while there are none), and images into UI Images.
/// </summary>
public class LoadApiDataManager : MonoBehaviour
{
    private static LoadApiDataManager instance;

    public static LoadApiDataManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        RequestManager.Instance.OnNetworkStatusChanged += OnNetworkStatusChanged;
    }

    private bool fetchingCategories;

    IEnumerator Start()
    {
        yield return new WaitUntil(() => RemoteConfigService.Instance.Loaded);
        yield return StartCoroutine(FetchCategories());
    }

    IEnumerator FetchCategories()
    {
        if (fetchingCategories)
        {
            yield break;
        }
        fetchingCategories = true;
        yield return StartCoroutine(PuzzleCatalogService.Instance.FetchCategories());
        fetchingCategories = false;
    }

    void OnDestroy()
    {
        if (RequestManager.Instance != null)
        {
            RequestManager.Instance.OnNetworkStatusChanged -= OnNetworkStatusChanged;
        }
    }

    void OnNetworkStatusChanged()
    {
        if (RequestManager.Instance.IsOnline && RemoteConfigService.Instance.Loaded && PuzzleCatalogService.Instance.Categories.Count == 0)
        {
            StartCoroutine(FetchCategories());
        }
    }

    public void DownloadImage(string url, Image image, Action callback = null)
    {
        StartCoroutine(DownloadImageRoutine(url, image, callback));
    }

    /// <summary>
    /// The callback runs in every case, also for an empty url or a failed download; the image is
    /// left as it is then, or when it was destroyed during the download.
    /// </summary>
    public IEnumerator DownloadImageRoutine(string url, Image image, Action callback)
    {
        if (!string.IsNullOrEmpty(url))
        {
            DownloadRequest request = new DownloadRequest(url);
            yield return request.Send();

            if (request.Success && image != null)
            {
                image.DestroyOverrideSprite();
                image.overrideSprite = request.GetSprite();
            }
        }

        if (callback != null)
        {
            callback();
        }
    }
}
