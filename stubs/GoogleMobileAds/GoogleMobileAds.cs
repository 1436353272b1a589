// Google Mobile Ads Unity プラグイン (5.x まで、GoogleMobileAds.Api) の代役。
// 広告はすぐに読み込め (次のフレームで OnAdLoaded)、表示すると後のフレームで開いた、報酬、閉じたを知らせる。
using System;
using AdStandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Reward carries no Type or Amount in this stub, unlike the real class.
    /// </summary>
    public class Reward : EventArgs { }

    public class BannerView
    {
        private readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded = (sender, e) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, e) => { };

        /// <summary>
        /// adSize and position are ignored in this stub, whereas the real SDK sizes and places the
        /// banner by them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        /// <summary>
        /// Loading never fails in this stub, so OnAdFailedToLoad is never raised; the real SDK
        /// raises it when no ad can be served.
        /// </summary>
        public void LoadAd(AdRequest request) { AdFrames.Later(1, () => OnAdLoaded(this, EventArgs.Empty)); }
        public void Show() { Debug.Log("[GoogleMobileAds] banner shown " + adUnitId); }
        public void Hide() { Debug.Log("[GoogleMobileAds] banner hidden " + adUnitId); }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded = (sender, e) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, e) => { };
        public event EventHandler<EventArgs> OnAdClosed = (sender, e) => { };

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            AdFrames.Later(1, () =>
            {
                if (destroyed) return;
                loaded = true;
                OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded || destroyed) return;
            loaded = false;
            Debug.Log("[GoogleMobileAds] interstitial shown " + adUnitId);
            AdFrames.Later(2, () =>
            {
                Debug.Log("[GoogleMobileAds] interstitial closed " + adUnitId);
                OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy() { destroyed = true; }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded = (sender, e) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, e) => { };
        public event EventHandler<EventArgs> OnAdOpening = (sender, e) => { };
        public event EventHandler<EventArgs> OnAdStarted = (sender, e) => { };
        public event EventHandler<Reward> OnAdRewarded = (sender, e) => { };
        public event EventHandler<EventArgs> OnAdClosed = (sender, e) => { };
        public event EventHandler<EventArgs> OnAdLeavingApplication = (sender, e) => { };

        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// adUnitId is ignored in this stub; the real SDK loads from the given ad unit.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdFrames.Later(1, () =>
            {
                loaded = true;
                OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[GoogleMobileAds] rewarded video shown");
            AdFrames.Later(1, () =>
            {
                OnAdOpening(this, EventArgs.Empty);
                OnAdStarted(this, EventArgs.Empty);
            });
            AdFrames.Later(2, () => OnAdRewarded(this, new Reward()));
            AdFrames.Later(3, () => OnAdClosed(this, EventArgs.Empty));
        }
    }
}
