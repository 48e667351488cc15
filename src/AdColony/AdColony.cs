/*
 * Enums for ad metadata (education, gender, marital status), orientation, purchase-prompt
 * engagement and zone type, plus the IAds interface. IAds gathers the calls for configuration,
 * zone lookup, interstitial requests, custom messages, purchase logging and the show, cancel and
 * destroy steps of an ad.
 */
using System;
using UnityEngine;

namespace AdColony
{
	/// <summary>
	/// Each metadata enum gives Unknown the value 0, so a field that was never set reads as
	/// Unknown.
	/// </summary>
	public enum AdMetadataEducationLevelType
	{
		Unknown = 0,
		GradeSchool = 1,
		SomeHighSchool = 2,
		HighSchool = 3,
		SomeCollege = 4,
		AssociateDegree = 5,
		BachelorDegree = 6,
		GraduateDegree = 7,

	};

	public enum AdMetadataGenderType
	{
		Unknown = 0,
		Male = 1,
		Female = 2,
	};

	public enum AdMetadataMaritalStatusType
	{
		Unknown = 0,
		Single = 1,
		Married = 2,
	};

	public enum AdOrientationType
	{
		AdColonyOrientationPortrait = 0, // Portrait only
		AdColonyOrientationLandscape = 1, // Landscape only
		AdColonyOrientationAll = 2 // Dynamic orientation
	};

	public enum AdsIAPEngagementType
	{
		AdColonyIAPEngagementEndCard = 0, // Pop up prompt on an ad's end card to encourage users to make a purchase
		AdColonyIAPEngagementOverlay = 1  // Pop up prompt on top of an ad when a user has completed an entire ad
	};
	
	public enum AdZoneType
	{
		AdColonyZoneTypeInterstitial = 0,	// Fullscreen interstitial ad
		AdColonyZoneTypeBanner = 1,			// Banner ad
		AdColonyZoneTypeNative = 2			// Native ad
	};
	
	public interface IAds {
		/// <summary>
		/// zoneIds is a params array, so any number of zone ids, including none, can follow the
		/// options.
		/// </summary>
		void Configure (string appId, AppOptions options, params string[] zoneIds);
		string GetSDKVersion ();
		void RequestInterstitialAd (string zoneId, AdOptions adOptions);
		Zone GetZone (string zoneId);
		string GetUserID ();
		void SetAppOptions (AppOptions options);
		AppOptions GetAppOptions();
		void SendCustomMessage (string type, string content);
		void LogInAppPurchase (string transactionId, string productId, int purchasePriceMicro, string currencyCode);
		
		// InterstitialAd lifecycle hooks
		void ShowAd (InterstitialAd ad);
		void CancelAd(InterstitialAd ad);
		/// <summary>
		/// Takes a string id, unlike ShowAd and CancelAd, which take the InterstitialAd object
		/// itself.
		/// </summary>
		void DestroyAd (string id);
	}
}
