/*
 * Wraps a cached download of any URL as a BaseAPI request with an empty route. It can turn the
 * loaded image into a sprite named downloadedSprite, with its pivot at the center.
 */
using System;
using UnityEngine;

public class DownloadRequest : BaseAPI
{
    public const string downloadedSprite = "downloadedSprite";

    public DownloadRequest(string url)
    {
        Url = url;
    }

    protected override string APIRoute
    {
        get
        {
            return string.Empty;
        }
    }

    public CacheDownloadService.DownloadResult Response { get; private set; }

    public string Url { get; private set; }

    public override Coroutine Send(Action callback)
    {
        Response = new CacheDownloadService.DownloadResult();
        return Download(Url, Response, callback);
    }

    public Sprite GetSprite(TextureFormat textureFormat = TextureFormat.RGB24)
    {
        // This needs www to be set, so call it after Send completes. The texture keeps the
        // downloaded width and height and uses the requested format, which defaults to RGB24.
        Texture2D tex = new Texture2D(www.texture.width, www.texture.height, textureFormat, false);
        www.LoadImageIntoTexture(tex);
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        sprite.name = downloadedSprite;
        return sprite;
    }
}
