// Game-analytics events (category, action, label, value); there is no analytics service here, so each is logged.
using UnityEngine;

namespace Lorvizo.Analytics
{
    public static class AnalyticsManager
    {
        public static void Log_Event(string category, string action, string label, int value = -1)
        {
            Debug.Log(string.Format("Analytics: {0} {1} {2} {3}", category, action, label, value));
        }
    }
}
