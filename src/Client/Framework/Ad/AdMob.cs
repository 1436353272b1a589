/*
 * Singleton that drives a bottom banner and an interstitial ad through Google Mobile Ads.
 * Initialize runs once: it creates and loads the banner, creates and loads the first interstitial,
 * and asks a server for an initial delay before the first interstitial. The interstitial moves
 * through interstitialState: a request sets Loading, the load callbacks set Loaded or LoadFailed,
 * ShowInterstitial sets Showing, and a close (or a resume while Showing) destroys the ad, requests
 * a new one and fires the stored close callback. Update counts the delay down while not Showing.
 * Both ad kinds are held back when the RemoveAd preference is set.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using Client.Framework.Core;
using System;
using Client.Game;

namespace Client.Framework.Ad
{
	public class AdMob : GameSingleton<AdMob>
	{
		[SerializeField]
        private string AppID		= "YOUR_ADMOB_APP_ID";
        [SerializeField]
		private string BannerID		= "YOUR_ADMOB_BANNER_UNIT_ID";
        [SerializeField]
		private string InterstitialID	= "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        [SerializeField]
        private string NativeID = "YOUR_ADMOB_NATIVE_UNIT_ID";

        /// <summary>
        /// Guard so that repeated Initialize calls do not create a second banner or interstitial.
        /// </summary>
        private bool initilaized;

        //--------------------------------
        // インタースティシャル広告
        //--------------------------------

        public enum InterstitialState
        {
            None = 0,           // なにもしていない
            Loading = 1,        // ローディング中
            Loaded = 2,         // ローディングして表示可能
            Showing = 3,        // インタースティシャル広告表示中
            LoadFailed = 4      // ローディングして表示可能なばしょまでいったが、ローディングに失敗
        }

        // インタースティシャル広告の状態
        public InterstitialState interstitialState = InterstitialState.None;

        /// <summary>
        /// Callback for the interstitial on screen; ReLoadAdMobInterstitial calls it once and then
        /// sets it to null.
        /// </summary>
        private Action onInterstitialClosed = () => { };

        /// <summary>
        /// Seconds that must pass after an interstitial before the next one may be shown.
        /// </summary>
        private const float InterstitialInterval = 100f;     // 表示間隔

        /// <summary>
        /// Seconds left before an interstitial may show; any positive value blocks
        /// ShowInterstitial. It starts at 0, so the first ad may show as soon as it loads unless
        /// the server reply sets a delay.
        /// </summary>
        private float interstitialTimer;        // インタースティシャル広告表示間隔用のタイマー

        private BannerView banner;
        private InterstitialAd interstitial;

        AdRequest request;

        private float inttt;

        /// <summary>
        /// インタースティシャル広告が表示中かどうか判定します
        /// </summary>
        public bool IsInterstitialShow()
        {
            return interstitialState == InterstitialState.Showing;
        }

        public NativeAppInstallAd GetNativeAppInstall()
        {
            return null;
        }

        public NativeContentAd GetNativeContent()
        {
            return null;
        }
        public override void Initialize()
        {
            if (initilaized)
            {
                return;
            }
            // The flag is set before the requests, so a call made during setup returns at once.
            initilaized = true;
            RequestBanner();
            RequestInterstitial();
            _ServerInterstitialTime();
		}

		/// <summary>
		/// Coroutine that waits for the WWW download to finish and then puts the non-readable
		/// texture on the given RawImage.
		/// </summary>
		private IEnumerator GetNetworkImage( UnityEngine.UI.RawImage img)
		{
			string url = "http://games.example/test/sample/img/noimage.jpg";
			WWW www = new WWW( url );
			yield return www;
			img.texture = www.textureNonReadable;
		}

        public void ShowBanner(bool active)
        {
            if (banner == null)
            {
                return;
            }
            // Ads count as removed only when the stored string equals the key's own name; any
            // other stored value shows the banner.
            if (active && PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) != GameConfig.SaveKey.RemoveAd.ToString())
            {
                banner.Show();
            }
            else
            {
                banner.Hide();
            }
        }

        private void RequestBanner()
        {
            Debug.Log("RequestBanner");

            // The banner is created at the bottom in standard size and loaded at once; the
            // handlers added after LoadAd only log.
            banner = new BannerView(BannerID, AdSize.Banner, AdPosition.Bottom);
            AdRequest request = null;
            // Both branches build the same plain request, so debug and release builds load the
            // same way.
            if (Debug.isDebugBuild)
            {
                request = new AdRequest.Builder().Build();
            }
            else
            {
                request = new AdRequest.Builder().Build();
            }
            banner.LoadAd(request);

            // Called when an ad request has successfully loaded.
            banner.OnAdLoaded += (sender, e) =>
				{
					Debug.Log("banner.OnAdLoaded");
				};
            // Called when an ad request failed to load.
            banner.OnAdFailedToLoad += (sender,e) =>
            {
                Debug.Log("banner.OnAdFailedToLoad:" + e.Message);
            };
        }

        public void ShowInterstitial(Action onClosed)
        {
            // When showing is refused (not loaded, delay still running, or ads removed), onClosed
            // runs at once, so the caller gets its callback whether or not an ad appears.
            if (interstitialState != InterstitialState.Loaded || interstitialTimer > 0f || PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
            {
                onClosed();
                return;
            }
            onInterstitialClosed = onClosed;
            interstitialState = InterstitialState.Showing;
            // The delay restarts here, but Update freezes it while Showing, so the 100 seconds
            // count from when the ad is dismissed.
            interstitialTimer = InterstitialInterval;
            interstitial.Show();
        }

		private void _ServerInterstitialTime()
		{
            var param = new System.Collections.Generic.Dictionary<string, string>();
            param["bundleid"] = GameConfig.BundleId;
            param["device"] = Server.ServerConfig.DeviceType.android.ToString();

            // Language is sent as "etc" unless the short language is "jp" or "en".
            param["language"] = "etc";
            string language = GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetCurrentShortLang();
            if (language == "jp" || language == "en")
            {
                param["language"] = language;
            }

            var url = string.Format("{0}{1}", Client.Framework.Server.ServerConfig.ScheduleURL, "infection/interstitial_interval.php");
            Restful.Instance.POST(url, param,
            (WWW www) =>
            {
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        // The response body is read as whole seconds and replaces the delay; for
                        // example "45" holds interstitials back for 45 seconds. A parse failure is
                        // logged and leaves the timer unchanged.
                        interstitialTimer = int.Parse(www.text);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.Log("NativeAd : Try catch Exception:" + ex);
                    }
                }
            });
		}

		void OnApplicationPause (bool pauseStatus)
        {
            // On resume, a state still at Showing is taken as a finished ad: reload it and run the
            // close callback. If OnAdClosed also fires, the second reload finds the callback
            // already null and does not call it again.
            if (!pauseStatus && interstitialState == InterstitialState.Showing)
            {
                // もし広告が終わったあとだったらリロード
                ReLoadAdMobInterstitial();
            }
        }

        void Update()
        {
            // Frozen during display so the cooldown does not run out while the ad is open.
            if (interstitialState != InterstitialState.Showing)
            {
                interstitialTimer -= Time.deltaTime;
            }
        }

        void ReLoadAdMobInterstitial()
        {
            Debug.Log("ReLoadAdMobInterstitial");

            // The old ad is destroyed before a fresh one is requested; the request sets Loading,
            // which lets the timer run again.
            interstitial.Destroy();
            interstitial = null;
            RequestInterstitial();

            if (onInterstitialClosed != null)
            {
                onInterstitialClosed();
                onInterstitialClosed = null;
            }
        }

        // インタースティシャルのリクエスト
        void RequestInterstitial()
        {
            Debug.Log("AdMob.RequestInterstitial");
            interstitial = new InterstitialAd(InterstitialID);
            interstitial.OnAdFailedToLoad += (sender, e) =>
            {
                Debug.Log("OnAdFailedToLoad:" + e.Message);
                // The load handlers are attached before LoadAd, so the result of this request
                // reaches interstitialState.
                this.interstitialState = InterstitialState.LoadFailed;
            };
            interstitial.OnAdLoaded += (sender, e) =>
            {
                Debug.Log("OnAdLoaded:");
                this.interstitialState = InterstitialState.Loaded;
            };
    
            // Called when the ad is closed.
            interstitial.OnAdClosed += (sender, e) =>
            {
                Debug.Log("AdMob Close Interstitial!!!!");
                ReLoadAdMobInterstitial();
            };
            AdRequest request = null;
            if (Debug.isDebugBuild)
            {
                request = new AdRequest.Builder().Build();
            }
            else
            {
                request = new AdRequest.Builder().Build();
            }
            // Loading is set just before the load starts, and ShowInterstitial refuses to show
            // until a handler moves it to Loaded.
            this.interstitialState = InterstitialState.Loading;
            interstitial.LoadAd(request);
        }

        //ネイティブアド
        public void RequestNativeAd()
        {
        }
    }
}
