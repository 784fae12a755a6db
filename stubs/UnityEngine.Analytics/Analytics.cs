// Stand-in for Unity Analytics: custom events are logged, and every call answers AnalyticsResult.Ok;
// nothing is sent anywhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> pair in copy)
                parts.Add(pair.Key + "=" + pair.Value);
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", parts.ToArray()) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
