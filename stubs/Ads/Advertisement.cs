// Stand-in for the video ads SDK: no ad is ready unless a test sets Advertisement.TestReady; a shown
// ad is written to the log.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>Set by tests only: every placement is then ready.</summary>
        public static bool TestReady;

        public static bool IsReady()
        {
            return TestReady;
        }

        public static bool IsReady(string placementId)
        {
            return TestReady;
        }

        public static void Show()
        {
            Show("default");
        }

        public static void Show(string placementId)
        {
            Debug.Log(TestReady ? "[Ads] show " + placementId : "[Ads] not ready " + placementId);
        }
    }
}
