// Stand-in for the GoogleMobileAds.Api native ads (Google Mobile Ads plugin, native-ads build; ads are not
// rebuilt): AdLoader.LoadAd reports no fill at once (OnAdFailedToLoad, code 3 "No fill."), so no NativeAd
// is ever handed out; NativeAd carries the assets UINativeAds reads.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class NativeAdEventArgs : EventArgs
    {
        public NativeAd nativeAd { get; internal set; }
    }

    public class AdLoader
    {
        const int NoFillCode = 3;

        readonly string m_AdUnitId;

        AdLoader(string adUnitId) { m_AdUnitId = adUnitId; }

        public event EventHandler<NativeAdEventArgs> OnNativeAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            // Ignores the request and fails inside this call with no fill, where the real AdLoader
            // asks the ad server and reports the result later.
            Debug.Log("GoogleMobileAds: native ad " + m_AdUnitId + ": no fill");
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { LoadAdError = new LoadAdError(NoFillCode, "No fill.") });
        }

        public class Builder
        {
            readonly string m_AdUnitId;

            public Builder(string adUnitId) { m_AdUnitId = adUnitId; }

            public Builder ForNativeAd() { return this; }

            public AdLoader Build() { return new AdLoader(m_AdUnitId); }
        }
    }

    public class NativeAd
    {
        readonly string m_Headline;
        readonly string m_Advertiser;
        readonly string m_CallToAction;
        readonly double m_StarRating;
        readonly Texture2D m_Icon;
        readonly Texture2D m_AdChoicesLogo;

        public string GetHeadlineText() { return m_Headline; }
        public string GetAdvertiserText() { return m_Advertiser; }
        public string GetCallToActionText() { return m_CallToAction; }
        public double GetStarRating() { return m_StarRating; }
        public Texture2D GetIconTexture() { return m_Icon; }
        public Texture2D GetAdChoicesLogoTexture() { return m_AdChoicesLogo; }

        /// <summary>
        /// Returns true for any non-null object but links nothing to the ad, unlike the real
        /// plugin, which registers the object for the asset.
        /// </summary>
        public bool RegisterAdChoicesLogoGameObject(GameObject gameObject) { return gameObject != null; }
        public bool RegisterHeadlineTextGameObject(GameObject gameObject) { return gameObject != null; }
        public bool RegisterAdvertiserTextGameObject(GameObject gameObject) { return gameObject != null; }
        public bool RegisterIconImageGameObject(GameObject gameObject) { return gameObject != null; }
        public bool RegisterCallToActionGameObject(GameObject gameObject) { return gameObject != null; }
    }
}
