/*
 * Rewarded-video provider built on the shared RewardBasedVideoAd instance of Google Mobile Ads.
 * Initialize stores the manager's callback, attaches the SDK handlers and starts the first load.
 * The handlers only move state (Loading, Loaded or LoadFailed, Playing, PlaySuccess, then
 * SuccessClose or FailedClose). Update polls that state each frame to retry loads and to deliver
 * the result of a closed video to both callbacks.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using Client.Game;

namespace Client.Framework.Ad
{
    public class AdMobPlugin : AdPlugin
    {	
        [SerializeField]
		private string android_Movie = "YOUR_ADMOB_REWARDED_UNIT_ID";

        /// <summary>
        /// Seconds to wait in None or LoadFailed before asking for another video.
        /// </summary>
        private const float ReloadInterval = 20f;

        /// <summary>
        /// Time gathered toward ReloadInterval; it resets to 0 after each retry.
        /// </summary>
        private float interval;

        private float inter;

        public override void Initialize(Action<bool> onFinishedForController)
		{
            base.Initialize(onFinishedForController);
            RegistHandler();
            RequestRewardBasedVideo();
		}

        public override bool IsReady()
        {
            // A missing SDK instance counts as not ready, so AdVideoManager moves on to the next
            // provider.
            var instance = RewardBasedVideoAd.Instance;
            if (instance == null)
            {
                return false;
            }

            return instance.IsLoaded();
        }

        public override void Show(Action<bool> onFinished)
        {
            // The callback is stored before Show because Update invokes it later, after the close
            // event.
            this.onFinished = onFinished;
            RewardBasedVideoAd.Instance.Show();
        }

        private void RequestRewardBasedVideo()
        {
            var instance = RewardBasedVideoAd.Instance;
            var request = new AdRequest.Builder().Build();
            // Loading is set before the request; Update ignores Loading, so no retry is sent while
            // a request is pending.
            state = State.Loading;
			Debug.Log("AdmobPlugin: RequestRewardBasedVideo");
            instance.LoadAd(request, android_Movie);
        }
        private void RegistHandler()
        {
            // Removing each handler before adding it leaves one subscription per event even if
            // this runs again on the shared instance; with standard C# events, removing a handler
            // that was never added does nothing.
            var instance = RewardBasedVideoAd.Instance;

            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            instance.OnAdLoaded += HandleRewardBasedVideoLoaded;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            instance.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdOpening -= HandleRewardBasedVideoOpened;
            instance.OnAdOpening += HandleRewardBasedVideoOpened;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdStarted -= HandleRewardBasedVideoStarted;
            instance.OnAdStarted += HandleRewardBasedVideoStarted;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdClosed -= HandleRewardBasedVideoClosed;
            instance.OnAdClosed += HandleRewardBasedVideoClosed;
            //仕様変更によりインスタンスをセットする前に解除する必要が出た
            instance.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
            instance.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        //================================
        // コールバック
        //================================
        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoLoaded event received");
            state = State.Loaded;
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
            state = State.LoadFailed;
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoOpened event received");
        }

        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoStarted event received");
            state = State.Playing;
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoRewarded event received");
            // Recorded so that the close handler can tell a rewarded view from a skipped one.
            state = State.PlaySuccess;
        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoClosed event received");
            // A reward received before the close gives SuccessClose; closing without one gives
            // FailedClose.
            if (state == State.PlaySuccess)
            {
                state = State.SuccessClose;
            }
            else
            {
                state = State.FailedClose;
            }
        }

        private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            print("AdmobPlugin: HandleRewardBasedVideoLeftApplication event received");
        }

        void Update()
        {
            // Retry timer: at 60 frames per second, deltaTime is about 0.0167, so a new request
            // goes out after about 1200 frames.
            if (state == State.None || state == State.LoadFailed)
            {
                interval += Time.deltaTime;
                if (interval < ReloadInterval)
                {
                    return;
                }
                interval = 0f;
                //Reloadが想定しているスタイル
                RequestRewardBasedVideo();
            }
            else if (state == State.SuccessClose || state == State.FailedClose)
            {
                // RequestRewardBasedVideo below sets state to Loading, so the result is delivered
                // once per closed video.
                if (onFinishedForController != null)
                {
                    onFinishedForController(state == State.SuccessClose);
                }
                onFinished(state == State.SuccessClose);
                RequestRewardBasedVideo();
            }
        }
    }
}
