/*
 * Rewarded-interstitial provider for AppLovin. Initialize starts the SDK, routes its messages to
 * this object's name and starts a load. SDK events arrive as strings in onAppLovinEventReceived,
 * which sets state and, when the ad is hidden, reports the result and reloads. Update retries
 * loading every 20 seconds while state is None or LoadFailed.
 */
using UnityEngine;
using System;

namespace Client.Framework.Ad
{
    public class AppLovinPlugin : AdPlugin
    {
        private const float ReloadInterval = 20f;

        private float interval;

        public override void Initialize(Action<bool> onFinishedForController)
        {
            base.Initialize(onFinishedForController);
            AppLovin.InitializeSdk();
            // Messages go to the object with this name; AdVideoManager names it "AppLovinPlugin".
            AppLovin.SetUnityAdListener(gameObject.name);
            RequestRewardVideo();
        }

        public override bool IsReady()
        {
            return AppLovin.IsIncentInterstitialReady();
        }

        public override void Show(Action<bool> onFinished)
        {
            this.onFinished = onFinished;
            AppLovin.ShowRewardedInterstitial();
        }

        private void RequestRewardVideo()
        {
            state = State.Loading;
            AppLovin.LoadRewardedInterstitial();
        }

        //AppLovin からのイベント
        private void onAppLovinEventReceived(string ev)
        {
            if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                string[] leftSeparators = { "|" };
                // The event is split on '|': index 1 is parsed as a double and index 2 taken as
                // the zone. A non-numeric second field makes Double.Parse throw before state is
                // set.
                string[] results = ev.Split(leftSeparators, StringSplitOptions.None);

                double revenue = Double.Parse(results[1]);
                string zoneID = results[2];

                state = State.PlaySuccess;
            }
            else if (ev.Contains("LOADEDREWARDED"))
            {
                state = State.Loaded;
            }
            else if (ev.Contains("LOADREWARDEDFAILED"))
            {
                state = State.LoadFailed;
            }
            else if (ev.Contains("HIDDENREWARDED"))
            {
                // The result is true only when the reward event came before the hide; the reload
                // then sets state to Loading.
                if(onFinishedForController != null)
                {
                    onFinishedForController(state == State.PlaySuccess);
                }
                onFinished(state == State.PlaySuccess);
                RequestRewardVideo();
            }
        }

        void Update()
        {
            if (state == State.None || state == State.LoadFailed)
            {
                interval += Time.deltaTime;
                if (interval < ReloadInterval)
                {
                    return;
                }
                interval = 0f;
                RequestRewardVideo();
            }
        }

    }
}
