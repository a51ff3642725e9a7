// Stand-in for GoogleMobileAds.Api.RewardedAd and InterstitialAd (Google Mobile Ads plugin v6, classic API; ads
// are not rebuilt): they load at once (OnAdLoaded raised by LoadAd) and, when shown, open and close at once,
// a rewarded ad granting its reward (1 "coins") in between, as test ad units do. Each is a one-time-use
// object, as in the plugin: once shown it loads no more, and a new one must be made for the next ad. Events
// are raised synchronously on the calling thread.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardedAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;
        bool m_Shown;

        public RewardedAd(string adUnitId) { m_AdUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            if (m_Shown)
                return;
            m_Loaded = true;
            // LoadAd raises OnAdLoaded before it returns, so a handler added after the call never
            // hears it. The plugin raises it once the request completes.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (!m_Loaded)
            {
                Debug.LogWarning("GoogleMobileAds: rewarded ad " + m_AdUnitId + " shown before it loaded");
                return;
            }
            m_Loaded = false;
            m_Shown = true;
            Debug.Log("GoogleMobileAds: rewarded ad " + m_AdUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnUserEarnedReward?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;
        bool m_Shown;

        public InterstitialAd(string adUnitId) { m_AdUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            if (m_Shown)
                return;
            m_Loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (!m_Loaded)
            {
                Debug.LogWarning("GoogleMobileAds: interstitial ad " + m_AdUnitId + " shown before it loaded");
                return;
            }
            m_Loaded = false;
            m_Shown = true;
            Debug.Log("GoogleMobileAds: interstitial ad " + m_AdUnitId + " shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
