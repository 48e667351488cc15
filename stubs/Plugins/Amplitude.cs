// Stands in for the Amplitude Unity SDK: each call is recorded in Calls and logged; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    public static readonly List<string> Calls = new List<string>();

    private static Amplitude instance;

    /// <summary>
    /// Record logs every call whether or not logging is set; in the SDK this flag only turns on its
    /// debug logging.
    /// </summary>
    public bool logging;

    public static Amplitude Instance
    {
        get { return instance ?? (instance = new Amplitude()); }
    }

    public void init(string apiKey)
    {
        Record("init " + apiKey);
    }

    public void trackSessionEvents(bool enabled)
    {
        Record("trackSessionEvents " + enabled);
    }

    public void logEvent(string name, IDictionary<string, object> properties)
    {
        Record("logEvent " + name + Describe(properties));
    }

    public void setUserProperties(IDictionary<string, object> properties)
    {
        Record("setUserProperties" + Describe(properties));
    }

    public void addUserProperty(string property, int value)
    {
        Record("addUserProperty " + property + "=" + value);
    }

    private static string Describe(IDictionary<string, object> properties)
    {
        return properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value).ToArray());
    }

    private static void Record(string call)
    {
        Calls.Add(call);
        Debug.Log("Amplitude: " + call);
    }
}
