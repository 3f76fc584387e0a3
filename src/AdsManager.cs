/*
 * Wraps banners, an interstitial and a rewarded video from Google Mobile Ads behind one singleton.
 * ExecuteInit runs once, starts the SDK and preloads both full-screen ads. Each full-screen ad is
 * destroyed and a new one loaded when it closes, and the caller's Action runs only after that. The
 * reward Action runs only if the reward event fired before the close. Banners are made on first
 * request per position, then shown or hidden, with arrBannerShow turning repeated requests into
 * no-ops.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using SOLVITIX;

// 광고 관리 (Google Mobile Ads). 광고제거를 산 유저에겐 배너/전면광고를 띄우지 않는다.
public class AdsManager : Singleton<AdsManager>
{
    public enum BANNERTYPE
    {
        TOP = 0,
        MIDDLE,
        MAX
    }

    private const string BANNER_ID = "ca-app-pub-3940256099942544/6300978111";
    private const string INTERSTITIAL_ID = "ca-app-pub-3940256099942544/1033173712";
    private const string REWARD_VIDEO_ID = "ca-app-pub-3940256099942544/5224354917";

    // 이 스테이지를 깬 뒤부터, 게임을 이 횟수만큼 할 때마다 전면광고 (LoadingCanvas)
    public int ads_show_stage = 5;
    public int ads_show_play_count = 3;

    private bool bInit = false;
    private BannerView[] arrBanner = new BannerView[(int)BANNERTYPE.MAX];
    /// <summary>
    /// Requested visibility per banner type, not whether an ad has loaded.
    /// </summary>
    private bool[] arrBannerShow = new bool[(int)BANNERTYPE.MAX];
    private InterstitialAd adInterstitial;
    private RewardedAd adRewardVideo;
    private Action actionInterstitialClose;
    private Action actionReward;
    private bool bRewarded = false;

    public void ExecuteInit()
    {
        if (bInit)
            return;
        bInit = true;
        MobileAds.Initialize((InitializationStatus _status) => { });
        LoadInterstitial();
        LoadRewardVideo();
    }

    #region Banner
    public void ShowBanner(BANNERTYPE _eType)
    {
        if (User.SAVE_DATA.is_noads)
        {
            HideBanner(_eType);
            return;
        }
        int nIdx = (int)_eType;
        if (arrBannerShow[nIdx])
            return;
        arrBannerShow[nIdx] = true;
        // The first show creates and loads the view; later shows reuse it.
        if (arrBanner[nIdx] == null)
        {
            if (_eType == BANNERTYPE.TOP)
                arrBanner[nIdx] = new BannerView(BANNER_ID, AdSize.Banner, AdPosition.Top);
            else
                arrBanner[nIdx] = new BannerView(BANNER_ID, AdSize.MediumRectangle, AdPosition.Center);
            arrBanner[nIdx].LoadAd(new AdRequest.Builder().Build());
        }
        else
        {
            arrBanner[nIdx].Show();
        }
    }

    public void HideBanner(BANNERTYPE _eType)
    {
        int nIdx = (int)_eType;
        if (!arrBannerShow[nIdx])
            return;
        arrBannerShow[nIdx] = false;
        if (arrBanner[nIdx] != null)
            arrBanner[nIdx].Hide();
    }
    #endregion

    #region Interstitial
    private void LoadInterstitial()
    {
        adInterstitial = new InterstitialAd(INTERSTITIAL_ID);
        adInterstitial.OnAdClosed += (object _sender, EventArgs _args) =>
        {
            // The callback is taken and cleared before reloading and invoking, so a
            // ShowInterstitial made inside the callback keeps its own new callback.
            Action action = actionInterstitialClose;
            actionInterstitialClose = null;
            adInterstitial.Destroy();
            LoadInterstitial();
            if (action != null)
                action();
        };
        adInterstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public bool IsLoadedInterstitial()
    {
        // No-ads users count as not loaded, which makes ShowInterstitial run the close action at
        // once.
        return !User.SAVE_DATA.is_noads && adInterstitial != null && adInterstitial.IsLoaded();
    }

    // 광고가 없거나 광고제거면 바로 닫힌 것으로 처리
    public void ShowInterstitial(Action _onClose)
    {
        if (!IsLoadedInterstitial())
        {
            if (_onClose != null)
                _onClose();
            return;
        }
        actionInterstitialClose = _onClose;
        adInterstitial.Show();
    }
    #endregion

    #region RewardVideo
    private void LoadRewardVideo()
    {
        adRewardVideo = new RewardedAd(REWARD_VIDEO_ID);
        adRewardVideo.OnUserEarnedReward += (object _sender, Reward _reward) =>
        {
            bRewarded = true;
        };
        adRewardVideo.OnAdClosed += (object _sender, EventArgs _args) =>
        {
            // Only a close that follows OnUserEarnedReward passes the reward on; the flag is reset
            // here and in ShowRewardVideo so an earlier view cannot carry over.
            Action action = bRewarded ? actionReward : null;
            actionReward = null;
            bRewarded = false;
            adRewardVideo.Destroy();
            LoadRewardVideo();
            if (action != null)
                action();
        };
        adRewardVideo.LoadAd(new AdRequest.Builder().Build());
    }

    public bool IsLoadedRewardVideo()
    {
        return adRewardVideo != null && adRewardVideo.IsLoaded();
    }

    // 끝까지 보면 _onReward
    public void ShowRewardVideo(Action _onReward)
    {
        // With no loaded video the caller gets no callback at all, unlike ShowInterstitial;
        // IsLoadedRewardVideo can be checked first.
        if (!IsLoadedRewardVideo())
            return;
        actionReward = _onReward;
        bRewarded = false;
        adRewardVideo.Show();
    }
    #endregion
}
