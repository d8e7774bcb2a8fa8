/*
 * Defines the banner operations a platform client implements. A view is created either at a preset
 * AdPosition or at x, y coordinates, then loaded with a request, and can be shown, hidden or
 * destroyed. Events report loading, load failure, opening, closing and leaving the application.
 */
using System;

namespace GoogleMobileAds.Common
{
	internal interface IBannerClient
	{
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;

		void CreateBannerView(string adUnitId, GoogleMobileAds.Api.AdSize adSize,
			GoogleMobileAds.Api.AdPosition position);

		void CreateBannerView(string adUnitId, GoogleMobileAds.Api.AdSize adSize,
			int x, int y);

		void LoadAd(GoogleMobileAds.Api.AdRequest request);

		void ShowBannerView();

		void HideBannerView();

		void DestroyBannerView();
	}
}
