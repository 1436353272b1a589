/*
 * Requests two native ads with images each time the scene starts. The first ad fills world-space
 * TextMesh fields and a textured object, and the second fills the UI Text and RawImage. The
 * world-space copy shortens the title and wraps the description. Update checks clicks every frame
 * for the world-space object, using the first ad that the callback stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NativeWideScene : MonoBehaviour {
    // 一つ目
    public TextMesh AdTitle1;
    public TextMesh AdDescription1;
    public TextMesh AdSponcered1;
    public GameObject AdImage1;

    /// <summary>
    /// Stays null until the callback runs, so early Update calls pass null.
    /// </summary>
    private IMobileNativeAdObject currentNativeAdDataForGameObject;

    // 二つ目
    public Text AdTitle2;
    public Text AdDescription2;
    public Text AdSponcered2;
    public RawImage AdImage2;

    private void Start() {
        AdInfo adInfo = AdInfos.SPAdInfos["NativeWide"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        string sid = adInfo.TestSID;

        // Registration and start run on every Start, with no check for an earlier registration.
        IMobileSdkAdsUnityPlugin.registerInline(pid, mid, sid);
        IMobileSdkAdsUnityPlugin.start(sid);

        IMobileNativeAdParams iMobileNativeParams = new IMobileNativeAdParams();
        // Asks for two ads, one for each display set; the callback still handles a reply with only
        // one.
        iMobileNativeParams.requestAdCount = 2;
        iMobileNativeParams.nativeImageGetFlag = true;

        Action<IMobileNativeAdObject[]> getNativeCallback = (adArray) => {
            // An empty reply array throws IndexOutOfRangeException here.
            IMobileNativeAdObject adData1 = adArray[0];

            // GameObject用表示用データ生成
            AdTitle1.text = AddPeriodForGameObject(adData1.AdTitle);
            AdDescription1.text = DivideStringForGameObject(adData1.AdDescription);
            AdSponcered1.text = adData1.AdSponserd;
            AdImage1.GetComponent<Renderer>().material.mainTexture = adData1.AdImage;
            float expireTime = float.PositiveInfinity;
            currentNativeAdDataForGameObject = adData1;
            // The world-space listener gets an infinite expiry; the UI listener below gets none.
            currentNativeAdDataForGameObject.setClickListener(AdImage1, expireTime);

            // When only one ad came back, the UI slot shows the same ad.
            IMobileNativeAdObject adData2 = adArray.Length > 1 ? adArray[1] : adData1;
            // GUI用表示用データ生成
            AdTitle2.text = adData2.AdTitle;
            AdDescription2.text = adData2.AdDescription;
            AdSponcered2.text = adData2.AdSponserd;
            AdImage2.texture = adData2.AdImage;
            adData2.setClickListener(AdImage2.gameObject);
        };

        IMobileSdkAdsUnityPlugin.getNativeAdData(sid, iMobileNativeParams, getNativeCallback, false);
    }

    private void Update() {
        IMobileNativeAdObject.CheckClickListener(currentNativeAdDataForGameObject);
    }

    /// <summary>
    /// Same 17-character wrapping as NativeScene: a 40-character text ends up as lines of 17, 17
    /// and 6.
    /// </summary>
    private string DivideStringForGameObject(string s) {
        int line = 17;
        // A length that is an exact multiple of 17 leaves a trailing newline: 34 characters become
        // two lines of 17 followed by a newline. Texts shorter than 17 pass through unchanged.
        for (int i = s.Length / line - 1; i >= 0; i--) {
            s = s.Substring(0, line * (i + 1)) + "\n" + s.Substring(line * (i + 1));
        }
        return s;
    }

    private string AddPeriodForGameObject(string s) {
        // The limit here is 8, one less than in NativeScene. A 12-character title becomes 8
        // characters plus "...", and an 8-character title is kept whole. A null title throws.
        int limit = 8;
        if (s.Length > limit) {
            s = s.Substring(0, limit) + "...";
        }
        return s;
    }
}
