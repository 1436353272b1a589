/*
 * Shows a top-centered row of icon ads on the first load in a run; later loads only reshow that
 * view, and destroying the component hides it.
 */
using UnityEngine;

public class IconScene : MonoBehaviour {
    /// <summary>
    /// Static, so the view created on the first load is reused on every later load instead of being
    /// registered again.
    /// </summary>
    private static int? adViewId;

    private void Start() {
        AdInfo adInfo = AdInfos.SPAdInfos["Icon"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        string sid = adInfo.TestSID;

        if (!adViewId.HasValue) {
            IMobileSdkAdsUnityPlugin.registerInline(pid, mid, sid);
            // 事前にアイコンの情報をサーバから取得
            IMobileSdkAdsUnityPlugin.start(sid);
            // Five icons at size 52 with titles turned off; these settings apply only to this
            // first show.
            IMobileIconParams iconParams = new IMobileIconParams();
	        iconParams.iconNumber = 5;
	        iconParams.iconSize = 52;
	        iconParams.iconTitleEnable = false;
            // Passes 0 in the ad-type position; the icon settings go in the last argument.
            adViewId = IMobileSdkAdsUnityPlugin.show(sid, 0,
		    	IMobileSdkAdsUnityPlugin.AdAlignPosition.center,
		    	IMobileSdkAdsUnityPlugin.AdValignPosition.top, iconParams);
        } else {
            IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, true);
        }
    }

    private void OnDestroy() {
        // .Value throws InvalidOperationException if no id was stored in Start.
        IMobileSdkAdsUnityPlugin.setVisibility(adViewId.Value, false);
    }
}
