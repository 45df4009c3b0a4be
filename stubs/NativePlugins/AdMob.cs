// Stand-in for the AdMob plug-in (an ad service, not rebuilt): the banner loads with a height of
// 50 dp in pixels at Screen.dpi; interstitial load, open and close events are dispatched.
using System;
using UnionAssets.FLE;
using UnityEngine;

public class GoogleMobileAdSettings
{
	public static readonly GoogleMobileAdSettings Instance = new GoogleMobileAdSettings();

	public string Android_BannersUnitId = string.Empty;
	public string Android_InterstisialsUnitId = string.Empty;
	public string IOS_BannersUnitId = string.Empty;
	public string IOS_InterstisialsUnitId = string.Empty;
}

public class GoogleMobileAdBanner
{
	internal GoogleMobileAdBanner()
	{
		height = (int)Math.Round(50 * (Screen.dpi != 0 ? Screen.dpi : 160) / 160f);
		// Counts as loaded and shown at once, whereas the plug-in loads the banner asynchronously.
		IsLoaded = true;
		IsOnScreen = true;
	}

	public bool IsLoaded { get; private set; }
	public bool IsOnScreen { get; private set; }
	public int height { get; private set; }

	public void Hide()
	{
		IsOnScreen = false;
		Debug.Log("AdMob: banner hidden");
	}
}

public static class GoogleMobileAd
{
	public static readonly EventDispatcher controller = new EventDispatcher();

	public static bool IsInited { get; private set; }

	public static void Init() { IsInited = true; }

	/// <summary>The size is the game's GADBannerSize.</summary>
	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, Enum size)
	{
		string unit = Application.platform == RuntimePlatform.Android ? GoogleMobileAdSettings.Instance.Android_BannersUnitId : GoogleMobileAdSettings.Instance.IOS_BannersUnitId;
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner();
		Debug.Log("AdMob: " + size + " banner " + unit + " loaded at " + anchor + ", " + banner.height + " pixels high");
		return banner;
	}

	public static void LoadInterstitialAd()
	{
		PluginRunner.NextFrame(() => controller.dispatch("on_interstitial_ad_loaded"));
	}

	public static void ShowInterstitialAd()
	{
		Debug.Log("AdMob: showing an interstitial");
		controller.dispatch("on_interstitial_ad_opened");
		PluginRunner.NextFrame(() => controller.dispatch("on_interstitial_ad_closed"));
	}
}
