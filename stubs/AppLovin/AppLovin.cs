// AppLovin の古い Unity プラグイン (AppLovin) の代役。
// 本物と同じく、イベントは SetUnityAdListener で名前を渡した GameObject へ SendMessage("onAppLovinEventReceived", 文字列) で届く。
// 報酬動画は次のフレームで読み込め、表示すると後のフレームで DISPLAYEDREWARDED、REWARDAPPROVEDINFO、HIDDENREWARDED を送る。
using AdStandIns;
using UnityEngine;

public class AppLovin
{
    private static string listenerName;
    private static bool loaded;

    /// <summary>
    /// Does nothing in this stub; the real call starts the native SDK.
    /// </summary>
    public static void InitializeSdk() { }

    public static void SetUnityAdListener(string gameObjectName) { listenerName = gameObjectName; }

    public static bool IsIncentInterstitialReady() { return loaded; }

    public static void LoadRewardedInterstitial()
    {
        AdFrames.Later(1, () =>
        {
            loaded = true;
            Send("LOADEDREWARDED");
        });
    }

    public static void ShowRewardedInterstitial()
    {
        if (!loaded) return;
        loaded = false;
        Debug.Log("[AppLovin] rewarded video shown");
        AdFrames.Later(1, () => Send("DISPLAYEDREWARDED"));
        AdFrames.Later(2, () => Send("REWARDAPPROVEDINFO|1|zone"));
        AdFrames.Later(3, () => Send("HIDDENREWARDED"));
    }

    private static void Send(string ev)
    {
        GameObject target = listenerName == null ? null : GameObject.Find(listenerName);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
    }
}
