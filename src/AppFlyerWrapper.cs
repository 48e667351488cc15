/*
 * Provides a lazily created singleton component on a GameObject named _AppFlyerWrapper that is
 * kept across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppFlyerWrapper : MonoBehaviour
{
    private static AppFlyerWrapper _instance;

    public static AppFlyerWrapper Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so in that
            // case a replacement object is created.
            if (_instance == null)
            {
                GameObject apps = new GameObject("_AppFlyerWrapper");
                _instance = apps.AddComponent<AppFlyerWrapper>();
                DontDestroyOnLoad(apps);
            }

            return _instance;
        }
    }

    private static AppsFlyerTrackerCallbacks _calbacks;

    public static void Init()
    {
    }

    public void TrackEvent(string name, string value)
    {
    }

    public void TrackRichEvent(string name, Dictionary<string, string> values)
    {
    }
}
