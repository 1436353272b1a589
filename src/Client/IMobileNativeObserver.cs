/*
 * Loads one i-mobile native ad when asked and shows it inside a root object. When ads are removed,
 * Load calls onFinished at once. Otherwise it registers and starts the spot and requests ad data;
 * the callback fills the texts and image, attaches click listeners, marks the ad loaded and then
 * calls onFinished. Show displays the root only after such a load, while Hide always hides it.
 */
using Client.Framework.Core;
using Client.Game;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Client
{
    public class IMobileNativeObserver : SystemBehaviour
    {
        [SerializeField]
        private GameObject root;
        [SerializeField]
        private Text AdTitle;
        [SerializeField]
        private Text AdDescription;
        [SerializeField]
        private Text AdSponcered;
        [SerializeField]
        private RawImage AdImage;
        [SerializeField]
        private GameObject showButton;

        const string IMOBILE_NATIVE_PID = "YOUR_IMOBILE_PARTNER_ID"; //pid
        const string IMOBILE_NATIVE_MID = "YOUR_IMOBILE_MEDIA_ID"; //mid
        const string IMOBILE_NATIVE_SID = "YOUR_IMOBILE_SPOT_ID"; //sid

        /// <summary>
        /// Stays false when ads are removed, so Show then does nothing.
        /// </summary>
        private bool loaded = false;

        public void Load(Action onFinished)
        {
            if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
            {
                onFinished();
                return;
            }

            IMobileSdkAdsUnityPlugin.registerInline(IMOBILE_NATIVE_PID, IMOBILE_NATIVE_MID, IMOBILE_NATIVE_SID);
            IMobileSdkAdsUnityPlugin.start(IMOBILE_NATIVE_SID);

            // onFinished runs from here, only after the SDK delivers data, so callers wait for the
            // ad to be filled in.
            Action<IMobileNativeAdObject[]> getNativeCallback = delegate(IMobileNativeAdObject[] adArray){
            IMobileNativeAdObject ad = adArray[0];  
            AdTitle.text = ad.AdTitle;
            AdDescription.text = ad.AdDescription;
            AdSponcered.text = ad.AdSponserd;
            AdImage.texture = ad.AdImage;

            ad.setClickListener(AdImage.gameObject);
            // The show button is also a click target, so tapping it opens the ad like the other
            // elements.
            ad.setClickListener(showButton);
            ad.setClickListener(AdTitle.gameObject);
            ad.setClickListener(AdDescription.gameObject);
            ad.setClickListener(AdSponcered.gameObject);

            loaded = true;
            onFinished();
            };
            // The request goes out after the callback is defined; only the first ad in the
            // returned array is used.
            IMobileSdkAdsUnityPlugin.getNativeAdData(IMOBILE_NATIVE_SID, getNativeCallback);
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            root.SetActive(true);
        }

        public void Hide()
        {
            root.SetActive(false);
        }
    }
}
