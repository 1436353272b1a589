/*
 * Singleton that picks which rewarded-video provider to play. Initialize runs once: it builds four
 * provider components on child objects, pairs each with a priority and a daily cap in PluginWork,
 * and sorts them by priority. IsReady and Show scan the list in that order and take the first
 * provider that is under its cap and ready; Show mutes sound, counts the show and passes the
 * caller's callback to the provider. Providers report back through OnVideoFinished, which clears
 * playing and unmutes. When the RemoveAd preference is set, both report success without playing
 * anything.
 */
using UnityEngine;
using Client.Framework.Core;
using System.Collections.Generic;
using System;
using Client.Game;
using Client.Framework.Sounds;

namespace Client.Framework.Ad
{
    public class AdVideoManager : GameSingleton<AdVideoManager>
    {
        private enum PluginType
        {
            MaioPlugin,
            AppLovinPlugin,
            AdMobPlugin,
            UnityAdsPlugin
        }

        private bool initlaized = false;

        private List<PluginWork> pluginList = new List<PluginWork>();

        public bool playing { get; private set; }

        public int baseInterval { get; private set; }

        public override void Initialize()
        {
            if (initlaized)
            {
                return;
            }
            initlaized = true;
            // Cooldown in seconds that AdVideoTimerButton reads after each successful video.
            baseInterval = 300;
            // Cap 5 allows five shows per day; UnityAdsPlugin's cap of 0 means no limit.
            _AddPlugin(PluginType.MaioPlugin, 1, 5);
            _AddPlugin(PluginType.AppLovinPlugin, 2, 5);
            _AddPlugin(PluginType.AdMobPlugin, 3, 5);
            _AddPlugin(PluginType.UnityAdsPlugin, 4, 0);
            // Ascending order: priority 1 (Maio) is tried first and 4 (UnityAds) last.
            pluginList.Sort((a, b) => a.priority - b.priority);
        }

        public bool IsReady()
        {
            if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
            {
                // Players who removed ads count as ready, so features gated on a video unlock
                // without one.
                return true;
            }
            
            if (pluginList.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < pluginList.Count; i++)
            {
                // This check can also reset the day's count when the date has changed.
                if (!pluginList[i].IsUnderCapAndShowPlay())
                {
                    continue;
                }
                if (pluginList[i].plugin.IsReady())
                {
                    return true;
                }
            }
            return false;
        }

        public void Show(Action<bool> onClosed)
        {
            if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
            {
                // True is passed, so the caller grants its reward without a video.
                onClosed(true);
                return;
            }

            for (int i = 0; i < pluginList.Count; i++)
            {
                // Example: Maio already shown 5 times today is skipped, and a ready AppLovin
                // provider is used instead.
                if (!pluginList[i].IsUnderCapAndShowPlay() || !pluginList[i].plugin.IsReady())
                {
                    continue;
                }
                playing = true;
                GameSingleton<SoundManager>.Instance.volume.Mute = true;
                pluginList[i].AddShowCount();
                pluginList[i].plugin.Show(onClosed);
                return;
            }
            // No usable provider: the callback gets false and sound is left as it was.
            onClosed(false);
        }

        private void _AddPlugin(PluginType type, int priority, int cap)
        {
            // The object is named after the enum value; PluginWork uses that name as the key
            // prefix, as in "MaioPluginShowCount" and "MaioPluginDay".
            var baseObject = _CreateObject(type.ToString());
            AdPlugin plugin = null;
            switch (type)
            {
                case PluginType.MaioPlugin:
                    plugin = baseObject.AddComponent<MaioPlugin>();
                    break;
                case PluginType.AppLovinPlugin:
                    plugin = baseObject.AddComponent<AppLovinPlugin>();
                    break;
                case PluginType.AdMobPlugin:
                    plugin = baseObject.AddComponent<AdMobPlugin>();
                    break;
                case PluginType.UnityAdsPlugin:
                    plugin = baseObject.AddComponent<UnityAdsPlugin>();
                    break;
                default:
                    return;
            }
            // OnVideoFinished becomes each provider's controller callback, which unmutes sound
            // after a video.
            plugin.Initialize(OnVideoFinished);
            pluginList.Add(new PluginWork(plugin, priority,cap));
        }

        private GameObject _CreateObject(string name)
        {
            var pluginObject = new GameObject(name);
            pluginObject.transform.parent = this.cachedTransform;
            pluginObject.transform.localPosition = Vector3.zero;
            DontDestroyOnLoad(pluginObject);
            return pluginObject;
        }

        private void OnVideoFinished(bool result)
        {
            playing = false;
            GameSingleton<SoundManager>.Instance.volume.Mute = false;
        }

        private class PluginWork
        {
            public AdPlugin plugin;

            public string pluginName;

            public int priority;

            public int cap;

            public int todayShowCount;

            /// <summary>
            /// The day's count is restored from preferences so that caps hold across restarts.
            /// </summary>
            public PluginWork(AdPlugin plugin, int priority, int cap)
            {
                this.pluginName = plugin.name;
                this.plugin = plugin;
                this.priority = priority;
                this.cap = cap;
                this.todayShowCount = PlayerPrefsEx.GetInt(this.pluginName + "ShowCount", 0);
            }

            public bool IsUnderCapAndShowPlay()
            {
                // A cap of 0 means unlimited; such providers are never counted or reset.
                if (cap == 0)
                {
                    return true;
                }
                var pluginDay = pluginName + "Day";
                // The local date as a short string; when it differs from the stored one (a new day
                // or the first check), the count resets to 0 and is saved.
                var today = DateTime.Now.ToShortDateString();
                if (PlayerPrefsEx.GetString(pluginDay) != today)
                {
                    PlayerPrefsEx.SetString(pluginDay, today);
                    todayShowCount = 0;

                    PlayerPrefsEx.SetInt(pluginName + "ShowCount", todayShowCount);
                }

                // With cap 5, counts 0 to 4 pass and 5 blocks until the date changes.
                if (todayShowCount < cap)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Called before the provider's Show, so an attempt counts whether or not the video
            /// completes.
            /// </summary>
            public void AddShowCount()
            {
                if (cap == 0)
                {
                    return;
                }
                todayShowCount++;
                PlayerPrefsEx.SetInt(pluginName + "ShowCount", todayShowCount);
            }
        }
    }
}
