// 広告 SDK の代役 (GoogleMobileAds, UnityEngine.Advertisements, Maio, AppLovin, i-mobile) が共有する部品。
// 本物の SDK はネイティブ側から後のフレームでイベントを届けるので、隠れた MonoBehaviour がエンジンのフレームで順に届ける。
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdStandIns
{
    internal class AdFrames : MonoBehaviour
    {
        private static AdFrames runner;
        private readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        // frames フレーム後の Update で action を呼ぶ
        internal static void Later(int frames, Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("AdSdkStandIn");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdFrames>();
            }
            runner.queue.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, action));
        }

        private void Update()
        {
            foreach (var item in queue.ToArray())
            {
                if (item.Key > Time.frameCount) continue;
                queue.Remove(item);
                item.Value();
            }
        }
    }
}
