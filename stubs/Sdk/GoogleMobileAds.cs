// Stands in for Google Mobile Ads (GoogleMobileAds.Api): ads load at once; shown ones close at once, the rewarded one with its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus { }

    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> onInit)
        {
            Engine.Calls.Add("Ads.Initialize");
            if (onInit != null) onInit(new InitializationStatus());
        }
    }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() { return new AdRequest(); } }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public int Width { get; private set; }
        public int Height { get; private set; }
        public AdSize(int w, int h) { Width = w; Height = h; }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        private readonly string szName;

        // position is GoogleMobileAds.Api.AdPosition, which lives in src (the game's copy of the plugin's enums).
        public BannerView(string adUnitId, AdSize adSize, Enum position) { szName = position + " " + adUnitId; }
        public void LoadAd(AdRequest request) { Engine.Calls.Add("Ads.Banner.Load " + szName); }
        public void Show() { Engine.Calls.Add("Ads.Banner.Show " + szName); }
        public void Hide() { Engine.Calls.Add("Ads.Banner.Hide " + szName); }
    }

    // Interstitial and rewarded ads share this: LoadAd loads at once, Show opens and closes at once.
    public abstract class FullScreenAd
    {
        protected readonly string szUnitId;
        private bool bLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        protected FullScreenAd(string adUnitId) { szUnitId = adUnitId; }
        protected abstract string Kind { get; }
        public bool IsLoaded() { return bLoaded; }
        public void LoadAd(AdRequest request)
        {
            bLoaded = true;
            Engine.Calls.Add("Ads." + Kind + ".Load " + szUnitId);
        }
        public void Show()
        {
            if (!bLoaded) return;
            bLoaded = false;
            Engine.Calls.Add("Ads." + Kind + ".Show " + szUnitId);
            Watched();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
        protected virtual void Watched() { }
        public void Destroy() { Engine.Calls.Add("Ads." + Kind + ".Destroy " + szUnitId); }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }
        protected override string Kind { get { return "Interstitial"; } }
    }

    public class RewardedAd : FullScreenAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;
        public RewardedAd(string adUnitId) : base(adUnitId) { }
        protected override string Kind { get { return "Rewarded"; } }
        protected override void Watched()
        {
            // The reward here is always type "reward", amount 1, unlike the SDK, which passes the
            // reward configured for the ad unit.
            if (OnUserEarnedReward != null) OnUserEarnedReward(this, new Reward { Type = "reward", Amount = 1 });
        }
    }
}
