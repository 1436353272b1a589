/*
 * Video provider for Maio. Initialize subscribes to the SDK events and starts the SDK only once;
 * readiness is read straight from Maio.CanShow. The SDK handlers only set state, and Update
 * delivers the result to the callbacks on the next frame.
 */
using UnityEngine;
using System;

namespace Client.Framework.Ad
{
    public class MaioPlugin : AdPlugin
    {
        private bool initalized;

        private string key = "YOUR_MAIO_MEDIA_ID";

        private const float ReloadInterval = 20f;

        public override void Initialize(Action<bool> onFinishedForController)
        {
            base.Initialize(onFinishedForController);
            // base.Initialize runs before the guard, so a repeat call still replaces the manager's
            // callback.
            if (initalized)
            {
                return;
            }
            initalized = true;
            Maio.OnFinishedAd += OnFinishedAdEventHandler;
            Maio.OnFailed += OnFailedAdEventHandler;
            Maio.Start(key);
        }

        public override bool IsReady()
        {
            return Maio.CanShow();
        }

        public override void Show(Action<bool> onFinished)
        {
            this.onFinished = onFinished;
            Maio.Show();
        }

        private void OnFinishedAdEventHandler(string zoneId, int playtime, bool skipped, string rewardParam)
        {
            // Every finish event counts as success, whatever the skipped flag says.
            this.state = State.PlaySuccess;
        }


        private void OnFailedAdEventHandler(string zoneId, Maio.FailReason reason)
        {
            state = State.PlayFailed;
        }

        void Update()
        {
            if (state == State.PlaySuccess || state == State.PlayFailed)
            {
                if (onFinishedForController != null)
                {
                    // The manager gets true on both success and failure; its handler only ends
                    // playback and unmutes sound.
                    onFinishedForController(true);
                }
                onFinished(state == State.PlaySuccess);
                // Moving to Loaded stops this block from delivering the same result again on the
                // next frame.
                state = State.Loaded;
            }
        }
    }
}
