// i-mobile SDK の Unity プラグイン (IMobileSdkAdsUnityPlugin, IMobileIconParams, IMobileNativeAdParams) の代役。
// 列挙の名前はゲームの書き方 (小文字) に合わせ、AdType の 0 はアイコン。show は新しいビュー番号を返し、
// setVisibility はその表示状態を記録する (IsVisible で読める)。ネイティブ広告は頼まれた数と画像の有無で作り、次のフレームで渡す。
using System;
using System.Collections.Generic;
using AdStandIns;
using UnityEngine;

public class IMobileSdkAdsUnityPlugin
{
    public enum AdType { icon = 0, banner, largebanner, rectangle, bigrectangle, smallsquare, square, skyscraper, wideskyscraper, halfpage, tabletbanner, tabletlargebanner }
    public enum AdAlignPosition { center }
    public enum AdValignPosition { top }

    private static int lastViewId;
    private static readonly Dictionary<int, bool> visibility = new Dictionary<int, bool>();

    // 代役だけのもの: ビューが表示されているか (テスト用)
    public static bool IsVisible(int adViewId) { return visibility.TryGetValue(adViewId, out bool visible) && visible; }

    public static void registerInline(string partnerId, string mediaId, string spotId) { Debug.Log("[i-mobile] registerInline " + spotId); }
    public static void registerFullScreen(string partnerId, string mediaId, string spotId) { Debug.Log("[i-mobile] registerFullScreen " + spotId); }
    public static void start(string spotId) { Debug.Log("[i-mobile] start " + spotId); }

    // 全画面広告
    public static void show(string spotId) { Debug.Log("[i-mobile] show full screen " + spotId); }

    public static int show(string spotId, AdType adType, AdAlignPosition alignPosition, AdValignPosition valignPosition)
    {
        lastViewId++;
        visibility[lastViewId] = true;
        Debug.Log("[i-mobile] show " + spotId + " " + adType + " -> view " + lastViewId);
        return lastViewId;
    }
    public static int show(string spotId, AdType adType, AdAlignPosition alignPosition, AdValignPosition valignPosition, bool sizeAdjust)
    {
        return show(spotId, adType, alignPosition, valignPosition);
    }
    public static int show(string spotId, AdType adType, AdAlignPosition alignPosition, AdValignPosition valignPosition, IMobileIconParams iconParams)
    {
        return show(spotId, adType, alignPosition, valignPosition);
    }

    public static void setVisibility(int adViewId, bool visible)
    {
        visibility[adViewId] = visible;
        Debug.Log("[i-mobile] setVisibility " + adViewId + " " + visible);
    }

    public static void getNativeAdData(string spotId, Action<IMobileNativeAdObject[]> onComplete, bool dontDestroyReciever = false)
    {
        getNativeAdData(spotId, new IMobileNativeAdParams(), onComplete, dontDestroyReciever);
    }
    public static void getNativeAdData(string spotId, IMobileNativeAdParams nativeAdParams, Action<IMobileNativeAdObject[]> onComplete, bool dontDestroyReciever = false)
    {
        var ads = new IMobileNativeAdObject[nativeAdParams.requestAdCount];
        for (int i = 0; i < ads.Length; i++)
        {
            ads[i] = new IMobileNativeAdObject(spotId, i + 1, nativeAdParams.nativeImageGetFlag);
        }
        AdFrames.Later(1, () => onComplete(ads));
    }
}

public class IMobileIconParams
{
    public int iconNumber;
    public int iconSize;
    public bool iconTitleEnable;
}

public class IMobileNativeAdParams
{
    public int requestAdCount = 1;
    public bool nativeImageGetFlag = true;
}
