/*
 * Shows Unity Ads interstitials by game id and has nothing to preload on request. A mapped id
 * shows only if its placement is ready, and otherwise returns false without trying the default. An
 * unmapped id shows the default placement when it is ready.
 */
using BitStrap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
[Serializable]
public class UnityAdsPlacement{
    public string id;
    public string placementId;
}
public class UnityAdsProvider : ProviderBehaviour
{
    public List<UnityAdsPlacement> placements;
    public override void InitProvideer(){
    }
    public override void RequestInterstitial(string adId){
    }
    public override bool ShowInterstitial(string adId){
        Debug.Log("Trying to show UnityAds");
        UnityAdsPlacement placement = placements.FirstOrDefault(x => x.id == adId);
        if(placement != null){
            if(Advertisement.IsReady(placement.placementId)){    
                Debug.Log("Showing UnityAds");
                Advertisement.Show(placement.placementId);
                return true;
            }
        } else if(Advertisement.IsReady() == true){
            Debug.Log("Showing UnityAds");
            Advertisement.Show();
            return true;
        }
        return false;
    }
}
