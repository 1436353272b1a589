/*
 * Declares two empty ad-data types and a view that holds the inspector parts of a native ad:
 * images, store badges and texts. Both setters take an ad object; a null ad hides the root object
 * and clears the body text.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using Client.Framework.Core;
using UnityEngine.UI;

namespace Client
{
    /// <summary>
    /// AdMob.GetNativeAppInstall and GetNativeContent both return null for these two types.
    /// </summary>
    public class NativeAppInstallAd
    {

    }

    public class NativeContentAd
    {

    }

    public class AdmobNativeAdvanceObserver : SystemBehaviour
    {
        [SerializeField]
        private GameObject root;
        [SerializeField]
        private RawImage icon;
        [SerializeField]
        private RawImage choicesLogo;
        [SerializeField]
        private RawImage image;
        [SerializeField]
        private Image storeImage;
        [SerializeField]
        private Sprite googlePlayImage;
        [SerializeField]
        private Sprite itunesStoreImage;
        [SerializeField]
        private Text bodyText;
        [SerializeField]
        private Text headLineText;
        [SerializeField]
        private Text priceText;
        [SerializeField]
        private Text storeText;
        [SerializeField]
        private Text actionText;

        public void SetNativeAppInstall(NativeAppInstallAd appInstallAd)
        {
            // Only ArgumentException is caught and logged; any other exception reaches the caller.
            try
            {
                if (appInstallAd == null)
                {
                    // The root is hidden before the text is cleared, so the empty view is never
                    // visible.
                    root.SetActive(false);
                    bodyText.text = string.Empty;
                    return;
                }
                Debug.Log("NativeAd Show ToString");
                var base64 = appInstallAd.ToString();
                var baseImage = string.Empty;
            }
            catch (System.ArgumentException ex)
            {
                Debug.Log("NativeAd : Try catch Exception:" + ex);
            }
        }

        public void SetNativeContent(NativeContentAd contentAd)
        {
            // Same null handling as SetNativeAppInstall, plus a log line, but with no exception
            // guard.
            if (contentAd == null)
            {
                root.SetActive(false);
                Debug.Log("SetNativeContent : null");
                bodyText.text = string.Empty;
                return;
            }
            var baseImage = string.Empty;
        }
    }
}
