/*
 * Registers the full-screen spot once per run through the shared table entry, then shows the ad
 * each time showAd is called.
 */
using UnityEngine;

public class FullScreenAdScript : MonoBehaviour {
    private AdInfo adInfo;
    private string sid;

    private void Start() {
        adInfo = AdInfos.SPAdInfos["FullScreenAd"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        sid = adInfo.TestSID;

        if (!adInfo.AdViewId.HasValue) {
            IMobileSdkAdsUnityPlugin.registerFullScreen(pid, mid, sid);
            IMobileSdkAdsUnityPlugin.start(sid);
            // 0 is only a marker on the shared entry, not a returned view id. It makes later
            // Starts skip registration.
            adInfo.AdViewId = 0;
        }
    }

    public void showAd() {
        // Uses the sid that Start stored; if this is called before Start, null is passed.
        IMobileSdkAdsUnityPlugin.show(sid);
    }
}
