// Stand-in for the analytics SDK: events and their parameters are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace KHD
{
    public class FlurryAnalytics
    {
        private static readonly FlurryAnalytics instance = new FlurryAnalytics();

        public static FlurryAnalytics Instance { get { return instance; } }

        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
            string pairs = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            UnityEngine.Debug.Log("[Flurry] " + eventName + " {" + pairs + "}");
        }
    }
}
