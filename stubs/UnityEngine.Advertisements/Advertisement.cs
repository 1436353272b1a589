// Unity Ads (2.x/3.x, UnityEngine.Advertisements) の代役。
// 動画はいつでも用意ができていて、表示すると後のフレームで最後まで見た (Finished) と知らせる。
using System;
using AdStandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always true in this stub; in Unity Ads it is false until an ad is loaded.
        /// </summary>
        public static bool IsReady() { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[UnityAds] video shown " + placementId);
            AdFrames.Later(3, () => showOptions.resultCallback(ShowResult.Finished));
        }
    }
}
