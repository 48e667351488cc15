// Stands in for the AdColony Unity SDK (AdColony.Ads and its option and ad classes). No ad is shown:
// a request for a configured zone fills and a shown ad closes, each reported through the callbacks
// on the next frame; an ad of a rewarded zone grants its reward before it closes. Which zones are
// rewarded is the ad network's zone setting: a host names them in RewardedZones.
// The SDK's enums and IAds are in src/AdColony/AdColony.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony
{
    public class AppOptions
    {
        // Typed Enum: AdOrientationType is declared in src, which this assembly cannot see.
        public Enum AdOrientation;
    }

    public class AdOptions
    {
    }

    public class Zone
    {
    }

    public class InterstitialAd
    {
        public string ZoneId;
    }

    public class Ads : MonoBehaviour
    {
        public static Action<InterstitialAd> OnRequestInterstitial;
        public static Action<InterstitialAd> OnExpiring;
        public static Action<InterstitialAd> OnClosed;
        public static Action<string, bool, string, int> OnRewardGranted;

        public static readonly List<string> RewardedZones = new List<string>();

        private static readonly List<string> zones = new List<string>();
        private static readonly Queue<Action> pending = new Queue<Action>();
        private static Ads dispatcher;

        public static void Configure(string appId, AppOptions options, params string[] zoneIds)
        {
            zones.Clear();
            zones.AddRange(zoneIds);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            if (!zones.Contains(zoneId))
                return;
            Post(() =>
            {
                if (OnRequestInterstitial != null)
                    OnRequestInterstitial(new InterstitialAd { ZoneId = zoneId });
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            Post(() =>
            {
                if (OnRewardGranted != null && RewardedZones.Contains(ad.ZoneId))
                    OnRewardGranted(ad.ZoneId, true, string.Empty, 1);
                if (OnClosed != null)
                    OnClosed(ad);
            });
        }

        private static void Post(Action callback)
        {
            if (dispatcher == null)
            {
                GameObject go = new GameObject("AdColony");
                DontDestroyOnLoad(go);
                dispatcher = go.AddComponent<Ads>();
            }
            pending.Enqueue(callback);
        }

        private void Update()
        {
            for (int n = pending.Count; n > 0; n--)
                pending.Dequeue()();
        }
    }
}
