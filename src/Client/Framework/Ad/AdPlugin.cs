/*
 * Base class for video-ad providers. It holds a per-show callback (onFinished), a callback for the
 * manager set in Initialize, and a state that subclasses advance. By default IsReady returns false
 * and Show does nothing.
 */
using UnityEngine;
using System;

namespace Client.Framework.Ad
{
    public class AdPlugin : MonoBehaviour
    {
        /// <summary>
        /// Empty default, so invoking it before any Show does nothing.
        /// </summary>
        protected Action<bool> onFinished = (bool a) => { };

        public Action<bool> onFinishedForController = (bool a) => { };

        public State state;

        public enum State
        {
            None,
            Initalised,
            Loading,
            LoadFailed,
            Loaded,
            Playing,
            PlaySuccess,
            PlayFailed,
            SuccessClose,
            FailedClose,
            Finished
        }

        public virtual void Initialize(Action<bool> onFinishedForController)
        {
            this.onFinishedForController = onFinishedForController;
        }
        public virtual bool IsReady()
        {
            return false;
        }
        public virtual void Show(Action<bool> onFinished)
        { }
    }
}
