/*
 * Checks MobileAds in two ways: how the banner height in pixels follows the screen's dpi or a
 * saved height, with a black panel behind it sized in reference pixels; and which network
 * interstitials go to as the AdMob/Unity ratio is set or left empty. Each step clears the log
 * before the lines it asserts.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
	/// <summary>A second MobileAds woken on this screen, beside the singleton. It is left inactive
	/// and never destroyed, as its OnDestroy would end the singleton.</summary>
	static MobileAds Woken(int width, int height, float dpi)
	{
		Screen.width = width;
		Screen.height = height;
		Screen.dpi = dpi;
		// The finally restores the stub's default 640 × 1136 screen at 326 dpi, so later steps see
		// the usual screen once AddComponent has woken the new MobileAds.
		try
		{
			GameObject go = new GameObject("Ads under test");
			Object.DontDestroyOnLoad(go);
			MobileAds ads = go.AddComponent<MobileAds>();
			go.SetActive(false);
			return ads;
		}
		finally { Screen.width = 640; Screen.height = 1136; Screen.dpi = 326; }
	}

	[Fact]
	public void TheBannerHeightFollowsTheDpiAndTheSavedHeightWithABlackPanelBehindIt()
	{
		Game.Start();
		ObscuredPrefs.DeleteKey("GoogleMobileAdsSmartBannerHeight");
		Application.platform = RuntimePlatform.IPhonePlayer;
		Game.Log.Clear();
		MobileAds ads = Woken(1080, 1920, 480);
		Assert.True(Game.Logged("UnityAds: initialised with game id YOUR_UNITY_ADS_GAME_ID_APPLE"));
		// At 480 dpi the expected 150 equals 50 × 480 / 160. The panel's 150 screen pixels become
		// 150 / 1920 × 1136 ≈ 88.75 reference pixels.
		Assert.Equal(150, ads.AdPixels.y);
		RectTransform panel = (RectTransform)ads.backgroundPanel.transform;
		Assert.Equal(Color.black, ads.backgroundPanel.GetComponent<Image>().color);
		Assert.Equal(150f / 1920 * 1136, panel.sizeDelta.y, 3);

		// A 320 × 480 screen at 120 dpi still expects 50. A 1536 × 2048 screen at 264 dpi expects
		// 90 × 264 / 160 = 148.5.
		Assert.Equal(50, Woken(320, 480, 120).AdPixels.y);
		Assert.Equal(90 * 264 / 160f, Woken(1536, 2048, 264).AdPixels.y, 3);

		ObscuredPrefs.SetInt("GoogleMobileAdsSmartBannerHeight", 77);
		Assert.Equal(77, Woken(1080, 1920, 480).AdPixels.y);
		ObscuredPrefs.DeleteKey("GoogleMobileAdsSmartBannerHeight");
	}

	[Fact]
	public void InterstitialsFollowTheAdMobUnityRatioAndFallBackToTheOtherNetwork()
	{
		Game.Start();
		Game.Frames(2);
		MobileAds ads = MobileAds.Instance;
		Configuration.Instance.ClearAndImport(Game.Json("{'CONFIGURATION_ADMOB_UNITY_RATIO':{'float':0}}"));
		Game.Log.Clear();
		Assert.True(ads.ShowInterstitialAd());
		Assert.True(Game.Logged("UnityAds: showing an ad in zone defaultVideoAndPictureZone"));

		// With an empty configuration the calls go to AdMob, then UnityAds, then AdMob again, the
		// last after two more frames.
		Configuration.Instance.ClearAndImport(new Dictionary());
		Game.Log.Clear();
		Assert.True(ads.ShowInterstitialAd());
		Assert.True(Game.Logged("AdMob: showing an interstitial"));
		Game.Log.Clear();
		Assert.True(ads.ShowInterstitialAd());
		Assert.True(Game.Logged("UnityAds: showing an ad in zone defaultVideoAndPictureZone"));
		Game.Frames(2);
		Game.Log.Clear();
		Assert.True(ads.ShowInterstitialAd());
		Assert.True(Game.Logged("AdMob: showing an interstitial"));

		Game.Log.Clear();
		Assert.True(ads.ShowRewardedInterstitialAd());
		Assert.True(Game.Logged("zone rewardedVideoZone"));
	}
}
