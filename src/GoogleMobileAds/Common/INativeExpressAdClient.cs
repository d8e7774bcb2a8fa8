/*
 * Defines a native express ad view client with the same lifecycle as a banner. The view is created
 * with an ad unit id and size at either a preset AdPosition or explicit x, y coordinates, then
 * loaded, shown, hidden and destroyed. Load, failure, opening, closing and leave-application
 * events report progress.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Common
{
	internal interface INativeExpressAdClient
	{
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;

		void CreateNativeExpressAdView(String adUnitId, GoogleMobileAds.Api.AdSize adSize,
		                               GoogleMobileAds.Api.AdPosition position);

		void CreateNativeExpressAdView(String adUnitId, GoogleMobileAds.Api.AdSize adSize,
		                               int x, int y);

		void LoadAd(GoogleMobileAds.Api.AdRequest request);

		void ShowNativeExpressAdView();

		void HideNativeExpressAdView();

		void DestroyNativeExpressAdView();
	}
}
