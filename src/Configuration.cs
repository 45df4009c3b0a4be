/*
 * Holds the game's tunable settings (texts, colors, ad identifiers, button layouts and gameplay
 * ratios) as a singleton. It starts from hard-coded defaults and overlays any values found in
 * ObscuredPrefs. On Awake it sizes the main camera so one world unit equals one screen pixel,
 * fills the defaults, and wipes stored prefs when the stored version string differs from the
 * current one, carrying a few leaderboard and purchase keys across the wipe; it then loads
 * overrides. Import and ClearAndImport take a typed Dictionary, write each supported entry into
 * ObscuredPrefs under its own key and re-run loading, so imported values reach the fields only
 * through the prefs store. The nested Button class follows the same flow for each UI button, keyed
 * by a per-button prefix plus fixed suffixes, and its Apply pushes the loaded values onto live UI
 * components.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class Configuration : Singleton<Configuration>
{
	/// <summary>
	/// Stored next to the data so ClearOnVersionChange can tell whether the prefs were written
	/// under the current version string; deleting this key forces a wipe on the next check.
	/// </summary>
	public const string KEY_VERSION = "CONFIGURATION_VERSION";

	/// <summary>
	/// Each KEY_ constant is the ObscuredPrefs key that LoadFromObscuredPrefs reads for its field,
	/// and also the key an imported Dictionary entry must use for its value to reach that field.
	/// </summary>
	public const string KEY_LEADERBOARD_ID = "CONFIGURATION_LEADERBOARD_ID";
	public const string KEY_SCOREBOARD_DURATION = "CONFIGURATION_SCOREBOARD_DURATION";

    /// <summary>
    /// Prefs are matched on these string values, not on the constant names, so changing any value
    /// here leaves data already stored under the old string unread.
    /// </summary>
    public const string KEY_SHARE_TEXT_ANDROID = "CONFIGURATION_SHARE_TEXT_ANDRIOD";
    public const string KEY_SHARE_TEXT_APPLE = "CONFIGURATION_SHARE_TEXT_APPLE";


    public const string KEY_GAME_OVER_TEXT = "CONFIGURATION_GAME_OVER_TEXT";
	public const string KEY_GAME_OVER_COLOR = "CONFIGURATION_GAME_OVER_COLOR";

	public const string KEY_SCORE_LABEL_TEXT= "CONFIGURATION_SCORE_LABEL_TEXT";
	public const string KEY_SCORE_LABEL_COLOR = "CONFIGURATION_SCORE_LABEL_COLOR";
	
	public const string KEY_BEST_LABEL_TEXT = "CONFIGURATION_BEST_LABEL_TEXT";
	public const string KEY_BEST_LABEL_COLOR = "CONFIGURATION_BEST_LABEL_COLOR";
	
	public const string KEY_BEST_SCORE_TEXT = "CONFIGURATION_BEST_SCORE_TEXT";
	public const string KEY_BEST_SCORE_COLOR = "CONFIGURATIN_BEST_SCORE_COLOR";

	public const string KEY_BACKGROUND_COLOR = "CONFIGURATION_BACKGROUND_COLOR";
	public const string KEY_LOGO_COLOR = "CONFIGURATION_LOGO_COLOR";
	public const string KEY_SPEAKER_ICON_COLOR = "CONFIGURATION_SPEAKER_ICON_COLOR";
	

	/// <summary>
	/// Button keys are prefixes ending in an underscore; Button appends its own suffixes, so the
	/// play button's label lives under CONFIGURATION_BUTTON_PLAY_TEXT.
	/// </summary>
	public const string KEY_BUTTON_PLAY = "CONFIGURATION_BUTTON_PLAY_";
	public const string KEY_BUTTON_RATE = "CONFIGURATION_BUTTON_RATE_";
	public const string KEY_BUTTON_SHARE = "CONFIGURATION_BUTTON_SHARE_";
	
    public const string KEY_BUTTON_SHARE_WITH_TEXT = "CONFIGURATION_BUTTON_SHARE_WITH_TEXT_";
    public const string KEY_BUTTON_REFRESH_IAP = "CONFIGURATION_BUTTON_REFRESH_IAP_";
    public const string KEY_BUTTON_LEADERBOARD = "CONFIGURATION_BUTTON_LEADERBOARD_";
	public const string KEY_BUTTON_MUTE = "CONFIGURATION_BUTTON_MUTE_";
    public const string KEY_BUTTON_REMOVE_ADS = "CONFIGURATION_BUTTON_REMOVE_ADS_";
	
	public const string KEY_BUTTON_SCOREBOARD = "CONFIGURATION_BUTTON_SCOREBOARD_";
	public const string KEY_BUTTON_SCOREBOARD_SHARE = "CONFIGURATION_BUTTON_SCOREBOARD_SHARE_";

    public const string KEY_SHOW_REMOVE_ADS_DIALOG = "CONFIGURATION_SHOW_REMOVE_ADS_DIALOG";
    public const string KEY_SHOW_RESTORE_PURCHASES_DIALOG = "CONFIGURATION_SHOW_RESTORE_PURCHASES_DIALOG";
    public const string KEY_SHOW_RATE_DIALOG = "CONFIGURATION_SHOW_RATE_DIALOG";


    /// <summary>
    /// The interstitial interval is read as an int, the ratio as a float and the ids as strings, so
    /// imported entries must carry those types.
    /// </summary>
    public const string KEY_ADMOB_UNITY_RATIO = "CONFIGURATION_ADMOB_UNITY_RATIO";
    public const string KEY_ADMOB_BANNER_ID = "CONFIGURATION_ADMOB_BANNER_ID";
	public const string KEY_ADMOB_BANNER_ID_ANDROID = "CONFIGURATION_ADMOB_BANNER_ID_ANDROID";
	public const string KEY_ADMOB_INTERSTITIAL_ID = "CONFIGURATION_ADMOB_INTERSTITIAL_ID";
	public const string KEY_ADMOB_INTERSTITIAL_ID_ANDROID = "CONFIGURATION_ADMOB_INTERSTITIAL_ID_ANDROID";
	public const string KEY_ADMOB_INTERSTITIAL_INTERVAL = "CONFIGURATION_ADMOB_INTERSTITIAL_INTERVAL";
	
	/// <summary>
	/// Wall thickness, hero speed and hero size are stored as fractions of the screen width and
	/// converted to world units by their properties, while door size and swipe are read back
	/// unchanged.
	/// </summary>
	public const string KEY_WALL_THICKNESS = "CONFIGURATION_WALL_THICKNESS";
	public const string KEY_HERO_SPEED = "CONFIGURATION_HERO_SPEED";
	public const string KEY_HERO_SIZE = "CONFIGURATION_HERO_SIZE";
    public const string KEY_DOOR_SIZE = "CONFIGURATION_DOOR_SIZE";
    public const string KEY_SWIPE = "CONFIGURATION_SWIPE";
	public const string KEY_WALL_COLOR = "CONFIGURATION_WALL_COLOR";
	public const string KEY_HERO_COLOR = "CONFIGURATION_HERO_COLOR";
	public const string KEY_SLICED_BACKGROUND_COLOR = "CONFIGURATION_SLICED_BACKGROUND_COLOR";
	public const string KEY_SLICED_SCORE_COLOR = "CONFIGURATION_SLICED_SCORE_COLOR";

	/// <summary>
	/// Never loaded from prefs; it is set only by SetDefaults and compared against the stored
	/// KEY_VERSION value.
	/// </summary>
	private string version;

	//screen is adjusted based on the reference pixels to scale accross devices
	private Vector2 referencePixels;

	private string leaderboardId;
    private float scoreboardDuration;

    private string shareTextAndroid;
    private string shareTextApple;

	private string gameOverText;
	private Color gameOverColor;
	
	private string scoreLabelText;
	private Color scoreLabelColor;
	
	private string bestLabelText;
	private Color bestLabelColor;
	
	private string bestScoreText;
	private Color bestScoreColor;

	private Color backgroundColor;
	private Color logoColor;
	private Color speakerIconColor;

	/// <summary>
	/// SetDefaults creates these objects anew, so every Import replaces them, and a caller still
	/// holding a Button from before keeps the old values.
	/// </summary>
	private Button playButton;
	private Button rateButton;
	private Button shareButton;
    private Button shareButtonWithText;
    private Button refreshIapButton;
    private Button leaderboardButton;
	private Button muteButton;
    private Button removeAdsButton;

	private Button scoreboardButton;
	private Button scoreboardShareButton;

    /// <summary>
    /// Default to true, so only an explicit false in prefs turns a dialog off.
    /// </summary>
    private bool showRemoveAdsDialog;
    private bool showRestorePurhasesDialog;
    private bool showRateDialog;

    private float adMobUnityRatio; // we can use this to adjust the size of admob banners depending on size and resolution of phones approximately equal to unity's pixels when set to proper value(depends on much stuffs)
	private string admobBannerId;
	private string admobBannerIdAndroid;
	private string admobInterstitialId;
	private string admobInterstitialIdAndroid;
	private int admobInterstitialInterval;

    /// <summary>
    /// No key is read for these, so they always keep the values that SetDefaults gives them.
    /// </summary>
    private string unityAdGameIdApple;
    private string unityAdGameIdAndroid;


	/// <summary>
	/// Hero and wall sizes here are fractions, not absolute sizes; the matching properties turn
	/// them into units.
	/// </summary>
	private float wallThickness;
	private float heroSpeed;
	private float heroSize;
    private float doorSize;
    private float swipe;
	private Color wallColor;
	private Color heroColor;
	private Color slicedBackgroundColor;
	private Color slicedScoreColor;

	/// <summary>
	/// Protected, so code outside the class and its subclasses cannot create another instance with
	/// new.
	/// </summary>
	protected Configuration()
	{

	}

	public string Version { get { return version; } }

	public Vector2 ReferencePixels { get { return referencePixels; } }

    /// <summary>
    /// Pixel size of the main camera's viewport; Camera.main must exist whenever this is read.
    /// </summary>
    public Vector2 ScreenPixels { get { Vector2 screen = Vector2.zero; screen.x = Camera.main.pixelWidth; screen.y = Camera.main.pixelHeight; return screen; } }
    /// <summary>
    /// Height is twice the orthographic size minus the vertical pixels reserved by MobileAds; width
    /// is the full height times the aspect, with no ad subtraction. Because Awake sets the
    /// orthographic size to half the pixel height, a 640x1136 viewport gives 640 by 1136 units
    /// before the ad term, which is why subtracting pixels from units lines up.
    /// </summary>
    public Vector2 ScreenUnits { get { Vector2 screen = Vector2.zero; screen.x = Camera.main.orthographicSize * 2f * Camera.main.aspect; screen.y = Camera.main.orthographicSize * 2f; screen.y -= Singleton<MobileAds>.Instance.AdPixels.y;  return screen; } }

    public string LeaderboardId { get { return leaderboardId; } }
    public float ScoreboardDuration { get { return scoreboardDuration; } }

    public string ShareTextAndroid { get { return shareTextAndroid; } }
    public string ShareTextApple { get { return shareTextApple; } }


	public string GameOverText { get { return gameOverText; } }
	public Color GameOverColor { get { return gameOverColor; } }
	
	public string ScoreLabelText { get { return scoreLabelText; } }
	public Color ScoreLabelColor { get { return scoreLabelColor; } }
	
	public string BestLabelText { get { return bestLabelText; } }
	public Color BestLabelColor { get { return bestLabelColor; } }
	
	public string BestScoreText { get { return bestScoreText; } }
	public Color BestScoreColor { get { return bestScoreColor; } }
	
	public Color BackgroundColor { get { return backgroundColor; } }
	public Color LogoColor { get { return logoColor; } }
	public Color SpeakerIconcolor { get { return speakerIconColor; } }
	
	public Button PlayButton { get { return playButton; } }
	public Button RateButton { get { return rateButton; } }
	public Button ShareButton { get { return shareButton; } }
    public Button ShareButtonWithText { get { return shareButtonWithText; } }
    public Button RefreshIapButton { get { return refreshIapButton; } }
    public Button LeaderboardButton { get { return leaderboardButton; } }
	public Button MuteButton { get { return muteButton; } }
    public Button RemoveAdsButton { get { return removeAdsButton; } }
	
	public Button ScoreboardButton { get { return scoreboardButton; } }
	public Button ScoreboardShareButton { get { return scoreboardShareButton; } }

    public bool ShowRemoveAdsDialog { get { return showRemoveAdsDialog; } }
    public bool ShowRestorePurchasesDialog { get { return showRestorePurhasesDialog; } }
    public bool ShowRateDialog { get { return showRateDialog; } }

    public float AdMobUnityRatio { get { return adMobUnityRatio; } }

	public string AdmobBannerId { get { return admobBannerId; } }
	public string AdmobBannerIdAndroid { get { return admobBannerIdAndroid; } }
	public string AdmobInterstitialId { get { return admobInterstitialId; } }
	public string AdmobInterstitialIdAndroid { get { return admobInterstitialIdAndroid; } }
	public int AdMobInterstitialInterval { get { return admobInterstitialInterval; } }

    public string UnityAdGameIdApple { get { return unityAdGameIdApple; } }
    public string UnityAdGameIdAndroid { get { return unityAdGameIdAndroid; } }

	/// <summary>
	/// With a 640-unit-wide screen, the default 0.075 gives 48 units, heroSpeed 0.5 gives 320 and
	/// heroSize 0.1 gives 64. Each read recomputes ScreenUnits, so the result follows the current
	/// camera.
	/// </summary>
	public float WallThickness { get { return wallThickness * ScreenUnits.x; } } // taken as a ratio here, should be translated to units when requested
	public float HeroSpeed { get { return heroSpeed * ScreenUnits.x; } } // taken as a ratio here, should be translated to units when requested
	public float HeroSize { get { return heroSize * ScreenUnits.x; } } // taken as a ratio here, should be translated to units when requested
    /// <summary>
    /// Unlike the three properties above, these are returned without scaling by the screen width.
    /// </summary>
    public float DoorSize { get { return doorSize; } }
    public float Swipe { get { return swipe; } }
	public Color WallColor { get { return wallColor; } }
	public Color HeroColor { get { return heroColor; } }
	public Color SlicedBackgroundColor { get { return slicedBackgroundColor; } }
	public Color SlicedScoreColor { get { return slicedScoreColor; } }

	/// <summary>
	/// Setting the orthographic size to half the pixel height makes one world unit one pixel: a
	/// viewport 1136 pixels high gets size 568 and a view 1136 units tall. ScreenUnits and the
	/// ratio properties depend on this.
	/// </summary>
	void Awake()
	{
		// we need to set the main camera to match reference dimensions, since anchors are based on screen ratios eventhough we are based, we should still set the orthographicsize to convert references, such as anchors, yet another set of metrics in fact it is right, reason is we are forwarding our ui objects based on the reference dimensions, thus orthograpicsize approach here must make much less to handle most of them accross devices
		Camera.main.orthographicSize = Camera.main.pixelHeight / 2f;

		// Order matters. SetDefaults must run first because it assigns version and creates the
		// Button objects. ClearOnVersionChange compares against that version and may wipe prefs.
		// LoadFromObscuredPrefs then overlays whatever survived, calling into the Buttons created
		// by SetDefaults.
		SetDefaults();
		ClearOnVersionChange();
		LoadFromObscuredPrefs();
	
	}

	/// <summary>
	/// Deleting the stored version guarantees that ClearOnVersionChange takes its wipe branch.
	/// Every pref except the backed-up leaderboard and purchase keys is removed before the
	/// dictionary is written, so the result is defaults, the preserved keys and the imported
	/// values.
	/// </summary>
	public void ClearAndImport(Dictionary dictionary)
	{
		// The HasKey guard avoids deleting a missing key; either way the key is absent afterwards.
		if(ObscuredPrefs.HasKey(KEY_VERSION))
		{
			ObscuredPrefs.DeleteKey(KEY_VERSION);
		}

		ClearOnVersionChange();
		Import(dictionary);
	}

	/// <summary>
	/// Runs its block when no version is stored (first launch, or after ClearAndImport) or when it
	/// differs from the version field. Preserved keys are read into backup before DeleteAll and
	/// written back after it, and the version is stored last, so a later launch with the same
	/// version skips the block.
	/// </summary>
	private void ClearOnVersionChange()
	{
		if(!ObscuredPrefs.HasKey(KEY_VERSION) || ObscuredPrefs.GetString(KEY_VERSION) != version)
		{
			PrepareBackup();
			// Removes every ObscuredPrefs key, including configuration overrides from earlier
			// imports.
			ObscuredPrefs.DeleteAll();
			ObscuredPrefs.Save();
			Debug.Log("Deleting local data");

			SaveBackup();
			ObscuredPrefs.SetString(KEY_VERSION, version);
			ObscuredPrefs.Save();
		}
	}

	/// <summary>
	/// Copy of the values that must survive a version wipe; each member's type matches the Get call
	/// used for its key.
	/// </summary>
	private struct ConfigurationBackup
	{
		public bool isCheater;
		public int gamesPlayed;
		public int score;
		public int best;
		public int pendingBest;
		public long scoreTime;
        public string boughtRemoveAds;
	}

	/// <summary>
	/// Kept as a field, so a key that is missing at one PrepareBackup call leaves whatever an
	/// earlier call stored there, or the zero, false or null default on the first call.
	/// </summary>
	private ConfigurationBackup backup;

	/// <summary>
	/// Each key is copied only if it exists; an absent key leaves its backup member unchanged.
	/// </summary>
	private void PrepareBackup()
	{
		if(ObscuredPrefs.HasKey("LEADERBOARD_IS_CHEATER"))
		{
			backup.isCheater = ObscuredPrefs.GetBool("LEADERBOARD_IS_CHEATER");
		}

		if(ObscuredPrefs.HasKey("LEADERBOARD_GAMES_PLAYED"))
		{
			backup.gamesPlayed = ObscuredPrefs.GetInt("LEADERBOARD_GAMES_PLAYED");
		}

		if(ObscuredPrefs.HasKey("LEADERBOARD_SCORE_TIME"))
		{
			backup.scoreTime = ObscuredPrefs.GetLong("LEADERBOARD_SCORE_TIME");
		}

		if(ObscuredPrefs.HasKey("LEADERBOARD_SCORE"))
		{
			backup.score = ObscuredPrefs.GetInt("LEADERBOARD_SCORE");
		}

		if(ObscuredPrefs.HasKey("LEADERBOARD_BEST"))
		{
			backup.best = ObscuredPrefs.GetInt("LEADERBOARD_BEST");
		}

		if(ObscuredPrefs.HasKey("LEADERBOARD_PENDING_BEST"))
		{
			backup.pendingBest = ObscuredPrefs.GetInt("LEADERBOARD_PENDING_BEST");
		}

        if (ObscuredPrefs.HasKey("com.EvroTia.Sliced.RemoveAds"))
        {
            backup.boughtRemoveAds = ObscuredPrefs.GetString("com.EvroTia.Sliced.RemoveAds");
        }
	}

	/// <summary>
	/// The six leaderboard values are always written, so after a wipe they exist even if they were
	/// absent before, holding 0, false or whatever backup carried. The purchase string is written
	/// only when non-empty, so a missing purchase never creates an empty entry.
	/// </summary>
	private void SaveBackup()
	{
		ObscuredPrefs.SetBool("LEADERBOARD_IS_CHEATER", backup.isCheater);
		ObscuredPrefs.SetInt("LEADERBOARD_GAMES_PLAYED", backup.gamesPlayed);
		ObscuredPrefs.SetLong("LEADERBOARD_SCORE_TIME", backup.scoreTime);
		ObscuredPrefs.SetInt("LEADERBOARD_SCORE", backup.score);
		ObscuredPrefs.SetInt("LEADERBOARD_BEST", backup.best);
		ObscuredPrefs.SetInt("LEADERBOARD_PENDING_BEST", backup.pendingBest);

        if (!string.IsNullOrEmpty(backup.boughtRemoveAds))
        {
            ObscuredPrefs.SetString("com.EvroTia.Sliced.RemoveAds", backup.boughtRemoveAds);
        }
		

        // Flushes the restored values before ClearOnVersionChange writes the version and saves
        // again.
        ObscuredPrefs.Save();
	}
	

	//creates an empty dictionary
	public Dictionary CreateBaseConfig()
	{
		return new Dictionary();
	}

	/// <summary>
	/// Resets all configuration fields, including version, referencePixels and the ad game ids, and
	/// replaces all ten Button objects with new default ones.
	/// </summary>
	private void SetDefaults()
	{
		// Changing this string makes the next Awake wipe stored prefs through
		// ClearOnVersionChange, keeping only the backed-up keys.
		version = "1.0.1";
		// Reference resolution that ActualPixelsToReferencePixels maps into.
		referencePixels = new Vector2(640f, 1136f);

		leaderboardId = "com.EvroTia.Sliced.BestRoom";
		scoreboardDuration = 60;

		shareTextAndroid = "Beat that! :-p\niOS: http://links.example/ios\nAndroid: http://links.example/android";
		shareTextApple = "Beat that! :-p\niOS: http://links.example/ios\nAndroid: http://links.example/android";

		gameOverText = string.Empty;
		gameOverColor = Color.clear;
		
		scoreLabelText = string.Empty;
		scoreLabelColor = Color.clear;
		
		bestLabelText = string.Empty;
		bestLabelColor = Color.clear;
		
		bestScoreText = string.Empty;
		bestScoreColor = Color.clear;
		
		backgroundColor = Color.clear;
		logoColor = Color.clear;
		speakerIconColor = Color.clear;
		
		playButton = new Button();
		rateButton = new Button();
		shareButton = new Button();
        shareButtonWithText = new Button();
        refreshIapButton = new Button();
        leaderboardButton = new Button();
		muteButton = new Button();
        removeAdsButton = new Button();
		
		scoreboardButton = new Button();
		scoreboardShareButton = new Button();

        showRemoveAdsDialog = true;
        showRestorePurhasesDialog = true;
        showRateDialog = true;

        adMobUnityRatio = 1.0f; // default
		admobBannerId = "YOUR_ADMOB_BANNER_ID";
		admobBannerIdAndroid = "YOUR_ADMOB_BANNER_ID_ANDROID";
		admobInterstitialId = string.Empty;
		admobInterstitialIdAndroid = string.Empty;
		admobInterstitialInterval = 5;

        unityAdGameIdApple = "YOUR_UNITY_ADS_GAME_ID_APPLE";
        unityAdGameIdAndroid = "YOUR_UNITY_ADS_GAME_ID_ANDROID";

		// these are the defaults for the sliced game
		wallThickness = 0.075f;
		heroSpeed = 0.5f;
		heroSize = 0.1f;
        // doorSize and swipe are returned raw by their properties, unlike the ratios above.
        doorSize = 1.1f;
        swipe = 0f;
		wallColor = Color.white;
		heroColor = Color.grey;
		slicedBackgroundColor = Color.black;
		slicedScoreColor = Color.white;
	}

	/// <summary>
	/// Each setting is overwritten only when its key exists, so a field keeps its SetDefaults value
	/// otherwise. The getter must match how the value was stored, for example a float for the
	/// scoreboard duration and an int for the interstitial interval.
	/// </summary>
	private void LoadFromObscuredPrefs()
	{
		// One local reused for each lookup, so HasKey and the Get call always use the same string.
		string key = string.Empty;
		
		key = KEY_LEADERBOARD_ID;
		if(ObscuredPrefs.HasKey(key))
		{
			leaderboardId = ObscuredPrefs.GetString(key);
		}

		key = KEY_SCOREBOARD_DURATION;
		if(ObscuredPrefs.HasKey(key))
		{
			// An imported value for this key must be a float-typed entry so Import stores it with
			// SetFloat, matching this GetFloat.
			scoreboardDuration = ObscuredPrefs.GetFloat(key);
		}

        key = KEY_SHARE_TEXT_ANDROID;
        if (ObscuredPrefs.HasKey(key))
        {
            shareTextAndroid = ObscuredPrefs.GetString(key);
        }

        key = KEY_SHARE_TEXT_APPLE;
        if (ObscuredPrefs.HasKey(key))
        {
            shareTextApple = ObscuredPrefs.GetString(key);
        }
		
		key = KEY_GAME_OVER_TEXT;
		if(ObscuredPrefs.HasKey(key))
		{
			gameOverText = ObscuredPrefs.GetString(key);
		}
		
		key = KEY_GAME_OVER_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			gameOverColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_SCORE_LABEL_TEXT;
		if(ObscuredPrefs.HasKey(key))
		{
			scoreLabelText = ObscuredPrefs.GetString(key);
		}
		
		key = KEY_SCORE_LABEL_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			scoreLabelColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_BEST_LABEL_TEXT;
		if(ObscuredPrefs.HasKey(key))
		{
			bestLabelText = ObscuredPrefs.GetString(key);
		}
		
		key = KEY_BEST_LABEL_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			bestLabelColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_BEST_SCORE_TEXT;
		if(ObscuredPrefs.HasKey(key))
		{
			bestScoreText = ObscuredPrefs.GetString(key);
		}
		
		key = KEY_BEST_SCORE_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			bestScoreColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_BACKGROUND_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			backgroundColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_LOGO_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			logoColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_SPEAKER_ICON_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			speakerIconColor = ObscuredPrefs.GetColor(key);
		}

		// Each Button reads its own keys, formed from the prefix here plus Button's suffix
		// constants.
		playButton.LoadFromObscuredPrefs(KEY_BUTTON_PLAY);
		rateButton.LoadFromObscuredPrefs(KEY_BUTTON_RATE);
		shareButton.LoadFromObscuredPrefs(KEY_BUTTON_SHARE);
        shareButtonWithText.LoadFromObscuredPrefs(KEY_BUTTON_SHARE_WITH_TEXT);
        refreshIapButton.LoadFromObscuredPrefs(KEY_BUTTON_REFRESH_IAP);
        leaderboardButton.LoadFromObscuredPrefs(KEY_BUTTON_LEADERBOARD);
		muteButton.LoadFromObscuredPrefs(KEY_BUTTON_MUTE);
        removeAdsButton.LoadFromObscuredPrefs(KEY_BUTTON_REMOVE_ADS);
		
		scoreboardButton.LoadFromObscuredPrefs(KEY_BUTTON_SCOREBOARD);
		scoreboardShareButton.LoadFromObscuredPrefs(KEY_BUTTON_SCOREBOARD_SHARE);

        key = KEY_SHOW_REMOVE_ADS_DIALOG;
        if (ObscuredPrefs.HasKey(key))
        {
            showRemoveAdsDialog = ObscuredPrefs.GetBool(key);
        }

        key = KEY_SHOW_RESTORE_PURCHASES_DIALOG;
        if (ObscuredPrefs.HasKey(key))
        {
            showRestorePurhasesDialog = ObscuredPrefs.GetBool(key);
        }

        key = KEY_SHOW_RATE_DIALOG;
        if (ObscuredPrefs.HasKey(key))
        {
            showRateDialog = ObscuredPrefs.GetBool(key);
        }

        key = KEY_ADMOB_UNITY_RATIO;
        if (ObscuredPrefs.HasKey(key))
        {
            adMobUnityRatio = ObscuredPrefs.GetFloat(key);
        }

		key = KEY_ADMOB_BANNER_ID;
		if(ObscuredPrefs.HasKey(key))
		{
			admobBannerId = ObscuredPrefs.GetString(key);
		}

		key = KEY_ADMOB_BANNER_ID_ANDROID;
		if(ObscuredPrefs.HasKey(key))
		{
			admobBannerIdAndroid = ObscuredPrefs.GetString(key);
		}
		
		key = KEY_ADMOB_INTERSTITIAL_ID;
		if(ObscuredPrefs.HasKey(key))
		{
			admobInterstitialId = ObscuredPrefs.GetString(key);
		}

		key = KEY_ADMOB_INTERSTITIAL_ID_ANDROID;
		if(ObscuredPrefs.HasKey(key))
		{
			admobInterstitialIdAndroid = ObscuredPrefs.GetString(key);
		}

		key = KEY_ADMOB_INTERSTITIAL_INTERVAL;
		if(ObscuredPrefs.HasKey(key))
		{
			// Byte and int dictionary entries both arrive here, because Import stores both with
			// SetInt.
			admobInterstitialInterval = ObscuredPrefs.GetInt(key);
		}
		
		key = KEY_WALL_THICKNESS;
		if(ObscuredPrefs.HasKey(key))
		{
			wallThickness = ObscuredPrefs.GetFloat(key);
		}

		key = KEY_HERO_SPEED;
		if(ObscuredPrefs.HasKey(key))
		{
			heroSpeed = ObscuredPrefs.GetFloat(key);
		}

		key = KEY_HERO_SIZE;
		if(ObscuredPrefs.HasKey(key))
		{
			heroSize = ObscuredPrefs.GetFloat(key);
		}

        key = KEY_DOOR_SIZE;
        if (ObscuredPrefs.HasKey(key))
        {
            doorSize = ObscuredPrefs.GetFloat(key);
        }
        key = KEY_SWIPE;
        if (ObscuredPrefs.HasKey(key))
        {
            swipe = ObscuredPrefs.GetFloat(key);
        }
		key = KEY_WALL_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			wallColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_HERO_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			heroColor = ObscuredPrefs.GetColor(key);
		}

		key = KEY_SLICED_BACKGROUND_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			slicedBackgroundColor = ObscuredPrefs.GetColor(key);
		}
		
		key = KEY_SLICED_SCORE_COLOR;
		if(ObscuredPrefs.HasKey(key))
		{
			slicedScoreColor = ObscuredPrefs.GetColor(key);
		}
	}
	
	/// <summary>
	/// Values are not applied to fields directly. The method resets fields to defaults, copies each
	/// dictionary entry into ObscuredPrefs by its runtime type, saves, then reloads. Keys already
	/// in prefs but absent from the dictionary stay in effect unless ClearAndImport wiped them
	/// first. Any key is accepted, including ones no loader reads.
	/// </summary>
	public void Import(Dictionary dictionary)
	{
		// Resetting first means a field whose key is absent from prefs falls back to its default
		// instead of keeping an earlier value, and all Buttons are recreated before they reload.
		SetDefaults();
		
		
		foreach(string key in dictionary.Keys)
		{
			Type type;
			// An entry whose type cannot be read is logged and skipped, and the loop continues
			// with the next key.
			if(dictionary.TryGetType(key, out type))
			{
				if(type == typeof(bool))
				{
					bool value;
					dictionary.TryGetBool(key, out value);
					ObscuredPrefs.SetBool(key, value);
				}
				else if(type == typeof(byte))
				{
					// Bytes are widened and stored as ints, so loaders read them back with GetInt.
					byte value;
					dictionary.TryGetByte(key, out value);
					ObscuredPrefs.SetInt(key, value);
				}
				else if(type == typeof(int))
				{
					int value;
					dictionary.TryGetInt(key, out value);
					ObscuredPrefs.SetInt(key, value);
				}
				else if(type == typeof(float))
				{
					float value;
					dictionary.TryGetFloat(key, out value);
					ObscuredPrefs.SetFloat(key, value);
				}
				else if(type == typeof(double))
				{
					double value;
					dictionary.TryGetDouble(key, out value);
					ObscuredPrefs.SetDouble(key, value);
				}
				else if(type == typeof(string))
				{
					string value;
					dictionary.TryGetString(key, out value);
					ObscuredPrefs.SetString(key, value);
				}
				else if(type == typeof(Vector2))
				{
					Vector2 value;
					dictionary.TryGetVector2(key, out value);
					ObscuredPrefs.SetVector2(key, value);
				}
				else if(type == typeof(Vector3))
				{
					Vector3 value;
					dictionary.TryGetVector3(key, out value);
					ObscuredPrefs.SetVector3(key, value);
				}
				else if(type == typeof(Color))
				{
					Color value;
					dictionary.TryGetColor(key, out value);
					ObscuredPrefs.SetColor(key, value);
				}
				else if(type == typeof(Color32))
				{
					// Color32 converts implicitly to Color and is stored as a Color, so it is read
					// back with GetColor.
					Color32 value;
					dictionary.TryGetColor32(key, out value);
					ObscuredPrefs.SetColor(key, value);
				}
				else
				{
					// Types outside this list are logged and not stored.
					Debug.LogError("unsupported type");
				}
			}
			else
			{
				Debug.LogError("key not found or invalid type");
			}
		}
		
		ObscuredPrefs.Save();
		
		// Reads back the values just saved, applying them to the fields and the recreated Buttons.
		LoadFromObscuredPrefs();
	}

	public Vector2 ActualPixelsToReferencePixels(Vector2 actualPixels)
	{
		return ActualPixelsToReferencePixels(actualPixels.x, actualPixels.y);
	}
	
	/// <summary>
	/// Each axis is scaled by reference size over current screen pixel size, independently of the
	/// other. On a 1280x2272 screen, (640, 1136) maps to (320, 568) in the 640x1136 reference
	/// space; on a screen with a different aspect ratio, one axis is stretched relative to the
	/// other.
	/// </summary>
	public Vector2 ActualPixelsToReferencePixels(float actualX, float actualY)
	{
		Vector2 pixels = Vector2.zero;

		// can't use actual screen size on staging, slicing works based on logical resolution
		pixels.x = actualX / ScreenPixels.x *  referencePixels.x;
		pixels.y = actualY / ScreenPixels.y * referencePixels.y;

		return pixels;
	}

	
	/// <summary>
	/// Settings for one UI button. The constructor sets neutral defaults, LoadFromObscuredPrefs
	/// overlays them from prefs under a caller-supplied prefix, Save writes them to a Dictionary
	/// with the same key scheme, and Apply pushes them onto live UI components.
	/// </summary>
	public class Button
	{
		/// <summary>
		/// Suffixes appended to the prefix passed to Save and LoadFromObscuredPrefs; both sides
		/// must use the same prefix for values to round-trip.
		/// </summary>
		public const string KEY_IS_CONFIGURED = "IS_CONFIGURED";
		public const string KEY_TEXT = "TEXT";
		
		public const string KEY_IS_ENABLED = "IS_ENABLED";
		public const string KEY_IMAGE_IS_VISIBLE = "IMAGE_IS_VISIBLE";
		public const string KEY_IMAGE_IS_SELECTABLE = "IMAGE_IS_SELECTABLE";
		public const string KEY_TEXT_IS_SELECTABLE = "TEXT_IS_SELECTABLE";
		
		/// <summary>
		/// Each IS_CONFIGURED flag gates one group in Apply; the group's values are ignored while
		/// its flag is false.
		/// </summary>
		public const string KEY_COLOR_IS_CONFIGURED = "COLOR_IS_CONFIGURED";
		public const string KEY_IMAGE_NORMAL_COLOR = "IMAGE_NORMAL_COLOR";
		public const string KEY_IMAGE_PRESSED_COLOR = "IMAGE_PRESSED_COLOR";
		public const string KEY_TEXT_NORMAL_COLOR = "TEXT_NORMAL_COLOR";
		public const string KEY_TEXT_PRESSED_COLOR = "TEXT_PRESSED_COLOR";

		public const string KEY_POSITION_IS_CONFIGURED = "POSITION_IS_CONFIGURED";
		public const string KEY_ANCHOR = "ANCHOR";
		public const string KEY_PIVOT = "PIVOT";
		public const string KEY_POSITION = "POSITION";
		public const string KEY_SIZE = "SIZE";

		public const string KEY_IMAGE_POSITION_IS_CONFIGURED = "IMAGE_POSITION_IS_CONFIGURED";
		public const string KEY_IMAGE_ANCHOR = "IMAGE_ANCHOR";
		public const string KEY_IMAGE_PIVOT = "IMAGE_PIVOT";
		public const string KEY_IMAGE_POSITION = "IMAGE_POSITION";
		public const string KEY_IMAGE_SIZE = "IMAGE_SIZE";

		public const string KEY_TEXT_POSITION_IS_CONFIGURED = "TEXT_POSITION_IS_CONFIGURED";
		public const string KEY_TEXT_ANCHOR = "TEXT_ANCHOR";
		public const string KEY_TEXT_PIVOT = "TEXT_PIVOT";
		public const string KEY_TEXT_POSITION = "TEXT_POSITION";
		public const string KEY_TEXT_SIZE = "TEXT_SIZE";

		/// <summary>
		/// Master switch: Apply changes nothing while this is false, whatever the other fields
		/// hold.
		/// </summary>
		public bool isConfigured;
		public string text;

		public bool isEnabled;
		public bool imageIsVisible;
		public bool imageIsSelectable;
		public bool textIsSelectable;
		
		public bool colorIsConfigured;
		/// <summary>
		/// Color.clear means unset for these four; Apply keeps the existing color for any that are
		/// clear, so a fully transparent color cannot be set this way.
		/// </summary>
		public Color imageNormalColor;
		public Color imagePressedColor;
		public Color textNormalColor;
		public Color textPressedColor;

		public bool positionIsConfigured;
		/// <summary>
		/// Vector2.zero means unset for these; Apply skips any that are zero, so an anchor, pivot
		/// or position of exactly (0, 0) cannot be applied.
		/// </summary>
		public Vector2 anchor;
		public Vector2 pivot;
		public Vector2 position;
		public Vector2 size;

		public bool imagePositionIsConfigured;
		public Vector2 imageAnchor;
		public Vector2 imagePivot;
		public Vector2 imagePosition;
		public Vector2 imageSize;

		public bool textPositionIsConfigured;
		public Vector2 textAnchor;
		public Vector2 textPivot;
		public Vector2 textPosition;
		public Vector2 textSize;
	
		/// <summary>
		/// The defaults leave every group unconfigured, so a new Button applied without loaded data
		/// changes nothing on screen.
		/// </summary>
		public Button()
		{
			isConfigured = false;
			text = string.Empty;
			isEnabled = true;
			imageIsVisible = true;
			imageIsSelectable = true;
			textIsSelectable = false;
			
			colorIsConfigured = false;
			imageNormalColor = Color.clear;
			imagePressedColor = Color.clear;
			textNormalColor = Color.clear;
			textPressedColor = Color.clear;

			positionIsConfigured = false;
			anchor = Vector2.zero;
			pivot = Vector2.zero;
			position = Vector2.zero;
			size = Vector2.zero;

			imagePositionIsConfigured = false;
			imageAnchor = Vector2.zero;
			imagePivot = Vector2.zero;
			imagePosition = Vector2.zero;
			imageSize = Vector2.zero;

			textPositionIsConfigured = false;
			textAnchor = Vector2.zero;
			textPivot = Vector2.zero;
			textPosition = Vector2.zero;
			textSize = Vector2.zero;
		}
		
		/// <summary>
		/// Writes every field, including the unset values, under name plus suffix. After Import
		/// copies the dictionary into prefs, LoadFromObscuredPrefs with the same name reads them
		/// back; with name KEY_BUTTON_PLAY the label goes under CONFIGURATION_BUTTON_PLAY_TEXT.
		/// </summary>
		public void Save(string name, Dictionary dictionary)
		{
			dictionary.SetBool(name + KEY_IS_CONFIGURED, isConfigured);
			dictionary.SetString(name + KEY_TEXT, text);
			
			dictionary.SetBool(name + KEY_IS_ENABLED, isEnabled);
			dictionary.SetBool(name + KEY_IMAGE_IS_VISIBLE, imageIsVisible);
			dictionary.SetBool(name + KEY_IMAGE_IS_SELECTABLE, imageIsSelectable);
			dictionary.SetBool(name + KEY_TEXT_IS_SELECTABLE, textIsSelectable);
			
			dictionary.SetBool(name + KEY_COLOR_IS_CONFIGURED, colorIsConfigured);
			dictionary.SetColor(name + KEY_IMAGE_NORMAL_COLOR, imageNormalColor);
			dictionary.SetColor(name + KEY_IMAGE_PRESSED_COLOR, imagePressedColor);
			dictionary.SetColor(name + KEY_TEXT_NORMAL_COLOR, textNormalColor);
			dictionary.SetColor(name + KEY_TEXT_PRESSED_COLOR, textPressedColor);

			dictionary.SetBool(name + KEY_POSITION_IS_CONFIGURED, positionIsConfigured);
			dictionary.SetVector2(name + KEY_ANCHOR, anchor);
			dictionary.SetVector2(name + KEY_PIVOT, pivot);
			dictionary.SetVector2(name + KEY_POSITION, position);
			dictionary.SetVector2(name + KEY_SIZE, size);
			
			dictionary.SetBool(name + KEY_IMAGE_POSITION_IS_CONFIGURED, imagePositionIsConfigured);
			dictionary.SetVector2(name + KEY_IMAGE_ANCHOR, imageAnchor);
			dictionary.SetVector2(name + KEY_IMAGE_PIVOT, imagePivot);
			dictionary.SetVector2(name + KEY_IMAGE_POSITION, imagePosition);
			dictionary.SetVector2(name + KEY_IMAGE_SIZE, imageSize);
			
			dictionary.SetBool(name + KEY_TEXT_POSITION_IS_CONFIGURED, textPositionIsConfigured);
			dictionary.SetVector2(name + KEY_TEXT_ANCHOR, textAnchor);
			dictionary.SetVector2(name + KEY_TEXT_PIVOT, textPivot);
			dictionary.SetVector2(name + KEY_TEXT_POSITION, textPosition);
			dictionary.SetVector2(name + KEY_TEXT_SIZE, textSize);
		}

		/// <summary>
		/// Overlays only keys that exist and keeps the current values for the rest. Colors and
		/// vectors are read with GetColor and GetVector2, matching the types Save puts in the
		/// dictionary.
		/// </summary>
		public void LoadFromObscuredPrefs(string name)
		{
			string key = string.Empty;
			
			key = name + KEY_IS_CONFIGURED;
			if(ObscuredPrefs.HasKey(key))
			{
				isConfigured = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_TEXT;
			if(ObscuredPrefs.HasKey(key))
			{
				text = ObscuredPrefs.GetString(key);
			}
			
			key = name + KEY_IS_ENABLED;
			if(ObscuredPrefs.HasKey(key))
			{
				isEnabled = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_IMAGE_IS_VISIBLE;
			if(ObscuredPrefs.HasKey(key))
			{
				imageIsVisible = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_IMAGE_IS_SELECTABLE;
			if(ObscuredPrefs.HasKey(key))
			{
				imageIsSelectable = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_TEXT_IS_SELECTABLE;
			if(ObscuredPrefs.HasKey(key))
			{
				textIsSelectable = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_COLOR_IS_CONFIGURED;
			if(ObscuredPrefs.HasKey(key))
			{
				colorIsConfigured = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_IMAGE_NORMAL_COLOR;
			if(ObscuredPrefs.HasKey(key))
			{
				imageNormalColor = ObscuredPrefs.GetColor(key);
			}
			
			key = name + KEY_IMAGE_PRESSED_COLOR;
			if(ObscuredPrefs.HasKey(key))
			{
				imagePressedColor = ObscuredPrefs.GetColor(key);
			}
			
			key = name + KEY_TEXT_NORMAL_COLOR;
			if(ObscuredPrefs.HasKey(key))
			{
				textNormalColor = ObscuredPrefs.GetColor(key);
			}
			
			key = name + KEY_TEXT_PRESSED_COLOR;
			if(ObscuredPrefs.HasKey(key))
			{
				textPressedColor = ObscuredPrefs.GetColor(key);
			}
			
			key = name + KEY_POSITION_IS_CONFIGURED;
			if(ObscuredPrefs.HasKey(key))
			{
				positionIsConfigured = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_ANCHOR;
			if(ObscuredPrefs.HasKey(key))
			{
				anchor = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_PIVOT;
			if(ObscuredPrefs.HasKey(key))
			{
				pivot = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_POSITION;
			if(ObscuredPrefs.HasKey(key))
			{
				position = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_SIZE;
			if(ObscuredPrefs.HasKey(key))
			{
				size = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_IMAGE_POSITION_IS_CONFIGURED;
			if(ObscuredPrefs.HasKey(key))
			{
				imagePositionIsConfigured = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_IMAGE_ANCHOR;
			if(ObscuredPrefs.HasKey(key))
			{
				imageAnchor = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_IMAGE_PIVOT;
			if(ObscuredPrefs.HasKey(key))
			{
				imagePivot = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_IMAGE_POSITION;
			if(ObscuredPrefs.HasKey(key))
			{
				imagePosition = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_IMAGE_SIZE;
			if(ObscuredPrefs.HasKey(key))
			{
				imageSize = ObscuredPrefs.GetVector2(key);
			}

			key = name + KEY_TEXT_POSITION_IS_CONFIGURED;
			if(ObscuredPrefs.HasKey(key))
			{
				textPositionIsConfigured = ObscuredPrefs.GetBool(key);
			}
			
			key = name + KEY_TEXT_ANCHOR;
			if(ObscuredPrefs.HasKey(key))
			{
				textAnchor = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_TEXT_PIVOT;
			if(ObscuredPrefs.HasKey(key))
			{
				textPivot = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_TEXT_POSITION;
			if(ObscuredPrefs.HasKey(key))
			{
				textPosition = ObscuredPrefs.GetVector2(key);
			}
			
			key = name + KEY_TEXT_SIZE;
			if(ObscuredPrefs.HasKey(key))
			{
				textSize = ObscuredPrefs.GetVector2(key);
			}
		}
		
		/// <summary>
		/// A null argument is logged and stops the call before any change. When the button is
		/// configured, a non-empty label replaces the text, isEnabled activates or deactivates the
		/// button's GameObject, and imageIsVisible toggles the image. Colors and the three layout
		/// groups are then applied according to their flags.
		/// </summary>
		public void Apply(UnityEngine.UI.Button button, Image image, Text text)
		{
			if(button == null)
			{
				Debug.LogError("button == null");
				return;
			}
			
			if(image == null)
			{
				Debug.LogError("image == null");
				return;
			}
			
			if(text == null)
			{
				Debug.LogError("text == null");
				return;
			}
			
			if(isConfigured)
			{
				if(this.text != null && this.text.Length > 0)
				{
					text.text = this.text;
				}
				
				button.gameObject.SetActive(isEnabled);
				image.enabled = imageIsVisible;
				
				if(colorIsConfigured)
				{
					// ColorBlock is a struct, so edits to this copy take effect only when it is
					// assigned back to button.colors.
					ColorBlock colorBlock = button.colors;

					// When the image is the selectable target, its normal and pressed tints go
					// into the color block and the label gets its plain normal color.
					if(imageIsSelectable)
					{
						button.targetGraphic = image;

						if(imageNormalColor != Color.clear)
						{
							colorBlock.normalColor = imageNormalColor;
						}

						if(imagePressedColor != Color.clear)
						{
							colorBlock.pressedColor = imagePressedColor;
						}

						// Highlighted is set to match normal, so hovering shows no separate tint.
						colorBlock.highlightedColor = colorBlock.normalColor;

						button.colors = colorBlock;

						if(textNormalColor != Color.clear)
						{
							text.color = textNormalColor;
						}

					}
					else
					{
						// The image is not the transition target, so it gets a fixed color instead
						// of a tint.
						if(imageNormalColor != Color.clear)
						{
							image.color = imageNormalColor;
						}
					}
					
					// If text is selectable it becomes targetGraphic, replacing the image when
					// both flags are set. The color block still carries any image colors written
					// above unless text colors overwrite them, and the image then gets its fixed
					// normal color.
					if(textIsSelectable)
					{				
						button.targetGraphic = text;

						if(textNormalColor != Color.clear)
						{
							colorBlock.normalColor = textNormalColor;
						}
						
						if(textPressedColor != Color.clear)
						{
							colorBlock.pressedColor = textPressedColor;
						}

						colorBlock.highlightedColor = colorBlock.normalColor;

						button.colors = colorBlock;

						if(imageNormalColor != Color.clear)
						{
							image.color = imageNormalColor;
						}
					}
					else
					{
						// The label is not selectable, so it only gets a fixed color.
						if(textNormalColor != Color.clear)
						{
							text.color = textNormalColor;
						}
					}
				}
				
				
				// Applies layout to the button's own RectTransform. The anchor sets anchorMin and
				// anchorMax to one point, and size is applied per axis relative to the current
				// anchors, so the anchor must be set before the size, as done here.
				if(positionIsConfigured)
				{
					RectTransform transform = button.gameObject.GetComponent<RectTransform>();

					// For example, anchor (0.5, 1) pins the button to the top centre, while (0, 0)
					// is skipped as unset.
					if(anchor != Vector2.zero)
					{
						transform.anchorMin = anchor;
						transform.anchorMax = anchor;
					}

					if(pivot != Vector2.zero)
					{
						transform.pivot = pivot;
					}

					if(position != Vector2.zero)
					{
						transform.anchoredPosition = position;
					}

					// A size with one zero axis still applies both axes, setting that axis to 0;
					// only a fully zero size is skipped.
					if(size != Vector2.zero)
					{
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
					}
				}

				// Same rules as above, applied to the image's RectTransform.
				if(imagePositionIsConfigured)
				{
					RectTransform transform = image.gameObject.GetComponent<RectTransform>();
					
					if(imageAnchor != Vector2.zero)
					{
						transform.anchorMin = imageAnchor;
						transform.anchorMax = imageAnchor;
					}
					
					if(imagePivot != Vector2.zero)
					{
						transform.pivot = imagePivot;
					}
					
					if(imagePosition != Vector2.zero)
					{
						transform.anchoredPosition = imagePosition;
					}
					
					if(imageSize != Vector2.zero)
					{
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageSize.x);
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, imageSize.y);
					}
				}
				
				// Same rules as above, applied to the label's RectTransform.
				if(textPositionIsConfigured)
				{
					RectTransform transform = text.gameObject.GetComponent<RectTransform>();
					
					if(textAnchor != Vector2.zero)
					{
						transform.anchorMin = textAnchor;
						transform.anchorMax = textAnchor;
					}
					
					if(textPivot != Vector2.zero)
					{
						transform.pivot = textPivot;
					}
					
					if(textPosition != Vector2.zero)
					{
						transform.anchoredPosition = textPosition;
					}
					
					if(textSize != Vector2.zero)
					{
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textSize.x);
						transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textSize.y);
					}
				}
			}
		}
	}
}
