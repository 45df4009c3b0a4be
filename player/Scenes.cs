// The scenes of the game, built in code with the objects, components and public fields the scripts
// need, as the engine would load them from the scene files.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Each Build method creates one scene's objects and wires the scripts' public fields by hand.
	/// Register maps scene names to these methods, so Engine.LoadScene("Load") runs BuildLoad.
	/// </summary>
	public static class Scenes
	{
		/// <summary>The config host Load fetches from (Load's host and split URL).</summary>
		public static string ConfigHost = "http://127.0.0.1:8089/";

		public static void Register()
		{
			// Program loads "Load" first. The other two are reached by name through
			// Engine.LoadScene.
			Engine.RegisterScene("Load", BuildLoad);
			Engine.RegisterScene("Menu", BuildMenu);
			Engine.RegisterScene("Game", BuildGame);
		}

		static Camera MainCamera()
		{
			GameObject go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			// Placed at z -10, facing the objects at z 0, and cleared to solid black each frame.
			go.transform.position = new Vector3(0, 0, -10);
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = Color.black;
			return camera;
		}

		static Transform Canvas(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			CanvasScaler scaler = go.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			// The scaler works against a 640 by 1136 reference, so every anchoredPosition passed
			// to Ui below is in those reference units.
			scaler.referenceResolution = new Vector2(640, 1136);
			return go.transform;
		}

		static T Ui<T>(Transform parent, string name, Vector2 position) where T : Component
		{
			GameObject go = new GameObject(name);
			// The object is parented first and given a CanvasRenderer before T is added.
			go.transform.parent = parent;
			go.AddComponent<CanvasRenderer>();
			T component = go.AddComponent<T>();
			((RectTransform)go.transform).anchoredPosition = position;
			return component;
		}

		static Text Label(Transform parent, string name, string text, Vector2 position)
		{
			Text label = Ui<Text>(parent, name, position);
			label.text = text;
			return label;
		}

		static Button Button(Transform parent, string name, string text, Vector2 position, out Image image, out Text label, UnityEngine.Events.UnityAction onClick)
		{
			// The button gets a child Image, which becomes its targetGraphic, and a child label,
			// both centred on it. The out parameters let callers store that image and label
			// straight into the script's fields.
			Button button = Ui<Button>(parent, name, position);
			image = Ui<Image>(button.transform, name + " Image", Vector2.zero);
			label = Label(button.transform, name + " Text", text, Vector2.zero);
			button.targetGraphic = image;
			button.onClick.AddListener(onClick);
			return button;
		}

		public static void BuildLoad()
		{
			MainCamera();
			Transform canvas = Canvas("Canvas");
			Image background = Ui<Image>(canvas, "Background", Vector2.zero);
			background.color = Color.black;

			GameObject go = new GameObject("Load");
			Load load = go.AddComponent<Load>();
			// Load gets the black background image and two logo labels placed 60 units above and
			// below the centre.
			load.backgroundImage = background;
			load.logoTextTop = Label(canvas, "Logo Top", "Logo (top)", new Vector2(0, 60));
			load.logoTextBottom = Label(canvas, "Logo Bottom", "Logo (bottom)", new Vector2(0, -60));
			load.host = ConfigHost;
			// The "{0}" placeholder is kept in the text for Load. With the default host, this
			// gives the host followed by "Slices/{0}/Configuration/Split.cfg".
			load.splitUrl = ConfigHost + "Slices/{0}/Configuration/Split.cfg";
		}

		public static void BuildMenu()
		{
			MainCamera();
			Transform canvas = Canvas("Canvas");
			GameObject go = new GameObject("Home");
			go.AddComponent<AudioSource>();
			Home home = go.AddComponent<Home>();

			home.backgroundImage = Ui<Image>(canvas, "Background", Vector2.zero);
			home.backgroundImage.color = Color.black;
			// Home Panel is an Image on the canvas. Every other Home control except the background
			// is created under it, so they move with it.
			Transform panel = Ui<Image>(canvas, "Home Panel", Vector2.zero).transform;
			home.homePanel = panel.gameObject;
			home.versionText = Label(panel, "Version", string.Empty, new Vector2(0, 540));

			// The logo and the scoreboard share the position (0, 250). The Best Score and Game
			// Over labels inside the scoreboard also share one spot.
			home.logo = Ui<Image>(panel, "Logo", new Vector2(0, 250)).gameObject;
			home.logoTextTop = Label(home.logo.transform, "Logo Top", "Logo (top)", new Vector2(0, 60));
			home.logoTextBottom = Label(home.logo.transform, "Logo Bottom", "Logo (bottom)", new Vector2(0, -60));

			home.scoreboard = Ui<Image>(panel, "Scoreboard", new Vector2(0, 250)).gameObject;
			Transform scoreboard = home.scoreboard.transform;
			home.bestScoreText = Label(scoreboard, "Best Score", "New best!", new Vector2(0, 150));
			home.gameOverText = Label(scoreboard, "Game Over", "Game over", new Vector2(0, 150));
			home.scoreLabelText = Label(scoreboard, "Score Label", "Score", new Vector2(-100, 60));
			home.scoreText = Label(scoreboard, "Score", "0", new Vector2(-100, 0));
			home.bestLabelText = Label(scoreboard, "Best Label", "Best", new Vector2(100, 60));
			home.bestText = Label(scoreboard, "Best", "0", new Vector2(100, 0));
			// The scoreboard's Play button calls the same OnPlayButtonClicked handler as the main
			// play button.
			home.scoreboardButton = Button(scoreboard, "scoreboard", "Play", new Vector2(-100, -120), out home.scoreboardButtonImage, out home.scoreboardButtonText, home.OnPlayButtonClicked);
			home.scoreboardShareButton = Button(scoreboard, "scoreboardShare", string.Empty, new Vector2(100, -120), out home.scoreboardShareButtonImage, out home.scoreboardShareButtonText, home.OnShareIconClicked);
			// The Android image is the share button's own Image. The Android mask and Apple icon
			// are extra child images laid over it at the centre. The main share button at 321 is
			// built the same way.
			home.scoreboardShareButtonImageAndroid = home.scoreboardShareButtonImage;
			home.scoreboardShareButtonImageAndroidMask = Ui<Image>(home.scoreboardShareButton.transform, "Android Mask", Vector2.zero);
			home.scoreboardShareButtonImageApple = Ui<Image>(home.scoreboardShareButton.transform, "Apple Icon", Vector2.zero);

			home.playButton = Button(panel, "play", "Play", new Vector2(0, -100), out home.playButtonImage, out home.playButtonText, home.OnPlayButtonClicked);
			home.shareButtonWithText = Button(panel, "shareWithText", "Share", new Vector2(0, -220), out home.shareButtonWithTextImage, out home.shareButtonWithTextText, home.OnShareButtonClicked);
			home.shareButton = Button(panel, "share", string.Empty, new Vector2(200, -220), out home.shareButtonImage, out home.shareButtonText, home.OnShareIconClicked);
			home.shareButtonImageAndroid = home.shareButtonImage;
			home.shareButtonImageAndroidMask = Ui<Image>(home.shareButton.transform, "Android Mask", Vector2.zero);
			home.shareButtonImageApple = Ui<Image>(home.shareButton.transform, "Apple Icon", Vector2.zero);
			// The bottom row has four buttons at x = -192, -64, 64 and 192, 128 units apart at y
			// -446. Restore sits below Remove Ads at y -520.
			home.rateButton = Button(panel, "rate", "Rate", new Vector2(-192, -446), out home.rateButtonImage, out home.rateButtonText, home.OnRateButtonClicked);
			home.leaderboardButton = Button(panel, "leaderboard", "Leaderboard", new Vector2(-64, -446), out home.leaderboardButtonImage, out home.leaderboardButtonText, home.OnLeaderboardButtonClicked);
			// The mute button has an empty label. Its speaker image is a separate child stored in
			// speakerImage.
			home.muteButton = Button(panel, "mute", string.Empty, new Vector2(64, -446), out home.muteButtonImage, out home.muteButtonText, home.OnMuteButtonClicked);
			home.speakerImage = Ui<Image>(home.muteButton.transform, "Speaker", Vector2.zero);
			home.removeAdsButton = Button(panel, "removeAds", "Remove Ads", new Vector2(192, -446), out home.removeAdsButtonImage, out home.removeAdsButtonText, home.OnRemoveAdsButtonClicked);
			home.refreshIapButton = Button(panel, "refreshIap", "Restore", new Vector2(192, -520), out home.refreshIapButtonImage, out home.refreshIapButtonText, home.OnIapButtonClicked);
		}

		public static void BuildGame()
		{
			Camera camera = MainCamera();
			// The game camera carries Shake and Follow. Follow's target is set to the hero further
			// down.
			camera.gameObject.AddComponent<Shake>();
			Follow follow = camera.gameObject.AddComponent<Follow>();

			GameObject go = new GameObject("Hero");
			go.AddComponent<MeshRenderer>();
			// The hero has a kinematic body and a trigger collider, so the physics engine does not
			// move it on collision.
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<BoxCollider2D>().isTrigger = true;
			go.AddComponent<AudioSource>();
			Hero hero = go.AddComponent<Hero>();
			hero.direction = new Vector2(1, 0);
			hero.physicsMaterial2D = new PhysicsMaterial2D();
			// Each clip is created with zero samples, one channel at 44100 Hz, not streamed, and
			// keeps the name of the field it fills.
			hero.perfectClip = AudioClip.Create("Perfect", 0, 1, 44100, false);
			hero.sliceClip = AudioClip.Create("Slice", 0, 1, 44100, false);
			hero.thudClip = AudioClip.Create("Thud", 0, 1, 44100, false);
			hero.bounceClip = AudioClip.Create("Bounce", 0, 1, 44100, false);
			hero.changeDirectionClip = AudioClip.Create("Change Direction", 0, 1, 44100, false);
			follow.target = hero;

			// RoomBuilder gets a newly constructed Font for its font field.
			new GameObject("Room Builder").AddComponent<RoomBuilder>().font = new Font();
		}
	}
}
