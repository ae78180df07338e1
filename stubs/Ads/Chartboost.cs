// Stand-in for the interstitial ads SDK: caching and showing are written to the log; no interstitial
// is ready unless a test sets Chartboost.TestHasInterstitial.
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        /// <summary>Set by tests only: an interstitial is then ready at every location.</summary>
        public static bool TestHasInterstitial;

        public static void cacheInterstitial(CBLocation location)
        {
            Debug.Log("[Ads] chartboost cache " + location);
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return TestHasInterstitial;
        }

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log(TestHasInterstitial ? "[Ads] chartboost show " + location : "[Ads] chartboost nothing cached at " + location);
        }
    }
}
