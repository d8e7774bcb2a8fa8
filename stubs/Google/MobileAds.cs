// Stand-in for the Google Mobile Ads plugin, written from its callers: no ads are shown here.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        private readonly string name;

        private AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdSize size;

        public BannerView(string adUnitId, AdSize size, int x, int y)
        {
            this.adUnitId = adUnitId;
            this.size = size;
        }

        /// <summary>
        /// Does nothing here, unlike the plugin, which fetches an ad to show in the banner.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            Debug.Log("Ads: banner " + size + " " + adUnitId + " shown (no ad here)");
        }

        public void Hide()
        {
            Debug.Log("Ads: banner " + adUnitId + " hidden");
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ads: interstitial " + adUnitId + " requested (no ad here)");
        }
    }
}
