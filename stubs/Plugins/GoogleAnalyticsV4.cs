// Stands in for the Google Analytics plugin for Unity (GoogleAnalyticsV4): the bundle version is the
// application's version; each event is recorded in Calls and logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4
{
    private static GoogleAnalyticsV4 instance;

    public static readonly List<string> Calls = new List<string>();

    public string bundleVersion = Application.version;

    public void LogEvent(string category, string action, string label, long value)
    {
        string call = category + " " + action + " " + label + " " + value;
        Calls.Add(call);
        Debug.Log("GoogleAnalyticsV4: " + call);
    }

    public static GoogleAnalyticsV4 getInstance()
    {
        return instance ?? (instance = new GoogleAnalyticsV4());
    }
}
