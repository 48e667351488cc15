/*
 * Configures AdColony with an interstitial zone and a reward zone, keeps the most recent ad
 * delivered for each, and shows them on demand. InitAdMob must run first, because it registers the
 * SDK handlers and requests one ad per zone. When an ad closes or expires, that zone's cached ad
 * is cleared and another is requested. When a show finds nothing cached, it requests an ad and
 * raises a callback instead.
 */
using System;
using AdColony;
using UnityEngine;

public class AdMobWrapper : MonoBehaviour
{
    private const string APPID = "YOUR_ADCOLONY_APP_ID";
    private const string ADUNITINTERSTITIAL = "YOUR_INTERSTITIAL_ZONE_ID";
    private const string ADUNITYREWARD = "YOUR_REWARD_ZONE_ID";

    /// <summary>
    /// Raised when an interstitial-zone ad closes, and also by ShowInterstitial when nothing is
    /// cached, so subscribers continue either way.
    /// </summary>
    public Action InterstitialClosed;
    public Action RewardAccepted;
    public Action RewardSkip;
    public Action AdNotAvailable;

    private InterstitialAd _interstitial;
    private InterstitialAd _reward;
    private bool _complete;
    private AppOptions appOptions;


    public void InitAdMob()
    {
        appOptions = new AppOptions {AdOrientation = AdOrientationType.AdColonyOrientationLandscape};
        string[] strings = new[] {ADUNITINTERSTITIAL, ADUNITYREWARD};
        Ads.Configure(APPID, appOptions, strings);
        // Routing uses the zone id alone: any ad that is not from the interstitial zone is stored
        // as the reward ad.
        Ads.OnRequestInterstitial += ad =>
        {
            Debug.Log("OnRequestInterstitial " + ad.ZoneId);
            if (ad.ZoneId == ADUNITINTERSTITIAL)
            {
                _interstitial = ad;
            }
            else
            {
                _reward = ad;
            }
        };

        Ads.OnExpiring += ad =>
        {
            Debug.Log("OnExpiring " + ad.ZoneId);
            // The expiring ad is dropped and a replacement for the same zone is requested; until
            // it arrives, the field stays null.
            Ads.RequestInterstitialAd(ad.ZoneId, null);

            if (ad.ZoneId == ADUNITINTERSTITIAL)
            {
                _interstitial = null;
            }
            else
            {
                _reward = null;
            }
        };

        Ads.OnClosed += ad =>
        {
            Ads.RequestInterstitialAd(ad.ZoneId, null);

            if (ad.ZoneId == ADUNITINTERSTITIAL)
            {
                _interstitial = null;
            }
            else
            {
                _reward = null;
            }

            Debug.Log("OnExpiring " + ad.ZoneId);

            if (ad.ZoneId == ADUNITINTERSTITIAL)
            {
                InterstitialClosed?.Invoke();
            }
        };
        Ads.OnRewardGranted += Granted;
        RequestRewardBasedVideo();
        RequestInterstitial();
    }

    /// <summary>
    /// Only the second argument, the success flag, is read: true raises RewardAccepted and false
    /// raises RewardSkip.
    /// </summary>
    private void Granted(string arg1, bool arg2, string arg3, int arg4)
    {
        Debug.Log($"Granted: {arg2}  {RewardAccepted}");
        if (arg2)
        {
            RewardAccepted?.Invoke();
        }
        else if (!arg2)
        {
            RewardSkip?.Invoke();
        }
    }


    public void RequestInterstitial()
    {
        Ads.RequestInterstitialAd(ADUNITINTERSTITIAL, null);
    }

    public void RequestRewardBasedVideo()
    {
        Ads.RequestInterstitialAd(ADUNITYREWARD, null);
    }

    public void ShowVideo()
    {
        if (_reward != null)
        {
            Ads.ShowAd(_reward);
        }
        else
        {
            // With nothing cached, a request starts and AdNotAvailable is raised at once; the ad
            // is not shown on its own when it later arrives.
            RequestRewardBasedVideo();
            AdNotAvailable?.Invoke();
        }
    }

    public void ShowInterstitial()
    {
        if (_interstitial != null)
        {
            Ads.ShowAd(_interstitial);
        }
        else
        {
            RequestInterstitial();
            InterstitialClosed?.Invoke();
        }
    }
}
