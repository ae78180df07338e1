using System;
using UnityEngine;

/// <summary>
/// Base of the ad providers AdsController asks in list order. Every provider serves interstitials;
/// banners are optional, so by default a provider reports at once that it has none.
/// </summary>
public abstract class ProviderBehaviour : MonoBehaviour
{
    public abstract void InitProvideer();

    public abstract void RequestInterstitial(string adId);

    public abstract bool ShowInterstitial(string adId);

    /// <summary>
    /// The callback must always run: AdsController waits on it before trying the next provider.
    /// </summary>
    public virtual void ShowBanner(AdsController.Banner ad, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }

    public virtual void CancelCurrentBanner()
    {
    }
}
