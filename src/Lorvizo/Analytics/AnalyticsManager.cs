// Game-analytics events (category, action, label, value), sent to Google Analytics.

namespace Lorvizo.Analytics
{
    public static class AnalyticsManager
    {
        public static void Log_Event(string category, string action, string label, int value = -1)
        {
            GoogleAnalyticsV4.getInstance().LogEvent(category, action, label, value);
        }
    }
}
