// Stand-in for the Google Mobile Ads SDK: no ad network can be reached here, so each ad is "loaded" at
// once, and showing one writes a line to the console and plays its events as a user who watches it. An
// interstitial is used once: after it is shown or destroyed it loads no more ads.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Each builder method ignores its argument and the request carries nothing, unlike the
            /// SDK, where these settings go into the request.
            /// </summary>
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder AddExtra(string key, string value) => this;
            public Builder SetGender(Gender gender) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class BannerView
    {
        readonly string adUnitId;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Console.WriteLine("ad: banner " + adUnitId + " loaded");
        public void Show() => Console.WriteLine("ad: banner " + adUnitId + " shown");
        public void Destroy() => Console.WriteLine("ad: banner " + adUnitId + " destroyed");
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, used;
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => loaded = !used;
        public bool IsLoaded() => loaded;
        public void Destroy() => used = true;

        public void Show()
        {
            loaded = false;
            used = true;
            Console.WriteLine("ad: interstitial " + adUnitId + " shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        bool loaded;
        string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Console.WriteLine("ad: video " + adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward here is always type "reward" with amount 1, unlike the SDK, which passes
            // the reward set for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
