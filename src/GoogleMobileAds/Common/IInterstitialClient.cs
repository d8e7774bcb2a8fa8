/*
 * Defines an interstitial client that is created with an ad unit id and loaded with a request.
 * IsLoaded returns a bool that can be checked before ShowInterstitial, and DestroyInterstitial
 * releases the ad. Events report the ad's lifecycle.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Common
{
	internal interface IInterstitialClient
	{
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;
		void CreateInterstitialAd(String adUnitId);
		void LoadAd(GoogleMobileAds.Api.AdRequest request);
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}
}
