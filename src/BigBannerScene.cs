/*
 * Shows a large phone banner at top center on the first load in a run; later loads only reshow
 * that view, and destroying the component hides it.
 */
using UnityEngine;

public class BigBannerScene : MonoBehaviour {
    /// <summary>
    /// Static, so the id from the first show survives scene reloads and selects the reuse branch
    /// below.
    /// </summary>
    public static int? adViewId;

    private void Start() {
        AdInfo adInfo = AdInfos.SPAdInfos["BigBanner"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        string sid = adInfo.TestSID;

        if (!adViewId.HasValue) {
            IMobileSdkAdsUnityPlugin.registerInline(pid, mid, sid);
            IMobileSdkAdsUnityPlugin.start(sid);
            adViewId = IMobileSdkAdsUnityPlugin.show(
                sid,
                IMobileSdkAdsUnityPlugin.AdType.largebanner,
                IMobileSdkAdsUnityPlugin.AdAlignPosition.center,
                IMobileSdkAdsUnityPlugin.AdValignPosition.top
            );
        } else {
            IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, true);
        }
    }

    private void OnDestroy() {
        // .Value throws InvalidOperationException if Start never stored an id.
        IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, false);
    }
}
