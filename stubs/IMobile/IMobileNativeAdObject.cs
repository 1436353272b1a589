// i-mobile SDK のネイティブ広告 (IMobileNativeAdObject) の代役。
// setClickListener は対象の GameObject に IMobileNativeAdClickListener を付け、その OnClick が広告の URL を開く。
using UnityEngine;

public class IMobileNativeAdObject
{
    public string AdTitle { get; private set; }
    public string AdDescription { get; private set; }
    public string AdSponserd { get; private set; }
    public Texture2D AdImage { get; private set; }
    public string ClickUrl { get; private set; }

    internal IMobileNativeAdObject(string spotId, int number, bool withImage)
    {
        AdTitle = "Native ad " + number;
        AdDescription = "Description of native ad " + number + " from spot " + spotId;
        AdSponserd = "Sponsored by example";
        AdImage = withImage ? new Texture2D(0, 0) { name = "native ad image " + number } : null;
        ClickUrl = "https://ad.example/" + spotId + "/" + number;
    }

    public void setClickListener(GameObject target) { setClickListener(target, float.PositiveInfinity); }
    public void setClickListener(GameObject target, float expireTime)
    {
        var listener = target.GetComponent<IMobileNativeAdClickListener>();
        if (listener == null) listener = target.AddComponent<IMobileNativeAdClickListener>();
        listener.ad = this;
    }

    // 本物は GameObject へのタッチを毎フレーム調べる。代役ではクリックは IMobileNativeAdClickListener.OnClick から来る
    public static void CheckClickListener(IMobileNativeAdObject ad) { }
}

public class IMobileNativeAdClickListener : MonoBehaviour
{
    public IMobileNativeAdObject ad;

    public void OnClick() { Application.OpenURL(ad.ClickUrl); }
}
