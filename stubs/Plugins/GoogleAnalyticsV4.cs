// Stands in for the Google Analytics plugin for Unity (GoogleAnalyticsV4): src only reads the bundle
// version, which is the application's version; nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4
{
    private static GoogleAnalyticsV4 instance;

    public string bundleVersion = Application.version;

    public static GoogleAnalyticsV4 getInstance()
    {
        return instance ?? (instance = new GoogleAnalyticsV4());
    }
}
