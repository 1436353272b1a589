/*
 * Fetches native ad data each time the scene starts and shows the first ad twice: on world-space
 * TextMesh fields with a textured object, and on UI Text and RawImage. The world-space copy
 * shortens the title and wraps the description, while the UI copy shows both in full. Update
 * checks clicks every frame for the world-space object, using the ad that the callback stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NativeScene : MonoBehaviour {
    public TextMesh GOAdTitle;
    public TextMesh GOAdDescription;
    public TextMesh GOAdSponcered;
    public GameObject GOAdImage;

    /// <summary>
    /// Set only inside the fetch callback, so Update passes null until the data arrives.
    /// </summary>
    private IMobileNativeAdObject currentNativeAdDataForGameObject;

    public Text GUIAdTitle;
    public Text GUIAdDescription;
    public Text GUIAdSponcered;
    public RawImage GUIAdImage;

    private void Start() {
        AdInfo adInfo = AdInfos.SPAdInfos["Native"];
        string pid = adInfo.TestPID;
        string mid = adInfo.TestMID;
        string sid = adInfo.TestSID;

        // Registration and start run on every Start; unlike the banner scenes, there is no check
        // on a stored id.
        IMobileSdkAdsUnityPlugin.registerInline(pid, mid, sid);
        IMobileSdkAdsUnityPlugin.start(sid);

        Action<IMobileNativeAdObject[]> getNativeCallback = (adArray) => {
            // Only the first ad is used. An empty array throws IndexOutOfRangeException here.
            IMobileNativeAdObject adData1 = adArray[0];

            // GameObject用表示用データ生成
            GOAdTitle.text = AddPeriodForGameObject(adData1.AdTitle);
            GOAdDescription.text = DivideStringForGameObject(adData1.AdDescription);
            GOAdSponcered.text = adData1.AdSponserd;
            GOAdImage.GetComponent<Renderer>().material.mainTexture = adData1.AdImage;
            // An infinite expiry is passed to the world-space listener; the UI listener below is
            // set without one.
            float expireTime = float.PositiveInfinity;
            currentNativeAdDataForGameObject = adData1;
            currentNativeAdDataForGameObject.setClickListener(GOAdImage, expireTime);

            // GUI用表示用データ生成
            GUIAdTitle.text = adData1.AdTitle;
            GUIAdDescription.text = adData1.AdDescription;
            GUIAdSponcered.text = adData1.AdSponserd;
            GUIAdImage.texture = adData1.AdImage;
            adData1.setClickListener(GUIAdImage.gameObject);
        };

        IMobileSdkAdsUnityPlugin.getNativeAdData(sid, getNativeCallback, false);
    }

    private void Update() {
        IMobileNativeAdObject.CheckClickListener(currentNativeAdDataForGameObject);
    }

    /// <summary>
    /// Breaks are placed from the end, so the breaks already inserted never shift the next index. A
    /// 40-character text comes out as 17, 17 and 6 characters on three lines. A null description
    /// throws.
    /// </summary>
    private string DivideStringForGameObject(string s) {
        int line = 17;
        // When the length is an exact multiple of 17, the first pass breaks at the very end. A
        // 34-character text gives two 17-character lines followed by a trailing newline. Texts
        // shorter than 17 skip the loop.
        for (int i = s.Length / line - 1; i >= 0; i--) {
            s = s.Substring(0, line * (i + 1)) + "\n" + s.Substring(line * (i + 1));
        }
        return s;
    }

    private string AddPeriodForGameObject(string s) {
        // A title longer than 9 characters keeps its first 9 and gains "...". A 12-character title
        // becomes 9 characters plus three dots, and a title of exactly 9 stays as it is. A null
        // title throws.
        int limit = 9;
        if (s.Length > limit) {
            s = s.Substring(0, limit) + "...";
        }
        return s;
    }
}
