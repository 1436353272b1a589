/*
 * Drives the ad framework through its singletons and scene components, checking results by
 * captured log lines, PlayerPrefs values and component state. Each test starts with Play.Reset and
 * advances time with Play.Frames or Play.Until, so assertions read state only after the frames the
 * code needs. The RemoveAd preference is set to take the ad-free path and deleted again before the
 * normal path runs, because PlayerPrefs keeps it for later steps. Private members are reached by
 * reflection, and Build fills a component's UI fields with fresh objects so scenes run without a
 * scene file.
 */
using System;
using System.Linq;
using System.Reflection;
using Client;
using Client.Framework.Ad;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using Client.Framework.Sounds;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class AdTests
    {
        /// <summary>
        /// Covers static and instance, public and private members, so tests can read and write
        /// fields the components keep private.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Looks the field up on the runtime type of target; a misspelt name makes GetField return
        /// null and SetValue then throws NullReferenceException, failing the test here.
        /// </summary>
        private static void Set(object target, string field, object value) { target.GetType().GetField(field, Any).SetValue(target, value); }

        // シーンファイルの代わりに、コンポーネントの UI 欄 (Text, TextMesh, RawImage, GameObject) をそれぞれ新しいオブジェクトで埋める
        private static T Build<T>() where T : Component
        {
            var component = new GameObject(typeof(T).Name).AddComponent<T>();
            // & binds tighter than |, so the mask is Any without Static, plus DeclaredOnly: only
            // instance fields declared on T itself, public or private, none inherited from a base
            // class.
            foreach (FieldInfo f in typeof(T).GetFields(Any & ~BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(GameObject))
                {
                    // Each GameObject field gets its own object with a Renderer and a new
                    // Material, so a scene that sets a texture on that renderer has one, and the
                    // test can read material.mainTexture.
                    var go = new GameObject(f.Name);
                    go.AddComponent<Renderer>().material = new Material();
                    f.SetValue(component, go);
                }
                else if (f.FieldType == typeof(Text) || f.FieldType == typeof(TextMesh) || f.FieldType == typeof(RawImage))
                {
                    // The non-generic AddComponent(Type) adds a component of the field's exact
                    // type; fields of any other type keep their default value.
                    f.SetValue(component, new GameObject(f.Name).AddComponent(f.FieldType));
                }
            }
            return component;
        }

        /// <summary>
        /// Looks on the GameObject the component sits on, so passing a Transform checks the same
        /// object as passing its RawImage or Text.
        /// </summary>
        private static bool HasListener(Component c) { return c.gameObject.GetComponent<IMobileNativeAdClickListener>() != null; }

        [Fact]
        public void AdMobShowsBannerAndInterstitialThenReloads()
        {
            Play.Reset();
            var log = Play.CaptureLog();
            var admob = AdMob.Instance;
            admob.Initialize();
            // Initialize is expected to load both the banner and an interstitial within two
            // frames.
            Play.Frames(2);
            Assert.Contains("banner.OnAdLoaded", log);
            Assert.Equal(AdMob.InterstitialState.Loaded, admob.interstitialState);

            admob.ShowBanner(true);
            admob.ShowBanner(false);
            PlayerPrefs.SetString("RemoveAd", "RemoveAd");
            // With RemoveAd set the test expects ShowBanner(true) to hide, so the log ends with
            // one shown line and two hidden lines, from the false call and this one.
            admob.ShowBanner(true);
            Assert.Single(log, l => l.StartsWith("[GoogleMobileAds] banner shown"));
            Assert.Equal(2, log.Count(l => l.StartsWith("[GoogleMobileAds] banner hidden")));
            PlayerPrefs.DeleteKey("RemoveAd");

            bool closed = false;
            admob.ShowInterstitial(() => closed = true);
            Assert.True(admob.IsInterstitialShow());
            Assert.True(Play.Until(() => closed, 2));
            // Closing starts the next interstitial load at once: Loading right after the close
            // callback, Loaded one frame later.
            Assert.Equal(AdMob.InterstitialState.Loading, admob.interstitialState);
            Play.Frames(1);
            Assert.Equal(AdMob.InterstitialState.Loaded, admob.interstitialState);

            // 表示間隔 (100 秒) の間は出さずにすぐ閉じる
            closed = false;
            admob.ShowInterstitial(() => closed = true);
            Assert.True(closed && !admob.IsInterstitialShow());
        }

        [Fact]
        public void VideoManagerPlaysFirstReadyPluginUnderItsDailyCap()
        {
            Play.Reset();
            var manager = AdVideoManager.Instance;
            // Before Initialize the manager is not ready, yet under RemoveAd Show still reports
            // success at once and IsReady reads true.
            Assert.False(manager.IsReady());
            PlayerPrefs.SetString("RemoveAd", "RemoveAd");
            bool? result = null;
            manager.Show(r => result = r);
            Assert.True(manager.IsReady() && result == true);
            PlayerPrefs.DeleteKey("RemoveAd");

            // maio has used up today's cap
            PlayerPrefs.SetString("MaioPluginDay", DateTime.Now.ToShortDateString());
            PlayerPrefs.SetInt("MaioPluginShowCount", 5);
            manager.Initialize();
            // Initialize is expected to create one child AdPlugin per network in this order, which
            // is the order Show tries them.
            Assert.Equal(new[] { "MaioPlugin", "AppLovinPlugin", "AdMobPlugin", "UnityAdsPlugin" },
                manager.transform.GetComponentsInChildren<AdPlugin>().Select(p => p.name));
            Play.Frames(2);
            Assert.True(manager.IsReady());

            result = null;
            manager.Show(r => result = r);
            // While a video plays the manager flags playing and the sound volume is muted; both
            // are undone once the result arrives.
            Assert.True(manager.playing && SoundManager.Instance.volume.Mute);
            Assert.True(Play.Until(() => result != null, 2));
            Assert.True(result.Value);
            Assert.False(manager.playing || SoundManager.Instance.volume.Mute);
            // Maio comes first but is at its cap of five for today, so the show falls to the next
            // ready plugin, AppLovin, whose own daily count becomes 1.
            Assert.Equal(1, PlayerPrefs.GetInt("AppLovinPluginShowCount"));

            // the next day maio's count starts again
            PlayerPrefs.SetString("MaioPluginDay", DateTime.Now.AddDays(-1).ToShortDateString());
            var log = Play.CaptureLog();
            result = null;
            manager.Show(r => result = r);
            Assert.True(Play.Until(() => result != null, 2));
            Assert.Contains("[maio] video shown", log);
            // With the stored day moved back, Maio is eligible again and its count restarts at 1
            // rather than going from 5 to 6.
            Assert.Equal(1, PlayerPrefs.GetInt("MaioPluginShowCount"));
        }

        [Fact]
        public void TimerButtonLocksAfterAMovieAndCountsDown()
        {
            Play.Reset();
            AdVideoManager.Instance.Initialize();
            var button = new GameObject("MovieButton").AddComponent<ButtonInteractObserver>();
            var text = new GameObject("ButtonText").AddComponent<Text>();
            var timer = new GameObject("AdVideoTimerButton").AddComponent<AdVideoTimerButton>();
            // The timer's UI fields are private, so they are wired by reflection instead of
            // through a scene.
            Set(timer, "movieButton", button);
            Set(timer, "buttonText", text);
            Play.Frames(2);
            Assert.True(button.IsActive());

            bool? result = null;
            timer.ShowMovie(r => result = r);
            // After a watched movie the button must be inactive and AdVideoLockedTime must hold
            // the Unix time of the lock, within three seconds of now.
            Assert.True(Play.Until(() => result == true && !button.IsActive(), 3));
            int locked = PlayerPrefs.GetInt("AdVideoLockedTime");
            Assert.InRange(Utility.GetUnixTime() - locked, 0, 3);
            // The pattern accepts 04:xx or 05:xx, so the check does not depend on how many seconds
            // passed before the label was drawn.
            Assert.Matches(@"^Next video 0[45]:\d\d$", text.text);

            // back from the background after the whole interval
            PlayerPrefs.SetInt("AdVideoLockedTime", locked - AdVideoManager.Instance.baseInterval - 1);
            Engine.Pause(false);
            // Resuming from pause is expected to recheck the lock, reactivate the button and
            // restore the idle label.
            Assert.True(Play.Until(() => button.IsActive(), 3));
            Assert.Equal("Video: +1 item", text.text);
        }

        [Fact]
        public void BannerScenesShowOnceThenOnlyToggleVisibility()
        {
            Play.Reset();
            var log = Play.CaptureLog();
            foreach (Type type in new[] { typeof(BannerScene), typeof(BigBannerScene), typeof(IconScene) })
            {
                // adViewId is static and shared by every instance of the scene type, so it is
                // cleared with a null target before each type is tested.
                FieldInfo adViewId = type.GetField("adViewId", Any);
                adViewId.SetValue(null, null);
                var first = new GameObject(type.Name).AddComponent(type);
                Play.Frames(1);
                // Casting to int? and reading .Value throws if the first instance stored no id,
                // failing the test here.
                int id = ((int?)adViewId.GetValue(null)).Value;
                Assert.True(IMobileSdkAdsUnityPlugin.IsVisible(id));
                Assert.Contains(log, l => l.StartsWith("[i-mobile] show"));
                Object.Destroy(first.gameObject);
                // Destroying the scene should hide the ad while keeping its id.
                Assert.False(IMobileSdkAdsUnityPlugin.IsVisible(id));

                log.Clear();
                new GameObject(type.Name).AddComponent(type);
                Play.Frames(1);
                // The second instance reuses the stored id and only makes the ad visible again; no
                // register or show line is logged.
                Assert.Equal(id, (int?)adViewId.GetValue(null));
                Assert.True(IMobileSdkAdsUnityPlugin.IsVisible(id));
                Assert.DoesNotContain(log, l => l.StartsWith("[i-mobile] show") || l.StartsWith("[i-mobile] register"));
            }
        }

        [Fact]
        public void FullScreenScenesRegisterOnceAndShowOnShowAd()
        {
            Play.Reset();
            var log = Play.CaptureLog();
            foreach (var (type, key) in new[] { (typeof(InterstitialScene), "Interstitial"), (typeof(FullScreenAdScript), "FullScreenAd") })
            {
                AdInfo info = AdInfos.SPAdInfos[key];
                // Clearing AdViewId on the shared AdInfo forces a fresh registration for this
                // type.
                info.AdViewId = null;
                var first = new GameObject(type.Name).AddComponent(type);
                Play.Frames(1);
                Object.Destroy(first.gameObject);
                var scene = new GameObject(type.Name).AddComponent(type);
                Play.Frames(1);
                // Two instances were created, yet exactly one registerFullScreen line with the
                // test SID may appear, so the second reuses the first registration.
                Assert.Single(log, l => l == "[i-mobile] registerFullScreen " + info.TestSID);
                // GetMethod with only a name finds public methods, so showAd must stay public for
                // this call.
                type.GetMethod("showAd").Invoke(scene, null);
                Assert.Contains("[i-mobile] show full screen " + info.TestSID, log);
            }
        }

        [Fact]
        public void NativeScenesFillTextsAndImagesAndKeepClickListeners()
        {
            Play.Reset();
            var scene = Build<NativeScene>();
            var wide = Build<NativeWideScene>();
            Play.Frames(5);
            // The GameObject title is expected cut short with "..." while the UI Text title is
            // whole; the wide scene cuts one character earlier ("Native a...").
            Assert.Equal("Native ad...", scene.GOAdTitle.text);
            Assert.Equal("Native ad 1", scene.GUIAdTitle.text);
            Assert.StartsWith("Sponsored", scene.GUIAdSponcered.text);
            Assert.NotNull(scene.GUIAdImage.texture);
            Assert.NotNull(scene.GOAdImage.GetComponent<Renderer>().material.mainTexture);
            // The GameObject description is wrapped, so it holds at least one line break.
            Assert.Contains("\n", scene.GOAdDescription.text);
            // Click listeners must sit on both the GameObject image and the UI image.
            Assert.True(HasListener(scene.GOAdImage.transform) && HasListener(scene.GUIAdImage));

            Assert.Equal("Native a...", wide.AdTitle1.text);
            Assert.Equal("Native ad 2", wide.AdTitle2.text);
            Assert.NotNull(wide.AdImage2.texture);
            Assert.True(HasListener(wide.AdImage1.transform) && HasListener(wide.AdImage2));
        }

        [Fact]
        public void NativeScenesWrapDescriptionsIntoFullLinesOf17()
        {
            Play.Reset();
            string text = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmn";
            foreach (Type type in new[] { typeof(NativeScene), typeof(NativeWideScene) })
            {
                var scene = new GameObject(type.Name).AddComponent(type);
                // The private method is invoked by name; 40 characters split into 17 + 17 + 6, and
                // joining the lines must give the input back, so only newlines are added.
                var lines = ((string)type.GetMethod("DivideStringForGameObject", Any).Invoke(scene, new object[] { text })).Split('\n');
                Assert.Equal(new[] { 17, 17, 6 }, lines.Select(l => l.Length));
                Assert.Equal(text, string.Concat(lines));
            }
        }

        [Fact]
        public void NativeObserverAndNativeAdIMobileLoadShowAndRefresh()
        {
            Play.Reset();
            var observer = Build<IMobileNativeObserver>();
            var root = (GameObject)typeof(IMobileNativeObserver).GetField("root", Any).GetValue(observer);
            root.SetActive(false);
            bool done = false;
            PlayerPrefs.SetString("RemoveAd", "RemoveAd");
            observer.Load(() => done = true);
            observer.Show();
            // Under RemoveAd, Load completes at once and Show keeps root hidden.
            Assert.True(done);
            Assert.False(root.activeSelf);
            PlayerPrefs.DeleteKey("RemoveAd");

            done = false;
            observer.Load(() => done = true);
            Assert.True(Play.Until(() => done, 2));
            var title = (Text)typeof(IMobileNativeObserver).GetField("AdTitle", Any).GetValue(observer);
            Assert.Equal("Native ad 1", title.text);
            // Filling the ad attaches a click listener to the title Text as well.
            Assert.True(HasListener(title));
            observer.Show();
            Assert.True(root.activeSelf);
            observer.Hide();
            Assert.False(root.activeSelf);

            var native = Build<NativeAdIMobile>();
            var image = (RawImage)typeof(NativeAdIMobile).GetField("AdImage", Any).GetValue(native);
            Play.Frames(3, 1);
            Texture first = image.texture;
            Assert.NotNull(first);
            Play.Frames(31, 1);
            // The image gets a texture within three frames and a different Texture object after 31
            // more, showing the ad refreshes itself.
            Assert.NotSame(first, image.texture);
        }
    }
}
