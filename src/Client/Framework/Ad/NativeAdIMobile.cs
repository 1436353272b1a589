/*
 * Scene singleton that fills inspector texts and an image with an i-mobile native ad and refreshes
 * it on a timer. When ads are removed, Start hides the view and stops. Otherwise it registers the
 * spot, starts it and runs _Load, which requests ad data every UpdateInterval seconds and shows
 * the first ad returned, with click listeners on every element.
 */
using Client.Framework.Core;
using Client.Framework.Server;
using Client.Game;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.Ad
{
    public class NativeAdIMobile : SceneSingleton<NativeAdIMobile>
    {
        [SerializeField]
        private Text AdTitle;
        [SerializeField]
        private Text AdDescription;
        [SerializeField]
        private Text AdSponcered;
        [SerializeField]
        private RawImage AdImage;

        [SerializeField]
        private string partnerId = "YOUR_IMOBILE_PARTNER_ID";
        [SerializeField]
        private string mediaId = "YOUR_IMOBILE_MEDIA_ID";
        [SerializeField]
        private string spotId = "YOUR_IMOBILE_SPOT_ID";

        [SerializeField]
        private float UpdateInterval = 30f;

        /// <summary>
        /// Toggles the image's parent object, the container of the whole ad; nothing happens when
        /// AdImage is not assigned.
        /// </summary>
        public override void SetActive(bool active)
        {
            if (AdImage)
            {
                AdImage.transform.parent.gameObject.SetActive(active);
            }
        }

        // Use this for initialization
        void Start ()
        {
            if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
            {
                SetActive(false);
                return;
            }

            // The spot is registered and started before _Load asks it for ad data.
            IMobileSdkAdsUnityPlugin.registerInline(partnerId, mediaId, spotId);
            IMobileSdkAdsUnityPlugin.start(spotId);
            StartCoroutine(_Load());
        }

        // UpdateInterval ごとに広告を取り直す
        private IEnumerator _Load()
        {
            while (true)
            {
                IMobileSdkAdsUnityPlugin.getNativeAdData(spotId, adArray =>
                {
                    IMobileNativeAdObject ad = adArray[0];
                    AdTitle.text = ad.AdTitle;
                    AdDescription.text = ad.AdDescription;
                    AdSponcered.text = ad.AdSponserd;
                    AdImage.texture = ad.AdImage;
                    ad.setClickListener(AdImage.gameObject);
                    ad.setClickListener(AdTitle.gameObject);
                    ad.setClickListener(AdDescription.gameObject);
                    ad.setClickListener(AdSponcered.gameObject);
                });
                // Each request is sent without waiting for its reply, so with the default 30 a new
                // request goes out every 30 seconds.
                yield return new WaitForSeconds(UpdateInterval);
            }
        }
    }
}
