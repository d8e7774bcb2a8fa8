/*
 * Creates and loads a banner and an interstitial through Google Mobile Ads. showBanner and
 * hideBanner act only after RequestBanner has created the view.
 */
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The Menu's banner and interstitial ads.
/// </summary>
public class AdManager
{
    // Placeholder ad unit ids.
    private const string BANNER_AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000001";
    private const string INTERSTITIAL_AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000002";

    private BannerView bannerView;
    private InterstitialAd interstitial;

    public void RequestBanner()
    {
        // Each call replaces the field with a newly created banner placed at 0, 0.
        bannerView = new BannerView(BANNER_AD_UNIT_ID, AdSize.SmartBanner, 0, 0);
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }

    public void RequestInterstitial()
    {
        interstitial = new InterstitialAd(INTERSTITIAL_AD_UNIT_ID);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public void showBanner()
    {
        // The field is null until RequestBanner runs, so calling this earlier does nothing.
        if (bannerView != null)
        {
            bannerView.Show();
        }
    }

    public void hideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }
}
