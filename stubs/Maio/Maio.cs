// maio SDK の Unity プラグイン (Maio) の代役。
// Start のあとの次のフレームから表示でき、表示すると後のフレームで最後まで見た (OnFinishedAd) と知らせる。
using AdStandIns;
using UnityEngine;

public class Maio
{
    public enum FailReason { Unknown }

    public delegate void FinishedAdEventHandler(string zoneId, int playtime, bool skipped, string rewardParam);
    public delegate void FailedEventHandler(string zoneId, FailReason reason);

    public static event FinishedAdEventHandler OnFinishedAd = (zoneId, playtime, skipped, rewardParam) => { };
    public static event FailedEventHandler OnFailed = (zoneId, reason) => { };

    private static bool started;

    public static void Start(string mediaId)
    {
        AdFrames.Later(1, () => started = true);
    }

    public static bool CanShow() { return started; }

    /// <summary>
    /// Always reports zone "zone", 30 seconds and not skipped, even before CanShow is true, and
    /// OnFailed is never raised; maio reports the zone actually played.
    /// </summary>
    public static void Show()
    {
        Debug.Log("[maio] video shown");
        AdFrames.Later(3, () => OnFinishedAd("zone", 30, false, ""));
    }
}
