/*
 * Tests of play in the Game scene. Play starts the game on Android with the given configuration
 * and presses Play, and ReachTurn waits until the hero is in a turning room. Frame and Place build
 * a door frame and position the hero, so the tests can call OnTriggerEnter2D directly by
 * reflection. Engine.Step(true) then Engine.Step(false) serve as a press and release, with an
 * optional screen point for drags.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// Configuration is single-quoted JSON that Game.Json turns into typed values, and the default
	/// "{}" imports no keys.
	/// </summary>
	static Hero Play(string config = "{}")
	{
		Application.platform = RuntimePlatform.Android;
		Game.Start();
		Configuration.Instance.ClearAndImport(Game.Json(config));
		Home home = Object.FindObjectOfType<Home>();
		home.playButton.onClick.Invoke();
		Game.Until(() => Engine.Scene == "Game");
		Game.Frames(1);
		return Object.FindObjectOfType<Hero>();
	}

	/// <summary>Steps until the hero is in its second room, offset pixels past that room's centre.</summary>
	static Room ReachTurn(Hero hero, float offset)
	{
		// Waits for a room with an entrance, then until the hero's x has passed that room's centre
		// plus the offset.
		Game.Until(() => hero.room != null && hero.room.entrance != Room.Orientation.None);
		Room room = hero.room;
		Game.Until(() => hero.transform.position.x >= room.transform.position.x + offset);
		return room;
	}

	/// <summary>
	/// Any exit other than Top counts as Bottom, so a turn always heads up or down.
	/// </summary>
	static Vector2 ExitDirection(Room room) { return room.exit == Room.Orientation.Top ? new Vector2(0, 1) : new Vector2(0, -1); }

	[Fact]
	public void TapsTurnTheBlockThroughRoomsAMisalignedDoorSlicesItAndAWallKillsIt()
	{
		Game.Log.Clear();
		// An interstitial interval of 1 lets an ad show after this first game.
		Hero hero = Play("{'CONFIGURATION_ADMOB_INTERSTITIAL_INTERVAL':{'int':1}}");
		// Share.png is deleted first, so the check at the end proves the game saved a new one.
		File.Delete(Path.Combine(Application.persistentDataPath, "Share.png"));
		Vector3 start = hero.transform.position;
		Game.Frames(10);
		Assert.True(hero.transform.position.x > start.x);

		Room room = ReachTurn(hero, 10);
		// Tapping 10 px past the centre turns the hero toward the exit off-centre. Passing the
		// door should then slice the block below HeroSize and leave a "Slice" object behind.
		Engine.Step(true);
		Engine.Step(false);
		Assert.Equal(ExitDirection(room), hero.direction);
		Game.Until(() => hero.room != room);
		Assert.True(hero.transform.localScale.x < Configuration.Instance.HeroSize);
		Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>(), go => go.tag == "Slice");
		// Room labels are sorted as text, and three rooms numbered 1 to 3 are expected.
		string[] labels = Object.FindObjectsOfType(typeof(Room)).Cast<Room>().Select(r => r.gameObject.GetComponentInChildren<TextMeshPro>().text).OrderBy(t => t).ToArray();
		Assert.Equal(new[] { "1", "2", "3" }, labels);

		// A zero direction means a wall stopped the block. After that the camera shakes and the
		// menu returns with a score of 2, GamesPlayed logged and one of the two ad networks shown.
		Game.Until(() => hero.direction == Vector2.zero);
		Assert.True(Camera.main.GetComponent<Shake>().enabled);
		Game.Until(() => Engine.Scene == "Menu");
		Assert.Equal(2, Leaderboards.Instance.Score);
		Assert.True(Game.Logged("GamesPlayed"));
		Assert.True(Game.Logged("AdMob: showing an interstitial") || Game.Logged("UnityAds: showing"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Share.png")));
		Configuration.Instance.ClearAndImport(new Dictionary());
	}

	[Fact]
	public void WithSwipeOnlyADragTowardTheExitTurnsTheBlock()
	{
		// A swipe setting of 30. From the screen centre (320,568), a 100 px drag away from the
		// exit and a 10 px drag toward it leave the hero moving right. Only extending the drag to
		// 100 px toward the exit turns it.
		Hero hero = Play("{'CONFIGURATION_SWIPE':{'float':30}}");
		Room room = ReachTurn(hero, 0);
		Vector3 centre = new Vector3(320, 568, 0);
		Vector2 toward = ExitDirection(room);
		Engine.Step(true, centre);
		Engine.Step(true, centre - (Vector3)(toward * 100));
		Engine.Step(false);
		Assert.Equal(new Vector2(1, 0), hero.direction);
		Engine.Step(true, centre);
		Engine.Step(true, centre + (Vector3)(toward * 10));
		Assert.Equal(new Vector2(1, 0), hero.direction);
		Engine.Step(true, centre + (Vector3)(toward * 100));
		Assert.Equal(toward, hero.direction);
		Configuration.Instance.ClearAndImport(new Dictionary());
	}

	/// <summary>A door frame of the given tag and box, in the hero's current room.</summary>
	static Collider2D Frame(Hero hero, string tag, Vector2 position, Vector2 size)
	{
		GameObject door = new GameObject("Door");
		door.AddComponent<Door>().room = hero.room;
		// The Door component is disabled so its per-frame methods don't run during the direct
		// trigger call.
		door.GetComponent<Door>().enabled = false;
		GameObject frame = new GameObject("Frame");
		frame.transform.parent = door.transform;
		frame.tag = tag;
		frame.transform.position = position;
		BoxCollider2D box = frame.AddComponent<BoxCollider2D>();
		box.size = size;
		return box;
	}

	static void Place(Hero hero, Vector2 position, Vector2 direction)
	{
		hero.transform.position = position;
		// A 40x40 block at the given point, so every case starts from the same size.
		hero.transform.localScale = new Vector3(40, 40, 1);
		hero.direction = direction;
	}

	[Fact]
	public void AnExitFrameSlicesTheSideItOverlapsAndKillsWhenItCoversTheBlock()
	{
		Hero hero = Play();
		Game.Frames(2);
		// In each case a 60x60 frame sits 40 units off the block's path. For example, the block
		// spans -20..20 and a frame at x=40 spans 10..70, so they overlap by 10. The block keeps
		// 30 on that axis, and its centre moves 5 away from the frame.
		var cases = new[]
		{
			(direction: new Vector2(0, 1), frame: new Vector2(40, 0), scale: new Vector2(30, 40), centre: new Vector2(-5, 0)),
			(direction: new Vector2(0, -1), frame: new Vector2(-40, 0), scale: new Vector2(30, 40), centre: new Vector2(5, 0)),
			(direction: new Vector2(1, 0), frame: new Vector2(0, 40), scale: new Vector2(40, 30), centre: new Vector2(0, -5)),
			(direction: new Vector2(-1, 0), frame: new Vector2(0, -40), scale: new Vector2(40, 30), centre: new Vector2(0, 5)),
		};
		foreach (var c in cases)
		{
			Place(hero, Vector2.zero, c.direction);
			Game.Call(hero, "OnTriggerEnter2D", Frame(hero, "DoorFrame - Exit", c.frame, new Vector2(60, 60)));
			Assert.Equal(c.scale, (Vector2)hero.transform.localScale);
			Assert.Equal(c.centre, (Vector2)hero.transform.position);
		}

		// A frame centred on the block covers it whole: the block stops with its size unchanged,
		// and the game returns to the menu.
		Place(hero, Vector2.zero, new Vector2(0, 1));
		Game.Call(hero, "OnTriggerEnter2D", Frame(hero, "DoorFrame - Exit", new Vector2(0, 0), new Vector2(60, 60)));
		Assert.Equal(Vector2.zero, hero.direction);
		Assert.Equal(new Vector2(40, 40), (Vector2)hero.transform.localScale);
		Game.Until(() => Engine.Scene == "Menu");
	}

	[Fact]
	public void AnEntranceFrameSlicesOnlyWhenTheBlockTurnsInsideTheDoorway()
	{
		Hero hero = Play();
		// In a room entered from the left, moving right through an entrance frame leaves the block
		// whole; moving up, after a turn, slices it to 30x40.
		Game.Until(() => hero.room != null && hero.room.entrance == Room.Orientation.Left);
		Place(hero, Vector2.zero, new Vector2(1, 0));
		Game.Call(hero, "OnTriggerEnter2D", Frame(hero, "DoorFrame - Entrance", new Vector2(0, 40), new Vector2(60, 60)));
		Assert.Equal(new Vector2(40, 40), (Vector2)hero.transform.localScale);

		Place(hero, Vector2.zero, new Vector2(0, 1));
		Game.Call(hero, "OnTriggerEnter2D", Frame(hero, "DoorFrame - Entrance", new Vector2(40, 0), new Vector2(60, 60)));
		Assert.Equal(new Vector2(30, 40), (Vector2)hero.transform.localScale);
	}
}
