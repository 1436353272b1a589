/*
 * Rewarded-video provider for Unity Ads. Initialize only stores the manager's callback and moves
 * state to Initalised, once. Readiness comes from Advertisement.IsReady, and Show plays the
 * rewarded zone with UnityAdMovieResult as its result callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

namespace Client.Framework.Ad
{
    public class UnityAdsPlugin : AdPlugin
    {
        private const string RewardedZoneId = "rewardedVideo";

        public override void Initialize(Action<bool> onFinishedForController)
        {
            // Any state other than None means setup already ran, so later calls are ignored.
            if (state != State.None)
            {
                return;
            }
            base.Initialize(onFinishedForController);
            this.state = State.Initalised;
        }

        public override bool IsReady()
        {
            return Advertisement.IsReady();
        }

        public override void Show(Action<bool> onFinished)
        {
            this.onFinished = onFinished;
            Advertisement.Show(RewardedZoneId, new ShowOptions { resultCallback = UnityAdMovieResult });
        }

        private void UnityAdMovieResult(ShowResult result)
        {
            // The manager's callback is called only for Finished; Failed and Skipped pass false to
            // the caller only.
            switch (result)
            {
                case ShowResult.Finished:
                    onFinishedForController(true);
                    onFinished(true);
                    break;
                case ShowResult.Failed:
                    onFinished(false);
                    break;
                case ShowResult.Skipped:
                    onFinished(false);
                    break;
            }
        }
    }
}
