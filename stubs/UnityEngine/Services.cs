// Stand-in for the engine's network services, which cannot be had here: RemoteSettings answers the default value
// given for every key (no remote value ever arrives), and UnityEngine.Analytics records each event it is given
// and answers NotInitialized.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static string GetString(string key, string defaultValue = "") => defaultValue;
        public static bool GetBool(string key, bool defaultValue = false) => defaultValue;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    public static class Analytics
    {
        internal static readonly List<string> Events = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add(customEventName);
            return AnalyticsResult.NotInitialized;
        }
    }
}
