/*
 * Static lookup tables that the scenes read to get the publisher, media and spot strings for each
 * kind of ad. The phone table picks iOS or other-platform strings from Application.platform. The
 * tablet table uses one set of strings on every platform and also fixes the ad type. Entries are
 * shared, mutable objects, so a scene that writes AdViewId on an entry changes it for every later
 * reader of that key.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AdInfos {

    /// <summary>
    /// The platform checks run once, when the class's static fields are initialized, so the chosen
    /// strings stay fixed for the rest of the process. AdType stays null in these entries, and the
    /// scenes pass their own type to show. Scenes read with the indexer, so a key not listed here,
    /// such as "SkyScraper", throws KeyNotFoundException. The same publisher string appears in
    /// every entry of both tables; only the media and spot strings differ.
    /// </summary>
    public static Dictionary<string, AdInfo> SPAdInfos = new Dictionary<string, AdInfo>() {
		{ "Banner", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_BANNER_SPOT_ID" : "ANDROID_BANNER_SPOT_ID"
		}},
        { "BigBanner", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_BIG_BANNER_SPOT_ID" : "ANDROID_BIG_BANNER_SPOT_ID"
		}},
        { "Rectangle", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_RECTANGLE_SPOT_ID" : "ANDROID_RECTANGLE_SPOT_ID"
        }},
        { "Interstitial", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_INTERSTITIAL_SPOT_ID" : "ANDROID_INTERSTITIAL_SPOT_ID"
        }},
        { "Icon", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_ICON_SPOT_ID" : "ANDROID_ICON_SPOT_ID"
        }},
        { "Wall", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_WALL_SPOT_ID" : "ANDROID_WALL_SPOT_ID"
        }},
        { "TextPopup", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_TEXT_POPUP_SPOT_ID" : "ANDROID_TEXT_POPUP_SPOT_ID"
         }},
        { "Native", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_NATIVE_SPOT_ID" : "ANDROID_NATIVE_SPOT_ID"
        }},
        { "NativeWide", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_NATIVE_WIDE_SPOT_ID" : "ANDROID_NATIVE_WIDE_SPOT_ID"
        }},
        { "FullScreenAd", new AdInfo() {
			TestPID = "PUBLISHER_ID",
			TestMID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_MEDIA_ID" : "ANDROID_MEDIA_ID",
			TestSID = Application.platform == RuntimePlatform.IPhonePlayer? "IOS_FULL_SCREEN_SPOT_ID" : "ANDROID_FULL_SCREEN_SPOT_ID"
        }},
    };

    /// <summary>
    /// Unlike the phone entries, each tablet entry sets AdType. Names such as Banner, BigBanner and
    /// Rectangle exist in both tables but map to different spot strings, so the table that is read
    /// decides which slot is used. Every tablet entry shares one media string and has no platform
    /// check.
    /// </summary>
    public static Dictionary<string, AdInfo> TabletAdInfos = new Dictionary<string, AdInfo> {
		{ "Banner", new AdInfo() {
			AdType = IMobileSdkAdsUnityPlugin.AdType.tabletbanner,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_BANNER_SPOT_ID"
		}},
        { "BigBanner", new AdInfo() {
			AdType = IMobileSdkAdsUnityPlugin.AdType.tabletlargebanner,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_BIG_BANNER_SPOT_ID"
		}},
        { "SkyScraper", new AdInfo() {
			AdType = IMobileSdkAdsUnityPlugin.AdType.skyscraper,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_SKYSCRAPER_SPOT_ID"
		}},
        { "WideSkyScraper", new AdInfo() {
			AdType = IMobileSdkAdsUnityPlugin.AdType.wideskyscraper,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_WIDE_SKYSCRAPER_SPOT_ID"
		}},
        { "SmallSquare", new AdInfo {
			AdType = IMobileSdkAdsUnityPlugin.AdType.smallsquare,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_SMALL_SQUARE_SPOT_ID"
        }},
        { "Square", new AdInfo {
			AdType = IMobileSdkAdsUnityPlugin.AdType.square,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_SQUARE_SPOT_ID"
        }},
        { "Rectangle", new AdInfo {
			AdType = IMobileSdkAdsUnityPlugin.AdType.rectangle,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_RECTANGLE_SPOT_ID"
        }},
         { "BigRectangle", new AdInfo {
			AdType = IMobileSdkAdsUnityPlugin.AdType.bigrectangle,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_BIG_RECTANGLE_SPOT_ID"
        }},
         { "HalfPage", new AdInfo {
			AdType = IMobileSdkAdsUnityPlugin.AdType.halfpage,
			TestPID = "PUBLISHER_ID",
			TestMID = "TABLET_MEDIA_ID",
			TestSID = "TABLET_HALF_PAGE_SPOT_ID"
        }}
    };

    /// <summary>
    /// A settable static slot holding one AdInfo; it is null until something assigns it.
    /// </summary>
    public static AdInfo SelectedAdInfo { get; set; }
}
