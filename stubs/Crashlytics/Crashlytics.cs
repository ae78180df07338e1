// Stand-in for the crash reporting SDK: custom exceptions are written to the log.
using System.Diagnostics;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            UnityEngine.Debug.Log("[Crashlytics] " + name + ": " + reason);
        }

        public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
        {
            RecordCustomException(name, reason, stackTrace == null ? string.Empty : stackTrace.ToString());
        }
    }
}
