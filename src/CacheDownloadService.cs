/*
 * Downloads URLs through a disk cache under the persistent data path. An index of CacheInfo
 * records is stored as JSON in PlayerPrefs and loaded by the static constructor. Download looks up
 * the URL's record and checks that its file still exists. A record checked within
 * GameConfig.CacheLifeTime seconds is used with no network call. Otherwise the URL is requested,
 * with If-Modified-Since when a Last-Modified value was saved, and a 200 reply is stored under a
 * new random file name. When a cached file exists and no 200 arrived, the result's www reads the
 * local file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CacheDownloadService
{
    const string cacheDictKey = "downloadCacheDict";
    const string statusKey = "STATUS";
    const string lastModifiedKey = "LAST-MODIFIED";
    const string ifModifiedSinceKey = "If-Modified-Since";

    /// <summary>
    /// Maps each URL to its cache record. It lives in memory and SaveCacheDict writes it back whole
    /// after each change.
    /// </summary>
    static Dictionary<string, CacheInfo> cacheDict;

    static CacheDownloadService()
    {
        LoadCacheDict();
    }

    public static IEnumerator Download(string url, DownloadResult downloadResult)
    {
        if (downloadResult == null)
        {
            downloadResult = new DownloadResult();
        }

        if (cacheDict.ContainsKey(url))
        {
            downloadResult.cacheInfo = cacheDict[url];
        }

        string localFilePath = null;
        if (downloadResult.cacheInfo != null)
        {
            localFilePath = downloadResult.cacheInfo.GetLocalFilePath();
        }

        // A record whose file is gone counts as no cache, which forces a fresh download without
        // If-Modified-Since.
        if (!string.IsNullOrEmpty(localFilePath))
        {
            if (!File.Exists(localFilePath))
            {
                localFilePath = null;
            }
        }

        // check freshness
        bool downloadIfModified = true;
        bool hasCachedFile = !string.IsNullOrEmpty(localFilePath);
        if (hasCachedFile)
        {
            // lastCheckTicks holds local DateTime ticks. For example, with a lifetime of 600
            // seconds and a check 300 seconds ago, 300 < 600, so no request is made.
            DateTime lastCheck = new DateTime(downloadResult.cacheInfo.lastCheckTicks);
            ConsoleLog.Log("lastCheck: " + lastCheck.ToString());
            TimeSpan diff = DateTime.Now - lastCheck;
            if (diff.TotalSeconds < GameConfig.CacheLifeTime)
            {
                downloadIfModified = false;
            }
        }

        string status = "0";
        if (downloadIfModified)
        {
            string lastModified = null;
            if (hasCachedFile)
            {
                lastModified = downloadResult.cacheInfo.lastModified;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(lastModified))
            {
                headers.Add(ifModifiedSinceKey, downloadResult.cacheInfo.lastModified);
            }

            if (hasCachedFile && !string.IsNullOrEmpty(lastModified))
            {
                ConsoleLog.Log("Download if modified, " + url);
            }
            else
            {
                ConsoleLog.Log("Download fresh, " + url);
            }
            downloadResult.www = new WWW(url, null, headers);

            // wait until download done
            yield return downloadResult.www;

            // get status
            if (downloadResult.www.responseHeaders != null)
            {
                // Unity's WWW exposes the status line under STATUS, for example "HTTP/1.1 304 Not
                // Modified". Without that header, status stays "0" and counts as neither 200 nor
                // 304.
                if (downloadResult.www.responseHeaders.ContainsKey(statusKey))
                {
                    status = downloadResult.www.responseHeaders[statusKey];
                }
            }
        }
        else
        {
            ConsoleLog.Log("Cache is still fresh, " + url);
            status = "304"; // Not Modified, to has the same logic with real result
        }

        // The status is matched by substring, so any status line containing 200 counts as a fresh
        // download.
        bool freshDownloadSuccess = status.Contains("200");
        bool notModified = status.Contains("304");

        if (freshDownloadSuccess)
        {
            // delete old file
            if (hasCachedFile)
            {
                // The new copy gets a different random name, so the old file must be removed here
                // or it would stay on disk with no record pointing to it.
                File.Delete(localFilePath);
                ConsoleLog.Log("file deleted: " + localFilePath);
            }

            // create new cache info
            downloadResult.cacheInfo = new CacheInfo();
            downloadResult.cacheInfo.url = url;
            downloadResult.cacheInfo.localFilename = Path.GetRandomFileName();
            string lastModifiedHeader;
            // If the server sent no Last-Modified header, this stays null and later checks
            // download fresh instead of conditionally.
            downloadResult.www.responseHeaders.TryGetValue(lastModifiedKey, out lastModifiedHeader);
            downloadResult.cacheInfo.lastModified = lastModifiedHeader;
            downloadResult.cacheInfo.lastCheckTicks = DateTime.Now.Ticks;
            localFilePath = downloadResult.cacheInfo.GetLocalFilePath();

            // cache from www
            File.WriteAllBytes(localFilePath, downloadResult.www.bytes);
            ConsoleLog.Log("cached, " + url + " to: " + localFilePath);

            // update cache dict
            cacheDict[url] = downloadResult.cacheInfo;

            SaveCacheDict();
            ConsoleLog.Log("cache dict updated");
        }
        else
        {
            if (downloadIfModified)
            {
                if (notModified)
                {
                    // Only a real 304 from the server refreshes the check time and restarts the
                    // lifetime window. The locally assumed 304 leaves the time unchanged.
                    downloadResult.cacheInfo.lastCheckTicks = DateTime.Now.Ticks;

                    // don't update filename, keep old filename so that can reuse local cache file
                    SaveCacheDict();
                    ConsoleLog.Log("cache dict updated");
                }
            }
        }

        if (hasCachedFile)
        {
            // This covers both a 304 and a failed request, so a network error still yields the
            // cached copy. Without a cached file, the network www is left as the result.
            if (notModified || !freshDownloadSuccess)
            {
                if (notModified)
                {
                    ConsoleLog.Log("File not modified, download from cache, " + url + ", " + localFilePath);
                }
                else if (!freshDownloadSuccess)
                {
                    ConsoleLog.Log("Remote download failed, download from cache, " + url + ", " + localFilePath);
                }
                // download from local file
                downloadResult.www = new WWW(Uri.EscapeUriString("file://" + localFilePath));
                yield return downloadResult.www;
            }
        }
    }

    static void LoadCacheDict()
    {
        string json = PlayerPrefs.GetString(cacheDictKey, "{}");
        CacheCollection cacheCollection = JsonUtility.FromJson<CacheCollection>(json);
        cacheDict = new Dictionary<string, CacheInfo>();
        // Stored JSON defaults to an empty object, so caches keeps its empty initial list.
        // Dictionary.Add throws if two stored records share a URL.
        foreach (CacheInfo cache in cacheCollection.caches)
        {
            cacheDict.Add(cache.url, cache);
        }
    }

    static void SaveCacheDict()
    {
        CacheCollection cacheCollection = new CacheCollection();
        cacheCollection.caches = cacheDict.Values.ToList();
        PlayerPrefs.SetString(cacheDictKey, JsonUtility.ToJson(cacheCollection));
        PlayerPrefs.Save();
    }

    [Serializable]
    class CacheCollection
    {
        public List<CacheInfo> caches = new List<CacheInfo>();
    }

    [Serializable]
    public class CacheInfo
    {
        public string url = null;
        public string localFilename = null;
        public string lastModified = null;
        public long lastCheckTicks = 0;
        /// <summary>
        /// Creates the cache directory as a side effect, and returns null when no file name has
        /// been assigned.
        /// </summary>
        public string GetLocalFilePath()
        {
            string cacheDirectory = Path.Combine(Application.persistentDataPath, "CachedDownload");
            if (!Directory.Exists(cacheDirectory))
            {
                Directory.CreateDirectory(cacheDirectory);
            }

            string localFilePath = null;
            if (!string.IsNullOrEmpty(localFilename))
            {
                localFilePath = Path.Combine(cacheDirectory, localFilename);
            }

            return localFilePath;
        }
    }

    public class DownloadResult
    {
        public CacheInfo cacheInfo = null;
        public WWW www = null;
    }
}
