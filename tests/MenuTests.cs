/*
 * Tests of the Home menu. Each one starts the game on a chosen platform and changes Configuration,
 * Leaderboards or stored state. It then reloads the Menu scene so a fresh Home reads that state,
 * and checks buttons, colours, layout and log lines. Configuration, Leaderboards, MobileAds and
 * InAppPurchases live for the whole process, so tests import an empty Dictionary or put fields
 * back when they finish.
 */
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static Home Menu(RuntimePlatform platform)
	{
		Application.platform = platform;
		return Game.Start();
	}

	/// <summary>
	/// The reload brings a new Home, so callers swap their Home reference for the returned one; the
	/// two frames give it time to read its state.
	/// </summary>
	static Home Reload()
	{
		Engine.LoadScene("Menu");
		Game.Frames(2);
		return Object.FindObjectOfType<Home>();
	}

	[Fact]
	public void TheMenuShowsTheConfiguredButtonsAndMakesRoomForTheBanner()
	{
		Home home = Menu(RuntimePlatform.Android);
		// Colours are RGBA arrays: [0,1,1,1] is cyan and [1,0,1,1] is magenta, as the asserts
		// below expect.
		Configuration.Instance.ClearAndImport(Game.Json("{'CONFIGURATION_BUTTON_PLAY_IS_CONFIGURED':{'bool':true},'CONFIGURATION_BUTTON_PLAY_TEXT':{'string':'Go'}," +
			"'CONFIGURATION_BUTTON_PLAY_COLOR_IS_CONFIGURED':{'bool':true},'CONFIGURATION_BUTTON_PLAY_IMAGE_NORMAL_COLOR':{'Color':[0,1,1,1]},'CONFIGURATION_LOGO_COLOR':{'Color':[1,0,1,1]}}"));
		home = Reload();

		Assert.Equal("Go", home.playButtonText.text);
		Assert.Equal(Color.cyan, home.playButton.colors.normalColor);
		Assert.Equal(Color.magenta, home.logoTextTop.color);
		// On Android the leaderboard, remove-ads and restore buttons are expected hidden, with the
		// mute and rate buttons at ±64 across and -446 down.
		Assert.False(home.leaderboardButton.gameObject.activeSelf);
		Assert.False(home.removeAdsButton.gameObject.activeSelf);
		Assert.False(home.refreshIapButton.gameObject.activeSelf);
		Assert.Equal(new Vector2(64, -446), ((RectTransform)home.muteButton.transform).anchoredPosition);
		Assert.Equal(new Vector2(-64, -446), ((RectTransform)home.rateButton.transform).anchoredPosition);
		// The banner height is converted to reference pixels h. The panel is expected to shrink by
		// h (sizeDelta.y = -h) and move up by h/2.
		float adReference = Configuration.Instance.ActualPixelsToReferencePixels(0, MobileAds.Instance.AdPixels.y).y;
		RectTransform panel = (RectTransform)home.homePanel.transform;
		Assert.True(adReference > 0);
		Assert.Equal(-adReference, panel.sizeDelta.y, 3);
		Assert.Equal(adReference / 2, panel.anchoredPosition.y, 3);
		// An empty import resets the configuration for later tests.
		Configuration.Instance.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void TheScoreboardShowsAfterAGameForTheConfiguredTimeAndShareWaitsForABest()
	{
		Home home = Menu(RuntimePlatform.IPhonePlayer);
		Leaderboards leaderboards = Leaderboards.Instance;
		ObscuredInt best = Game.Field<ObscuredInt>(leaderboards, "best");
		// Zero best, zero score and no score time make a player with no game yet, so no scoreboard
		// or share button shows and the logo does.
		Game.Set(leaderboards, "best", (ObscuredInt)0);
		Game.Set(leaderboards, "score", (ObscuredInt)0);
		Game.Set(leaderboards, "scoreTime", 0L);
		home = Reload();
		Assert.False(home.shareButton.gameObject.activeSelf);
		Assert.False(home.shareButtonWithText.gameObject.activeSelf);
		Assert.False(home.scoreboard.activeSelf);
		Assert.True(home.logo.activeSelf);
		Assert.True(home.leaderboardButton.gameObject.activeSelf);

		// The best is kept at 5 or more, so a score of 3 is not a best. The scoreboard should then
		// show "3" with the game-over text, the best text hidden and the share button shown.
		Game.Set(leaderboards, "best", (ObscuredInt)System.Math.Max(best, 5));
		leaderboards.SubmitScore(3);
		home = Reload();
		Assert.True(home.scoreboard.activeSelf);
		Assert.Equal("3", home.scoreText.text);
		Assert.True(home.gameOverText.gameObject.activeSelf);
		Assert.False(home.bestScoreText.gameObject.activeSelf);
		Assert.True(home.shareButton.gameObject.activeSelf);
	}

	[Fact]
	public void MuteTogglesTheSoundSwapsTheColoursSurvivesARestartAndMutesTheBlock()
	{
		Home home = Menu(RuntimePlatform.Android);
		// Both colours are read before the toggle, because muting swaps the pressed colour in as
		// the normal one.
		Color normal = home.muteButton.colors.normalColor, pressed = home.muteButton.colors.pressedColor;
		home.muteButton.onClick.Invoke();
		Assert.True(home.GetComponent<AudioSource>().mute);
		Assert.Equal(pressed, home.muteButton.colors.normalColor);

		// Mute should survive a scene reload and also carry into the Hero's AudioSource in the
		// Game scene.
		home = Reload();
		Assert.True(home.GetComponent<AudioSource>().mute);
		Assert.Equal(pressed, home.muteButton.colors.normalColor);
		home.playButton.onClick.Invoke();
		Game.Until(() => Engine.Scene == "Game");
		Assert.True(Object.FindObjectOfType<Hero>().GetComponent<AudioSource>().mute);

		home = Reload();
		home.muteButton.onClick.Invoke();
		Assert.False(home.GetComponent<AudioSource>().mute);
		Assert.Equal(normal, home.muteButton.colors.normalColor);
	}

	[Fact]
	public void RateAsksFirstAndOpensTheRatingPageOnYes()
	{
		Home home = Menu(RuntimePlatform.Android);
		Game.Log.Clear();
		home.rateButton.onClick.Invoke();
		// NativeDialog.Open holds the dialog the rate button opened; answering no logs the answer
		// and opens no rating page.
		NativeDialog.Open.Answer(false);
		Assert.True(Game.Logged("Rate = False"));
		Assert.False(Game.Logged("Rating page opened"));

		home.rateButton.onClick.Invoke();
		NativeDialog.Open.Answer(true);
		Assert.True(Game.Logged("Rate = True"));
		Assert.True(Game.Logged("Rating page opened"));

		// With the rate dialog switched off, no dialog opens and the rating page opens straight
		// away.
		Configuration.Instance.ClearAndImport(Game.Json("{'CONFIGURATION_SHOW_RATE_DIALOG':{'bool':false}}"));
		Game.Log.Clear();
		home.rateButton.onClick.Invoke();
		Assert.Null(NativeDialog.Open);
		Assert.True(Game.Logged("Rating page opened"));
		Configuration.Instance.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void ShareHandsTheSavedScreenshotAndTheTextToTheShareSheet()
	{
		Home home = Menu(RuntimePlatform.Android);
		// A submitted score makes share available; the screenshot is captured, one frame is
		// stepped, then it is saved as Share.png.
		Leaderboards.Instance.SubmitScore(1);
		Social.Instance.CaptureScreenshot();
		Game.Frames(1);
		Social.Instance.SaveCapturedScreenshot();
		home = Reload();
		Game.Log.Clear();
		home.shareButtonWithText.onClick.Invoke();
		Game.Until(() => Game.Logged("Share sheet"));
		Assert.True(Game.Logged("Share = WithText"));
		// Social keeps the share text that its first start read.
		Assert.True(Game.Logged("Share sheet (Android) Share: Beat that! :-p\\niOS: http"));
		// The image is the 640x1136 screen less the rounded banner height; for example, a 100 px
		// banner gives "[image 640x1036]".
		Assert.True(Game.Logged(" [image 640x" + (1136 - Mathf.RoundToInt(MobileAds.Instance.AdPixels.y)) + "]"));

		// With Share.png deleted, the plain share button sends the sheet with no image.
		File.Delete(Path.Combine(Application.persistentDataPath, "Share.png"));
		Game.Log.Clear();
		home.shareButton.onClick.Invoke();
		Game.Until(() => Game.Logged("Share sheet"));
		Assert.True(Game.Logged("Share = Icon"));
		Assert.True(Game.Logged("[no image]"));
	}

	[Fact]
	public void RemoveAdsIsAnsweredUnpaidAndOnlyAPaidAnswerRemovesTheAdsForGood()
	{
		Home home = Menu(RuntimePlatform.IPhonePlayer);
		MobileAds ads = MobileAds.Instance;
		Vector2 adPixels = ads.AdPixels;
		Game.Log.Clear();
		// On iPhone both buttons only log their pop-ups; nothing is bought and ads stay on.
		home.removeAdsButton.onClick.Invoke();
		home.refreshIapButton.onClick.Invoke();
		Assert.True(Game.Logged("Pop-up: Remove Ads"));
		Assert.True(Game.Logged("Pop-up: Restore Purchases"));
		Assert.False(InAppPurchases.Instance.BoughtRemoveAds());
		Assert.True(ads.Enabled);

		// With the store answering paid, the restore button marks the purchase bought, turns off
		// ads and zeroes the banner height. An empty config import does not undo this, and the
		// remove-ads button should hide within 3 seconds.
		NativeStore.AnswerPaid(true, InAppPurchases.PRODUCT_REMOVE_ADS);
		try
		{
			home.refreshIapButton.onClick.Invoke();
			Assert.True(InAppPurchases.Instance.BoughtRemoveAds());
			Assert.False(ads.Enabled);
			Assert.Equal(0, ads.AdPixels.y);
			Configuration.Instance.ClearAndImport(new Dictionary());
			Assert.True(InAppPurchases.Instance.BoughtRemoveAds());
			Game.Until(() => !home.removeAdsButton.gameObject.activeSelf, 3);
		}
		finally
		{
			// Undoes the paid answer, the stored purchase with its Configuration backup, and the
			// ad state, so later tests still see ads.
			NativeStore.AnswerPaid(false);
			Game.ForgetPurchase();
			Game.Set(ads, "adPixels", adPixels);
			ads.gameObject.SetActive(true);
		}
	}
}
