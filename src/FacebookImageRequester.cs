/*
 * Fetches 200-pixel-wide Facebook profile pictures through the Graph API and caches the textures
 * by user id, answering from the cache whenever a non-null texture is stored.
 */
using System;
using System.Collections.Generic;
using BitStrap;
using Facebook.Unity;
using UnityEngine;

public class FacebookImageRequester : Singleton<FacebookImageRequester>
{
    Dictionary<string, Texture2D> pictures = new Dictionary<string, Texture2D>();

    public void RequestImage(string id, Action<Texture2D> callback)
    {
        if (pictures.ContainsKey(id) && pictures[id] != null)
        {
            callback.Invoke(pictures[id]);
            return;
        }

        Debug.Log("Requesting pic for " + id);

        FB.API(string.Format("/{0}/picture?width=200", id), HttpMethod.GET, r => { OnReceivedPicture(id, r, callback); });
    }

    private void OnReceivedPicture(string id, IGraphResult result, Action<Texture2D> callback)
    {
        // A null texture is stored as-is, and such an entry causes a new request next time.
        pictures[id] = result.Texture;
        callback.Invoke(result.Texture);
    }
}
