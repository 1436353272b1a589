/*
 * Shows a phone banner at top center once per run; on later loads of the scene it only makes that
 * same view visible again, and hides it when the component is destroyed.
 */
using UnityEngine;

public class BannerScene : MonoBehaviour {
    /// <summary>
    /// Static, so the id outlives this component. When the scene loads again, the new instance
    /// finds a value and reuses the existing view instead of registering again.
    /// </summary>
    private static int? adViewId;

    private void Start() {
        AdInfo adInfo = AdInfos.SPAdInfos["Banner"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        string sid = adInfo.TestSID;

        if (!adViewId.HasValue) {
            IMobileSdkAdsUnityPlugin.registerInline(pid, mid, sid);
            IMobileSdkAdsUnityPlugin.start(sid);
            adViewId = IMobileSdkAdsUnityPlugin.show(
                sid,
                IMobileSdkAdsUnityPlugin.AdType.banner,
                IMobileSdkAdsUnityPlugin.AdAlignPosition.center,
                IMobileSdkAdsUnityPlugin.AdValignPosition.top,
                true
            );
        } else {
            IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, true);
        }
    }

    private void OnDestroy() {
        // Needs Start to have stored an id first; if adViewId is still null, .Value throws
        // InvalidOperationException.
        IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, false);
    }
}
