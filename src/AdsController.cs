/*
 * Routes ad requests through ordered lists of provider components. Interstitials go to the first
 * provider able to show the given id, and banners are set per scene and tried provider by provider
 * until one loads. Every show path first checks ShouldSeeAd, which depends on the active profile's
 * no-ads purchase. Providers are asked to preload every interstitial id at start and again after
 * each show attempt.
 */
using BitStrap;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
public class AdsController : Singleton<AdsController> {
    /// <summary>
    /// Maps a scene name to the banner id and screen edge used while that scene is active.
    /// </summary>
    [Serializable]
    public class Banner{
        public enum Placement{
            Top,
            Bottom
        }
        public string bannerId;
        public string sceneName;
        public Placement placement;
    }
    public bool ShouldSeeAd{
        get{return !PlayerProfile.ActiveProfile.HasNoAdsIap;}
    }
    public List<ProviderBehaviour> interstitialProviders;
    public List<ProviderBehaviour> bannerProviders;
    public List<string> interstitialIds;
    public List<Banner> bannerIds;

    void Start() {
        foreach(ProviderBehaviour provider in interstitialProviders){
            provider.InitProvideer();
        }
        RequestInterstitial();

        StoreWindow.onPurchaseComplete.Register(OnPurchase);
    }
    public void OnPurchase(IAPDatabase.Entry iap, bool status){
        if(status == false) {return;}
        // Either of these two purchase ids cancels the current banner on every banner provider.
        if (iap.id == "FullPackage" || iap.id == "NoAds"){
            CancelAds();
        }
    }
    /// <summary>
    /// Asks every provider to preload every configured id, so 2 providers and 3 ids make 6
    /// requests.
    /// </summary>
    void RequestInterstitial(){
        foreach(ProviderBehaviour provider in interstitialProviders){
            foreach(string id in interstitialIds){
                provider.RequestInterstitial(id);
            }
        }
    }
    public void ShowInterstitial(string adId){
        if(ShouldSeeAd == false){ return; } 
        // Providers are tried in list order, and the first that reports a shown ad ends the loop.
        foreach(ProviderBehaviour provider in interstitialProviders){
            if(provider.ShowInterstitial(adId)){
                break;
            }
        }
        RequestInterstitial();
    }
    public void CancelAds(){
        foreach(ProviderBehaviour provider in bannerProviders){
            provider.CancelCurrentBanner();
        }
    }
    /// <summary>
    /// Runs after a scene load: it clears any banner, then starts the banner set for the new active
    /// scene, if there is one.
    /// </summary>
    public void OnLevelWasLoaded(int level){
        Banner currentAd = bannerIds.FirstOrDefault(x => x.sceneName == SceneManager.GetActiveScene().name);

        foreach(ProviderBehaviour provider in bannerProviders){
            provider.CancelCurrentBanner();
        }
        if(currentAd != null && ShouldSeeAd){
            StartCoroutine(ShowBanner(currentAd));
        }
        
    }
    /// <summary>
    /// Waits frame by frame for each provider's callback before going on, so only one provider
    /// loads at a time and a failure passes to the next.
    /// </summary>
    IEnumerator ShowBanner(Banner b){
        foreach(ProviderBehaviour provider in bannerProviders){
            bool done = false;
            bool success = false;
            provider.ShowBanner(b, delegate(bool result) {
                done= true;
                success = result;
            });
            while(!done){
                yield return null;
            }
            if(success){
                break;
            }
        }
    }
    public bool HasTopBanner(){
        Banner currentAd = bannerIds.FirstOrDefault(b => b.sceneName == SceneManager.GetActiveScene().name);
        return currentAd != null && currentAd.placement == Banner.Placement.Top && ShouldSeeAd;
    }
    public bool HasBottomBanner(){
        Banner currentAd = bannerIds.FirstOrDefault(b => b.sceneName == SceneManager.GetActiveScene().name);
        return currentAd != null && currentAd.placement == Banner.Placement.Bottom && ShouldSeeAd;
    }
}
