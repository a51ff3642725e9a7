/*
 * Wraps Google Mobile Ads: Init starts the SDK and preloads one rewarded ad and one interstitial
 * ad, each ad is replaced by a fresh load when it closes, and every native ad request uses its own
 * loader.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// 애드몹 보상형, 전면, 네이티브 광고.
/// </summary>
public class AdMobManager : SingletonMonoBehaviour<AdMobManager>
{
    public string rewardVideoId = "ca-app-pub-3940256099942544/5224354917";
    public string interstitialId = "ca-app-pub-3940256099942544/1033173712";
    public string nativeId = "ca-app-pub-3940256099942544/2247696110";

    public int adPoint = 0;

    RewardedAd m_RewardedAd = null;
    InterstitialAd m_InterstitialAd = null;
    Action<bool> m_RewardCallback = null;
    bool m_IsRewarded = false;

    public override void Init()
    {
        MobileAds.Initialize((status) => { });

        LoadRewardedAd();
        LoadInterstitialAd();
    }

    // 보상형, 전면 광고는 일회용: 보여 준 뒤에는 새로 만들어 로드한다.
    void LoadRewardedAd()
    {
        m_RewardedAd = new RewardedAd(rewardVideoId);
        // Only sets the flag; the result reaches the caller when the ad closes.
        m_RewardedAd.OnUserEarnedReward += (sender, reward) => { m_IsRewarded = true; };
        m_RewardedAd.OnAdClosed += (sender, args) => OnRewardVideoClosed();
        m_RewardedAd.LoadAd(new AdRequest.Builder().Build());
    }

    void LoadInterstitialAd()
    {
        m_InterstitialAd = new InterstitialAd(interstitialId);
        m_InterstitialAd.OnAdClosed += (sender, args) => LoadInterstitialAd();
        m_InterstitialAd.LoadAd(new AdRequest.Builder().Build());
    }

    public bool IsRewardVideoLoaded()
    {
        return m_RewardedAd != null && m_RewardedAd.IsLoaded();
    }

    public void ShowRewardVideo(Action<bool> callback, string tag)
    {
        UtilAnalytics.RewardVideo(tag);

        m_RewardCallback = callback;
        // Cleared for each show so a reward from an earlier video can't carry over.
        m_IsRewarded = false;
        m_RewardedAd.Show();
    }

    void OnRewardVideoClosed()
    {
        // Starts loading the next video first, since a shown ad is not reused.
        LoadRewardedAd();

        var callback = m_RewardCallback;
        // Cleared before the call so each show reports at most once; the callback gets true only
        // if OnUserEarnedReward fired.
        m_RewardCallback = null;
        if (callback != null)
            callback(m_IsRewarded);
    }

    public void ShowRewardVideoError()
    {
        UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
    }

    public void ShowInterstitial()
    {
        // Skips silently when no ad has loaded yet.
        if (m_InterstitialAd != null && m_InterstitialAd.IsLoaded())
            m_InterstitialAd.Show();
    }

    public void RequestNativeAd(Action<string, NativeAd> callback)
    {
        AdLoader adLoader = new AdLoader.Builder(nativeId).ForNativeAd().Build();
        // On success the callback gets an empty error string with the ad; on failure it gets the
        // error message and null.
        adLoader.OnNativeAdLoaded += (sender, args) => callback(string.Empty, args.nativeAd);
        adLoader.OnAdFailedToLoad += (sender, args) => callback(args.LoadAdError.GetMessage(), null);
        adLoader.LoadAd(new AdRequest.Builder().Build());
    }
}
