using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static Hero Play()
	{
		Home home = Game.Start();
		home.playButton.onClick.Invoke();
		Game.Until(() => Engine.Scene == "Game");
		Game.Frames(1);
		return Object.FindObjectOfType<Hero>();
	}

	/// <summary>Steps until the hero is in its second room and level with that room's exit.</summary>
	static Room ReachTurn(Hero hero, float offset)
	{
		Game.Until(() => hero.room != null && hero.room.entrance != Room.Orientation.None);
		Room room = hero.room;
		Game.Until(() => hero.transform.position.x >= room.transform.position.x + offset);
		return room;
	}

	[Fact]
	public void TapsTurnTheBlockThroughRoomsUntilAWallKillsIt()
	{
		Hero hero = Play();
		Room room = ReachTurn(hero, 20);
		Engine.Step(true);
		Engine.Step(false);
		Game.Until(() => hero.room != room);
		Game.Log.Clear();
		try { Game.Until(() => Engine.Scene == "Menu"); } finally { System.IO.File.WriteAllText("/tmp/log.txt", string.Join("\n", Game.Log)); }
		System.Console.WriteLine(string.Join("\n", Game.Log));
	}
}
