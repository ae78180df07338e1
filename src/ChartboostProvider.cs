/*
 * Ignores adId and uses the default location for both caching and showing, so all ids share one
 * cached interstitial, and a show succeeds only when one is cached.
 */
using BitStrap;
using UnityEngine;
using ChartboostSDK;
public class ChartboostProvider : ProviderBehaviour {
    public override void InitProvideer(){
    }
    public override void RequestInterstitial(string adId){
        Chartboost.cacheInterstitial(CBLocation.Default);
    }
    public override bool ShowInterstitial(string adId){
        Debug.Log("Trying to show Chartboost " + adId);
        if(Chartboost.hasInterstitial(CBLocation.Default)){
            Debug.Log("Showing chartboost " + adId);
            Chartboost.showInterstitial(CBLocation.Default);
            return true;
        }
        return false;
    }
}
