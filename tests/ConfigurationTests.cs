/*
 * Tests how Configuration stores typed values in ObscuredPrefs, what a version wipe keeps, how
 * screen pixels map to reference pixels, and how Configuration.Button.Apply sets up a button, its
 * image and its text. The first two tests end with ClearAndImport of an empty Dictionary; the
 * first test shows that unimported settings then read as their defaults. The button tests only
 * build fresh GameObjects and do not start the game.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConfigurationTests
{
	[Fact]
	public void AVersionWipeKeepsTheScoresAndThePurchaseAndImportsTheNewValues()
	{
		Game.Start();
		Configuration configuration = Configuration.Instance;
		// Two scores, the remove-ads purchase and one unrelated key are saved first, so the test
		// can tell what ClearAndImport keeps from what it deletes.
		ObscuredPrefs.SetInt("LEADERBOARD_BEST", 42);
		ObscuredPrefs.SetInt("LEADERBOARD_GAMES_PLAYED", 7);
		ObscuredPrefs.SetString(InAppPurchases.PRODUCT_REMOVE_ADS, "bought");
		ObscuredPrefs.SetString("SOMETHING_ELSE", "gone after the wipe");

		configuration.ClearAndImport(Game.Json("{'CONFIGURATION_WALL_THICKNESS':{'float':0.1}}"));

		Assert.Equal(42, ObscuredPrefs.GetInt("LEADERBOARD_BEST"));
		Assert.Equal(7, ObscuredPrefs.GetInt("LEADERBOARD_GAMES_PLAYED"));
		Assert.Equal("bought", ObscuredPrefs.GetString(InAppPurchases.PRODUCT_REMOVE_ADS));
		Assert.False(ObscuredPrefs.HasKey("SOMETHING_ELSE"));
		Assert.Equal("1.0.1", ObscuredPrefs.GetString(Configuration.KEY_VERSION));
		// The imported 0.1 comes back scaled: WallThickness is 0.1 times ScreenUnits.x. HeroColor
		// and AdMobInterstitialInterval were not imported, so they read as their defaults, grey
		// and 5.
		Assert.Equal(0.1f * configuration.ScreenUnits.x, configuration.WallThickness, 3);
		Assert.Equal(Color.grey, configuration.HeroColor);
		Assert.Equal(5, configuration.AdMobInterstitialInterval);

		// Undoes this test's changes. It forgets the purchase and writes the Leaderboards
		// instance's own values over the 42 and 7 saved above.
		Game.ForgetPurchase();
		ObscuredPrefs.SetInt("LEADERBOARD_BEST", Leaderboards.Instance.Best);
		ObscuredPrefs.SetInt("LEADERBOARD_GAMES_PLAYED", Leaderboards.Instance.GamesPlayed);
		configuration.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void ImportStoresEachTypeSoThatTheSettingsReadItBack()
	{
		Game.Start();
		Configuration configuration = Configuration.Instance;
		configuration.Import(Game.Json("{'CONFIGURATION_SHOW_RATE_DIALOG':{'bool':false},'CONFIGURATION_ADMOB_INTERSTITIAL_INTERVAL':{'byte':3}," +
			"'CONFIGURATION_SCOREBOARD_DURATION':{'float':2.5},'CONFIGURATION_LEADERBOARD_ID':{'string':'board'},'CONFIGURATION_HERO_COLOR':{'Color':[1,0,0,1]}," +
			"'CONFIGURATION_WALL_COLOR':{'Color32':[0,255,0,255]},'CONFIGURATION_BUTTON_PLAY_POSITION':{'Vector2':[3,4]}," +
			"'EXTRA_DOUBLE':{'double':1.5},'EXTRA_VECTOR3':{'Vector3':[1,2,3]}}"));

		Assert.False(configuration.ShowRateDialog);
		Assert.Equal(3, configuration.AdMobInterstitialInterval);
		Assert.Equal(2.5f, configuration.ScoreboardDuration);
		Assert.Equal("board", configuration.LeaderboardId);
		Assert.Equal(new Color(1, 0, 0, 1), configuration.HeroColor);
		// A Color32 of 0, 255, 0, 255 reads back as the Color 0, 1, 0, 1. The EXTRA keys match no
		// setting, yet Import still stores them.
		Assert.Equal(new Color(0, 1, 0, 1), configuration.WallColor);
		Assert.Equal(new Vector2(3, 4), configuration.PlayButton.position);
		Assert.True(ObscuredPrefs.HasKey("EXTRA_DOUBLE") && ObscuredPrefs.HasKey("EXTRA_VECTOR3"));
		configuration.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void PixelsConvertToTheReferenceResolution()
	{
		Game.Start();
		Screen.width = 1080;
		Screen.height = 1920;
		// On a 1080 × 1920 screen the point 540, 960 is the centre, and it maps to 320, 568, the
		// centre of a 640 × 1136 reference. The finally restores the default screen.
		try { Assert.Equal(new Vector2(320, 568), Configuration.Instance.ActualPixelsToReferencePixels(540, 960)); }
		finally { Screen.width = 640; Screen.height = 1136; }
	}

	static (UnityEngine.UI.Button, Image, Text) NewButton()
	{
		UnityEngine.UI.Button button = new GameObject("button").AddComponent<UnityEngine.UI.Button>();
		Image image = new GameObject("image").AddComponent<Image>();
		Text text = new GameObject("text").AddComponent<Text>();
		// The preset text shows whether Apply overwrote it.
		text.text = "scene text";
		return (button, image, text);
	}

	[Fact]
	public void ButtonApplyChangesOnlyWhatIsConfigured()
	{
		var (button, image, text) = NewButton();
		// Without isConfigured, Apply changes nothing, even given a text and isEnabled false.
		new Configuration.Button { text = "ignored", isEnabled = false }.Apply(button, image, text);
		Assert.Equal("scene text", text.text);
		Assert.True(button.gameObject.activeSelf);

		new Configuration.Button { isConfigured = true, text = "Go", imageIsVisible = false }.Apply(button, image, text);
		Assert.Equal("Go", text.text);
		Assert.False(image.enabled);

		new Configuration.Button { isConfigured = true, isEnabled = false }.Apply(button, image, text);
		Assert.False(button.gameObject.activeSelf);
	}

	[Fact]
	public void ButtonApplyColoursTheImageOrTheTextThatIsSelectable()
	{
		var (button, image, text) = NewButton();
		// Here the image is selectable by default, so it becomes targetGraphic. Its normal colour
		// also fills highlighted, its pressed colour fills pressed, and the text is coloured
		// directly.
		new Configuration.Button { isConfigured = true, colorIsConfigured = true, imageNormalColor = Color.cyan, imagePressedColor = Color.magenta, textNormalColor = Color.black }.Apply(button, image, text);
		Assert.Same(image, button.targetGraphic);
		Assert.Equal(Color.cyan, button.colors.normalColor);
		Assert.Equal(Color.cyan, button.colors.highlightedColor);
		Assert.Equal(Color.magenta, button.colors.pressedColor);
		Assert.Equal(Color.black, text.color);

		(button, image, text) = NewButton();
		// With only the text selectable, the roles swap. The text becomes targetGraphic and
		// supplies the colour block, the image is coloured directly, and the text's own colour
		// stays white.
		new Configuration.Button { isConfigured = true, colorIsConfigured = true, imageIsSelectable = false, textIsSelectable = true, imageNormalColor = Color.cyan, textNormalColor = Color.magenta, textPressedColor = Color.black }.Apply(button, image, text);
		Assert.Same(text, button.targetGraphic);
		Assert.Equal(Color.magenta, button.colors.normalColor);
		Assert.Equal(Color.black, button.colors.pressedColor);
		Assert.Equal(Color.cyan, image.color);
		Assert.Equal(Color.white, text.color);
	}

	[Fact]
	public void ButtonApplyPlacesTheButtonItsImageAndItsText()
	{
		var (button, image, text) = NewButton();
		// One anchor value sets both anchorMin and anchorMax. Position and size become
		// anchoredPosition and sizeDelta.
		new Configuration.Button
		{
			isConfigured = true, positionIsConfigured = true, anchor = new Vector2(0, 1), pivot = new Vector2(1, 1), position = new Vector2(10, -20), size = new Vector2(200, 80),
			imagePositionIsConfigured = true, imagePosition = new Vector2(5, 5), textPositionIsConfigured = true, textSize = new Vector2(30, 40)
		}.Apply(button, image, text);
		RectTransform rect = (RectTransform)button.transform;
		Assert.Equal(new Vector2(0, 1), rect.anchorMin);
		Assert.Equal(new Vector2(0, 1), rect.anchorMax);
		Assert.Equal(new Vector2(1, 1), rect.pivot);
		Assert.Equal(new Vector2(10, -20), rect.anchoredPosition);
		Assert.Equal(new Vector2(200, 80), rect.sizeDelta);
		Assert.Equal(new Vector2(5, 5), ((RectTransform)image.transform).anchoredPosition);
		Assert.Equal(new Vector2(30, 40), ((RectTransform)text.transform).sizeDelta);
	}
}
