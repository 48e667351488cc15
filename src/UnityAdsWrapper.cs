/*
 * Shows Unity Ads interstitial and rewarded placements and reports outcomes through public Action
 * fields that callers assign. Init must run first. If a placement is not ready, the matching
 * not-available action fires at once instead of showing. An interstitial reports
 * InterstitialClosed whatever the result. A rewarded video maps Finished, Skipped and Failed to
 * separate actions.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class UnityAdsWrapper : MonoBehaviour
{
    public Action InterstitialClosed;
    public Action RewardAccepted;
    public Action AdNotAvailable;
    public Action RewardAdNotAvailable;
    public Action VideoSkip;
    const string APPID = "YOUR_UNITY_ADS_GAME_ID";

    /// <summary>
    /// Placement IDs passed to IsReady and Show.
    /// </summary>
    const string ADUNITINTERSTITIAL = "video";
    const string ADUNITYREWARD = "rewardedVideo";

    public void Init()
    {
        // The second argument enables test mode.
        Advertisement.Initialize(APPID, true);
    }

    public void ShowInterstitial()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleInterstitial;

        if (Advertisement.IsReady(ADUNITINTERSTITIAL))
        {
            Advertisement.Show(ADUNITINTERSTITIAL, options);
        }else{
            if (AdNotAvailable != null)
            {
                AdNotAvailable();
            }
        }
    }

    public void ShowReward()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        if (Advertisement.IsReady(ADUNITYREWARD))
        {
            Advertisement.Show(ADUNITYREWARD, options);
        }
        else
        {
            if(RewardAdNotAvailable != null)
            {
                RewardAdNotAvailable();
            }
        }

    }

    /// <summary>
    /// The result is ignored, so a failed or skipped interstitial still counts as closed.
    /// </summary>
    void HandleInterstitial(ShowResult result)
    {
        if(InterstitialClosed != null)
        {
            InterstitialClosed();
        }
    }

    /// <summary>
    /// A failure reuses RewardAdNotAvailable, so callers treat it like an unready ad.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
		if(result == ShowResult.Skipped)
		{
			if(VideoSkip != null)
				VideoSkip();
			
		}
        else if (result == ShowResult.Finished)
        {
            if (RewardAccepted != null)
            {
                RewardAccepted();
            }
        }
        else if(result == ShowResult.Failed)
        {
            if (RewardAdNotAvailable != null)
            {
                RewardAdNotAvailable();
            }
        }
    }

    
}
