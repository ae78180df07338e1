/*
 * Serves interstitials and banners through Audience Network. It turns the game's ad ids into
 * placement ids from one of two inspector lists, picked by whether the app runs on Android. An
 * interstitial object is created on the first request for each id and kept in a list. Its loaded
 * flag is set by the load callback and cleared on show, so showing needs an earlier successful
 * request. Only one banner view is tracked, and showing a new banner disposes the last one.
 */
using BitStrap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudienceNetworkProvider : ProviderBehaviour {
    [Serializable]
    public class NetworkPlacementIds{
        public string id;
        public string placementId;
    }
    public List<NetworkPlacementIds> iosPlacementIds;
    public List<NetworkPlacementIds> androidPlacementIds;
    /// <summary>
    /// One cached ad per game id; loaded is true only between a successful load and the next show.
    /// </summary>
    private class Interstitial{
        public string id;
        public AudienceNetwork.InterstitialAd ad;
        public bool loaded = false;
    }
    List<Interstitial> interstitials = new List<Interstitial>();
    AudienceNetwork.AdView bannerView;
    public override void InitProvideer(){
    }

    public override void RequestInterstitial(string adId){
        Interstitial requestedInterstitial = interstitials.FirstOrDefault(x => x.id == adId);
        // A loaded ad is kept as it is instead of being loaded again.
        if(requestedInterstitial != null && requestedInterstitial.loaded){
            return;
        }

        // Every platform other than Android uses the iOS list, the editor included.
        List<NetworkPlacementIds> servedIds = (Application.platform == RuntimePlatform.Android) ? androidPlacementIds : iosPlacementIds;
        
        if(requestedInterstitial == null){
            NetworkPlacementIds servedData = servedIds.FirstOrDefault(x => x.id == adId);
            // An id with no placement on this platform is skipped and not cached, so the lookup
            // repeats on every request.
            if(servedData == null){
                return;
            }
            requestedInterstitial = new Interstitial();
            requestedInterstitial.id = adId;
            requestedInterstitial.ad = new AudienceNetwork.InterstitialAd(servedData.placementId);
            requestedInterstitial.ad.Register(gameObject);
            requestedInterstitial.ad.InterstitialAdDidLoad = () => {
                requestedInterstitial.loaded = true;
            };
            requestedInterstitial.ad.InterstitialAdDidFailWithError = (string error) => {
                Debug.Log("Interstitial view failed to load with error: " + error);
            };
            interstitials.Add(requestedInterstitial);
        }
        // Also reloads an existing entry whose earlier load failed or whose ad was already shown.
        requestedInterstitial.ad.LoadAd();
    }

    public override bool ShowInterstitial(string adId){
        Interstitial requestedInterstitial = interstitials.FirstOrDefault(x => x.id == adId);
        if(requestedInterstitial == null){
            return false;
        }
        if(requestedInterstitial.loaded){
            requestedInterstitial.ad.Show();
            requestedInterstitial.loaded = false;
            return true;
        }
        
        return false;
    }

    public override void ShowBanner(AdsController.Banner ad, Action<bool> callback){
        CancelCurrentBanner();

        List<NetworkPlacementIds> servedIds = (Application.platform == RuntimePlatform.Android) ? androidPlacementIds : iosPlacementIds;

        NetworkPlacementIds id = servedIds.FirstOrDefault(x => x.id == ad.bannerId);
        if(id == null){
            Callback.Trigger(callback, false);
            return;
        }

        bannerView = new AudienceNetwork.AdView(id.placementId, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
        bannerView.AdViewDidLoad = () =>
        {
            Debug.Log("Did load banner!");
            // The success callback fires before the view is shown. On a screen 1920 pixels high, a
            // bottom banner is shown at 1870 and a top one at 0.
            Callback.Trigger(callback, true);
            if(ad.placement == AdsController.Banner.Placement.Bottom){
                bannerView.Show(Screen.height - 50);
            } else {
                bannerView.Show(0);
            }
        };

        bannerView.AdViewDidFailWithError = (string error) => 
        {
            Debug.Log("Ad view failed to load with error: " + error);
            Callback.Trigger(callback, false);
        };
        Debug.Log("loading banner!");
        bannerView.LoadAd();
    }
    public override void CancelCurrentBanner(){
        if(bannerView != null){
            bannerView.Dispose();
        }
    }
}
