/*
 * Runs the home and game-over menu screen. Awake chooses which platform's share icon stays visible
 * and points both share buttons at it. Start then applies the configured button styles, colors and
 * texts, and chooses between the logo view and the scoreboard view. It also restores the saved
 * mute setting and hides or moves buttons on Android. After that, Update refreshes the ad layout
 * and the scores about once per real-time second. The public parameterless handlers play this
 * object's AudioSource click and pass each action to singletons for sharing, rating, analytics,
 * leaderboards and purchases. Mute state is kept in the mute field and the ObscuredPrefs key
 * "MUTE", and the mute button shows it by swapping its normal and pressed colors.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Home : MonoBehaviour
{
	public GameObject homePanel;
	/// <summary>
	/// Cached in Awake so that MakeAdAjustments, which runs every second, does not look up the
	/// component each time.
	/// </summary>
	private RectTransform homePanelRectTransform;
	public Text versionText;
	public GameObject logo;
	public Text logoTextTop;
	public Text logoTextBottom;
	public Image backgroundImage;
	public Text bestScoreText;
	public Text gameOverText;
	public Text scoreLabelText;
	public Text scoreText;
	public Text bestLabelText;
	public Text bestText;
	public Button playButton;
	public Image playButtonImage;
	public Text playButtonText;
	public Button rateButton;
	public Image rateButtonImage;
	public Text rateButtonText;
	public Button leaderboardButton;
	public Image leaderboardButtonImage;
	public Text leaderboardButtonText;
	public Button shareButton;
	public Image shareButtonImage;
	public Image shareButtonImageAndroid;
	/// <summary>
	/// The Android icon has a separate mask image, which is hidden along with the icon whenever the
	/// Apple icon is chosen.
	/// </summary>
	public Image shareButtonImageAndroidMask;
	public Image shareButtonImageApple;
	public Text shareButtonText;
	public Button shareButtonWithText;
	public Image shareButtonWithTextImage;
	public Text shareButtonWithTextText;
	public Button muteButton;
	public Image muteButtonImage;
	public Text muteButtonText;
	public Image speakerImage;
	public Button removeAdsButton;
	public Image removeAdsButtonImage;
	public Text removeAdsButtonText;
	public Button refreshIapButton;
	public Image refreshIapButtonImage;
	public Text refreshIapButtonText;
	public GameObject scoreboard;
	public Button scoreboardButton;
	public Image scoreboardButtonImage;
	public Text scoreboardButtonText;
	public Button scoreboardShareButton;
	public Image scoreboardShareButtonImage;
	public Image scoreboardShareButtonImageAndroid;
	public Image scoreboardShareButtonImageAndroidMask;
	public Image scoreboardShareButtonImageApple;
	public Text scoreboardShareButtonText;

	/// <summary>
	/// False until Start reads a saved "MUTE" value. Every toggle in OnMuteButtonClicked writes it
	/// back.
	/// </summary>
	private bool mute = false;
	/// <summary>
	/// Real-time stamp of the last refresh in Update. Starting at zero, the first refresh happens
	/// once realtimeSinceStartup passes one second.
	/// </summary>
	private float updateTime = 0;
	/// <summary>
	/// Copy of the remove-ads colors taken in Start, before any press swaps them. MakeAdAjustments
	/// restores it while ads stay enabled.
	/// </summary>
	private ColorBlock removeAdsButtonColorBlock;
	
	void Awake()
	{
		homePanelRectTransform = homePanel.GetComponent<RectTransform>();
		
		// In the editor neither device branch below matches, so a coin flip picks one platform's
		// icons and either layout can appear from run to run.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			if(Random.value > 0.5f)
			{
				shareButtonImage = shareButtonImageAndroid;
				shareButtonImageApple.gameObject.SetActive(false);
				scoreboardShareButtonImage = scoreboardShareButtonImageAndroid;
				scoreboardShareButtonImageApple.gameObject.SetActive(false);
			}
			else
			{
				shareButtonImage = shareButtonImageApple;
				shareButtonImageAndroid.gameObject.SetActive(false);
				shareButtonImageAndroidMask.gameObject.SetActive(false);
				scoreboardShareButtonImage = scoreboardShareButtonImageApple;
				scoreboardShareButtonImageAndroid.gameObject.SetActive(false);
				scoreboardShareButtonImageAndroidMask.gameObject.SetActive(false);
			}
		}		
		
		// Only the chosen platform's icon stays active; the other icon, and the Android mask when
		// Apple is chosen, are deactivated.
		if(Application.platform == RuntimePlatform.Android)
		{
			shareButtonImage = shareButtonImageAndroid;
			shareButtonImageApple.gameObject.SetActive(false);
			scoreboardShareButtonImage = scoreboardShareButtonImageAndroid;
			scoreboardShareButtonImageApple.gameObject.SetActive(false);
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			shareButtonImage = shareButtonImageApple;
			shareButtonImageAndroid.gameObject.SetActive(false);
			shareButtonImageAndroidMask.gameObject.SetActive(false);
			scoreboardShareButtonImage = scoreboardShareButtonImageApple;
			scoreboardShareButtonImageAndroid.gameObject.SetActive(false);
			scoreboardShareButtonImageAndroidMask.gameObject.SetActive(false);
		}
		
		// Press tinting must act on the visible icon. On a platform that matches no branch above,
		// the inspector-assigned images remain the target.
		shareButton.targetGraphic = shareButtonImage;
		scoreboardShareButton.targetGraphic = scoreboardShareButtonImage;
	}

	// Use this for initialization
	void Start ()
	{
		// Joins the configured version with the split-test name and segment. Each of these shows
		// "None" when unset, so the text reads like "1.2.None.None".
		versionText.text = Singleton<Configuration>.Instance.Version + "." + SplitTest.TestName + "." + SplitTest.TestSegment;
	
		// Awake has already run, so shareButtonImage is the platform icon chosen there when the
		// configured style is applied.
		Singleton<Configuration>.Instance.PlayButton.Apply(playButton, playButtonImage, playButtonText);
		Singleton<Configuration>.Instance.RateButton.Apply(rateButton, rateButtonImage, rateButtonText);
		Singleton<Configuration>.Instance.LeaderboardButton.Apply(leaderboardButton, leaderboardButtonImage, leaderboardButtonText);
		Singleton<Configuration>.Instance.ShareButton.Apply(shareButton, shareButtonImage, shareButtonText);
		Singleton<Configuration>.Instance.ShareButtonWithText.Apply(shareButtonWithText, shareButtonWithTextImage, shareButtonWithTextText);
		Singleton<Configuration>.Instance.MuteButton.Apply(muteButton, muteButtonImage, muteButtonText);
		Singleton<Configuration>.Instance.RemoveAdsButton.Apply(removeAdsButton, removeAdsButtonImage, removeAdsButtonText);
		Singleton<Configuration>.Instance.RefreshIapButton.Apply(refreshIapButton, refreshIapButtonImage, refreshIapButtonText);
		Singleton<Configuration>.Instance.ScoreboardButton.Apply(scoreboardButton, scoreboardButtonImage, scoreboardButtonText);
		Singleton<Configuration>.Instance.ScoreboardShareButton.Apply(scoreboardShareButton, scoreboardShareButtonImage, scoreboardShareButtonText);
				
		// Color.clear means "not configured", so the inspector color is kept. In the same way, the
		// empty-string checks below keep the scene's text.
		if(Singleton<Configuration>.Instance.LogoColor != Color.clear)
		{
			logoTextTop.color = Singleton<Configuration>.Instance.LogoColor;
			logoTextBottom.color = Singleton<Configuration>.Instance.LogoColor;
		}
		
		if(Singleton<Configuration>.Instance.SpeakerIconcolor != Color.clear)
		{
			speakerImage.color = Singleton<Configuration>.Instance.SpeakerIconcolor;
		}
		
		if(Singleton<Configuration>.Instance.BackgroundColor != Color.clear)
		{
			backgroundImage.color = Singleton<Configuration>.Instance.BackgroundColor;
		}
		
		if(!string.IsNullOrEmpty(Singleton<Configuration>.Instance.BestScoreText))
		{
			bestScoreText.text = Singleton<Configuration>.Instance.BestScoreText;
		}
		
		if(Singleton<Configuration>.Instance.BestScoreColor != Color.clear)
		{
			bestScoreText.color = Singleton<Configuration>.Instance.BestScoreColor;
		}
		
		if(!string.IsNullOrEmpty(Singleton<Configuration>.Instance.GameOverText))
		{
			gameOverText.text = Singleton<Configuration>.Instance.GameOverText;
		}
		
		if(Singleton<Configuration>.Instance.GameOverColor != Color.clear)
		{
			gameOverText.color = Singleton<Configuration>.Instance.GameOverColor;
		}
		
		if(!string.IsNullOrEmpty(Singleton<Configuration>.Instance.ScoreLabelText))
		{
			scoreLabelText.text = Singleton<Configuration>.Instance.ScoreLabelText;
		}
		
		if(Singleton<Configuration>.Instance.ScoreLabelColor != Color.clear)
		{
			scoreLabelText.color = Singleton<Configuration>.Instance.ScoreLabelColor;
		}
		
		if(!string.IsNullOrEmpty(Singleton<Configuration>.Instance.BestLabelText))
		{
			bestLabelText.text = Singleton<Configuration>.Instance.BestLabelText;
		}
		
		if(Singleton<Configuration>.Instance.BestLabelColor != Color.clear)
		{
			bestLabelText.color = Singleton<Configuration>.Instance.BestLabelColor;
		}
		
		// When the scoreboard is shown, a score equal to the best shows the best-score banner
		// instead of the game-over text. For example, score 12 with best 12 shows the banner, and
		// score 8 with best 12 shows game over.
		if(Singleton<Leaderboards>.Instance.DisplayScoreboard)
		{
			logo.SetActive(false);
			scoreboard.SetActive(true);
						
			scoreText.text = Singleton<Leaderboards>.Instance.Score.ToString();
			bestText.text = Singleton<Leaderboards>.Instance.Best.ToString();
			
			if(Singleton<Leaderboards>.Instance.Score == Singleton<Leaderboards>.Instance.Best)
			{
				bestScoreText.gameObject.SetActive(true);
				gameOverText.gameObject.SetActive(false);
			}
			else
			{
				bestScoreText.gameObject.SetActive(false);
				gameOverText.gameObject.SetActive(true);
			}
		}
		else
		{
			logo.SetActive(true);
			scoreboard.SetActive(false);
		}

		// With a best score of 0 there is nothing to share, so both share buttons are hidden.
		if(Singleton<Leaderboards>.Instance.Best == 0)
		{
			shareButton.gameObject.SetActive(false);
			shareButtonWithText.gameObject.SetActive(false);
		}

		// Captured before any press can swap the colors, so it holds the unpressed look.
		removeAdsButtonColorBlock = removeAdsButton.colors;
		
		if(ObscuredPrefs.HasKey("MUTE"))
		{
			mute = ObscuredPrefs.GetBool("MUTE");
		}
		
		// The muted look is the same normal/pressed swap that OnMuteButtonClicked makes, so a
		// restored mute matches a toggled one. Highlighted follows the new normal color.
		if(mute)
		{
			ColorBlock colorBlock = muteButton.colors;
			colorBlock.pressedColor = muteButton.colors.normalColor;
			colorBlock.normalColor = muteButton.colors.pressedColor;
			colorBlock.highlightedColor = colorBlock.normalColor;
			muteButton.colors = colorBlock;
		}
		
		// Only this object's AudioSource is muted, and it is the one the click handlers play.
		GetComponent<AudioSource>().mute = mute;
		
		// On Android, the leaderboard and purchase buttons are hidden. The mute and rate buttons
		// move to fixed anchored positions unless the configuration already positions them.
		if(Application.platform == RuntimePlatform.Android)
		{
			leaderboardButton.gameObject.SetActive(false);
			removeAdsButton.gameObject.SetActive(false);
			refreshIapButton.gameObject.SetActive(false);

			if(!Singleton<Configuration>.Instance.MuteButton.positionIsConfigured)
			{
				Vector2 position = muteButton.GetComponent<RectTransform>().anchoredPosition;
				position.x = 64;
				position.y = -446;
				muteButton.GetComponent<RectTransform>().anchoredPosition = position;
			}
			
			if(!Singleton<Configuration>.Instance.RateButton.positionIsConfigured)
			{
				Vector2 position = rateButton.GetComponent<RectTransform>().anchoredPosition;
				position.x = -64;
				position.y = -446;
				rateButton.GetComponent<RectTransform>().anchoredPosition = position;
			}
		}
		
		// Called here so the layout is right on the first frame, rather than after Update's
		// one-second wait.
		MakeAdAjustments();
	}
	
	void Update()
	{
		// realtimeSinceStartup ignores Time.timeScale, so the refresh keeps its one-second pace
		// even while the game's time scale is changed.
		if(Time.realtimeSinceStartup > updateTime + 1)
		{
			updateTime = Time.realtimeSinceStartup;
			
			MakeAdAjustments();
			
			scoreText.text = Singleton<Leaderboards>.Instance.Score.ToString();
			bestText.text = Singleton<Leaderboards>.Instance.Best.ToString();
		}
	}
	
	/// <summary>
	/// With ads enabled, the panel shrinks by the ad height and moves up by half of it, converted
	/// to reference pixels. For example, a 100-pixel ad gives a size change of -100 and an offset
	/// of +50 before conversion, which keeps the panel centred above the ad. With ads disabled, the
	/// panel is reset to full size and both purchase buttons are hidden.
	/// </summary>
	private void MakeAdAjustments()
	{
		if(Singleton<MobileAds>.Instance.Enabled)
		{
			homePanelRectTransform.sizeDelta = Singleton<Configuration>.Instance.ActualPixelsToReferencePixels(0, -Singleton<MobileAds>.Instance.AdPixels.y);
			homePanelRectTransform.anchoredPosition = Singleton<Configuration>.Instance.ActualPixelsToReferencePixels(0, Singleton<MobileAds>.Instance.AdPixels.y / 2);
			// Resetting on each call means the pressed look from OnRemoveAdsButtonClicked lasts at
			// most about a second while ads remain enabled.
			removeAdsButton.colors = removeAdsButtonColorBlock;
		}
		else
		{
			homePanelRectTransform.sizeDelta = Vector2.zero;
			homePanelRectTransform.anchoredPosition = Vector2.zero;
			
			removeAdsButton.gameObject.SetActive(false);
			refreshIapButton.gameObject.SetActive(false);
		}
	}
	
	public void OnPlayButtonClicked()
	{
		GetComponent<AudioSource>().Play();
		
		// Only the normal color takes the pressed color, so the button keeps looking pressed while
		// the "Game" scene loads.
		ColorBlock colorBlock = playButton.colors;
			
		colorBlock.normalColor = playButton.colors.pressedColor;
		playButton.colors = colorBlock;
		
		Application.LoadLevel("Game");
	}
	
	public void OnRateButtonClicked()
	{
		GetComponent<AudioSource>().Play();
		
		Singleton<Social>.Instance.Rate();
	}
	
	public void OnShareIconClicked()
	{
		GetComponent<AudioSource>().Play();
		
		Debug.Log("Share icon clicked");
		
		// The flag separates the icon entry point (false) from the text button (true) in
		// analytics.
		Singleton<Analytics>.Instance.TrackShare(false);
		Singleton<Social>.Instance.Share();
	}
	
	public void OnShareButtonClicked()
	{
		GetComponent<AudioSource>().Play();
		
		Debug.Log("Share button clicked");
		
		Singleton<Analytics>.Instance.TrackShare(true);
		Singleton<Social>.Instance.Share();
	}
	
	public void OnLeaderboardButtonClicked()
	{
		GetComponent<AudioSource>().Play();
		
		Debug.Log("Leaderboard clicked");
		
		Singleton<Analytics>.Instance.TrackLeaderboardView();
		
		Singleton<Leaderboards>.Instance.ShowLeaderboard();
	}
	
	public void OnMuteButtonClicked()
	{
		// The click plays only when the sound is currently muted. The source is unmuted right
		// after, so the click is heard when unmuting, and muting stays silent.
		if(mute)
		{
			GetComponent<AudioSource>().Play();
		}
		
		mute = !mute;
		
		GetComponent<AudioSource>().mute = mute;
		
		// Each toggle swaps normal and pressed, so two toggles bring back the original colors.
		ColorBlock colorBlock = muteButton.colors;
		colorBlock.pressedColor = muteButton.colors.normalColor;
		colorBlock.normalColor = muteButton.colors.pressedColor;
		colorBlock.highlightedColor = colorBlock.normalColor;
		muteButton.colors = colorBlock;
		
		ObscuredPrefs.SetBool("MUTE", mute);
	}
	
	public void OnRemoveAdsButtonClicked()
	{
		// Does nothing once ads are disabled. Otherwise it shows the pressed look and starts the
		// purchase.
		if(Singleton<MobileAds>.Instance.Enabled)
		{
			ColorBlock colorBlock = removeAdsButton.colors;
			colorBlock.pressedColor = removeAdsButton.colors.normalColor;
			colorBlock.normalColor = removeAdsButton.colors.pressedColor;
			colorBlock.highlightedColor = colorBlock.normalColor;
			removeAdsButton.colors = colorBlock;
			
			Singleton<InAppPurchases>.Instance.BuyRemoveAds();
		}
	}
	
	public void OnIapButtonClicked()
	{
		// Unlike the other handlers, this one plays no click sound.
		Singleton<InAppPurchases>.Instance.Restore();
	}
}
