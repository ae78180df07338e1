// Stand-in for the audience network ads SDK: every load fails with "no fill" unless a test sets
// InterstitialAd.TestFill / AdView.TestFill; the callbacks come at once (the callers do not reload
// on failure). Shown ads and banners are written to the log.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50
    }

    public class InterstitialAd
    {
        /// <summary>Set by tests only: loads then succeed.</summary>
        public static bool TestFill;

        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;

        private readonly string placementId;
        private GameObject owner;
        private bool loaded;

        public InterstitialAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

        public void LoadAd()
        {
            loaded = owner != null && TestFill;
            if (loaded)
            {
                if (InterstitialAdDidLoad != null)
                {
                    InterstitialAdDidLoad();
                }
            }
            else if (InterstitialAdDidFailWithError != null)
            {
                InterstitialAdDidFailWithError(owner == null ? "not registered" : "no fill");
            }
        }

        public bool Show()
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            Debug.Log("[Ads] interstitial " + placementId);
            return true;
        }
    }

    public class AdView : IDisposable
    {
        /// <summary>Set by tests only: loads then succeed.</summary>
        public static bool TestFill;

        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;

        private readonly string placementId;
        private bool loaded;
        private bool disposed;

        /// <summary>
        /// The size argument is ignored in this stub, whereas the Audience Network SDK uses it to
        /// set the banner's height.
        /// </summary>
        public AdView(string placementId, AdSize size)
        {
            this.placementId = placementId;
        }

        public void LoadAd()
        {
            loaded = !disposed && TestFill;
            if (loaded)
            {
                if (AdViewDidLoad != null)
                {
                    AdViewDidLoad();
                }
            }
            else if (AdViewDidFailWithError != null)
            {
                AdViewDidFailWithError(disposed ? "disposed" : "no fill");
            }
        }

        public bool Show(double y)
        {
            if (!loaded || disposed)
            {
                return false;
            }
            Debug.Log("[Ads] banner " + placementId + " at " + y);
            return true;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Debug.Log("[Ads] banner " + placementId + " removed");
            }
            disposed = true;
            loaded = false;
        }
    }
}
