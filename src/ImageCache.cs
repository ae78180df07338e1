/*
 * Downloads images by URL in a coroutine and caches the resulting textures per URL. Empty URLs and
 * cached non-null hits are answered immediately; failed downloads report null and cache nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BitStrap;
using UnityEngine;

public class ImageCache : BitStrap.Singleton<ImageCache>
{
    private readonly Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

    public void GetImage(string url, Action<Texture2D> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            Callback.Trigger(callback, null);
            return;
        }

        // Two requests for the same uncached URL each start their own download.
        if (cache.ContainsKey(url) && cache[url] != null)
        {
            Callback.Trigger(callback, cache[url]);
            return;
        }

        StartCoroutine(LoadImage(url, callback));
    }

    IEnumerator LoadImage(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);

        yield return www;

        Texture2D loaded = www.texture;
        if (loaded == null || !string.IsNullOrEmpty(www.error))
        {
            Destroy(loaded);
            www.Dispose();
            Callback.Trigger(callback, null);
            yield break;
        }

        Destroy(loaded);
        Texture2D tex = new Texture2D(2, 2);
        www.LoadImageIntoTexture(tex);
        www.Dispose();

        cache[url] = tex;
        Callback.Trigger(callback, tex);
    }
}
