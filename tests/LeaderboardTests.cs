/*
 * Tests of the Leaderboards singleton in a started game on the iPhone platform. They use its
 * public calls, the Game Center dispatcher and reflection on its private obscured fields. Results
 * are checked in the Game log and in ObscuredPrefs. The tests cover reports, a pending best that
 * beats a lower new best, scores loaded from the server, how long the scoreboard shows, and cheat
 * detection.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	const string BOARD = "com.EvroTia.Sliced.BestRoom";

	static Leaderboards Board()
	{
		// The platform is set before Start so the started game sees the iPhone platform.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Game.Start();
		return Leaderboards.Instance;
	}

	[Fact]
	public void TheBoardShowsAndAConfirmedReportClearsThePendingBest()
	{
		Leaderboards leaderboards = Board();
		Assert.True(GameCenterManager.IsPlayerAuthed);
		Game.Log.Clear();
		Object.FindObjectOfType<Home>().leaderboardButton.onClick.Invoke();
		Assert.True(Game.Logged("LeaderboardView"));
		Assert.True(Game.Logged("GameCenter: showing leaderboard " + BOARD));

		// One above the stored best, so the submit counts as a new best and gets reported.
		int best = leaderboards.Best + 1;
		leaderboards.SubmitScore(best);
		Assert.True(Game.Logged("GameCenter: score " + best + " reported to " + BOARD));
		Assert.Equal(best, leaderboards.Best);
		Assert.Equal(0, (int)Game.Field<ObscuredInt>(leaderboards, "pendingBest"));
	}

	[Fact]
	public void AnUnsentPendingBestIsReportedInsteadOfALowerNewBest()
	{
		Leaderboards leaderboards = Board();
		int best = leaderboards.Best;
		// A pending best ten above the current best outranks the later submit of best+5, so both
		// Best and the reported score are expected to be best+10.
		Game.Set(leaderboards, "pendingBest", (ObscuredInt)(best + 10));
		Game.Log.Clear();
		leaderboards.SubmitScore(best + 5);
		Assert.Equal(best + 10, leaderboards.Best);
		Assert.True(Game.Logged("score " + (best + 10) + " reported"));
	}

	[Fact]
	public void TheServerBestOnlyEverRaisesTheLocalOne()
	{
		Leaderboards leaderboards = Board();
		int best = leaderboards.Best;
		// A server score below the local best leaves Best alone, while best+3 raises it.
		GameCenterManager.dispatcher.dispatch("game_center_leader_board_score_loaded", new ISN_PlayerScoreLoadedResult(new GCScore(best - 1)));
		Assert.Equal(best, leaderboards.Best);
		GameCenterManager.dispatcher.dispatch("game_center_leader_board_score_loaded", new ISN_PlayerScoreLoadedResult(new GCScore(best + 3)));
		Assert.Equal(best + 3, leaderboards.Best);
		// Calling the handler directly by reflection acts the same as dispatching the event, and
		// the raised best is also written to prefs under KEY_BEST.
		Game.Call(leaderboards, "OnGameCenterPlayerScoreLoaded", new ISN_PlayerScoreLoadedResult(new GCScore(best + 4)));
		Assert.Equal(best + 4, leaderboards.Best);
		Assert.Equal(best + 4, ObscuredPrefs.GetInt(Leaderboards.KEY_BEST));
	}

	[Fact]
	public void TheScoreboardShowsForItsTimeOrWhileTheScoreIsTheBest()
	{
		Leaderboards leaderboards = Board();
		leaderboards.SubmitScore(0);
		Assert.True(leaderboards.DisplayScoreboard);
		// Backdating scoreTime by 61 seconds hides the scoreboard after an ordinary score, while a
		// new best keeps it shown past that time.
		Game.Set(leaderboards, "scoreTime", System.DateTime.UtcNow.Ticks - 61 * System.TimeSpan.TicksPerSecond);
		Assert.False(leaderboards.DisplayScoreboard);
		leaderboards.SubmitScore(leaderboards.Best + 1);
		Game.Set(leaderboards, "scoreTime", System.DateTime.UtcNow.Ticks - 61 * System.TimeSpan.TicksPerSecond);
		Assert.True(leaderboards.DisplayScoreboard);
	}

	[Fact]
	public void AChangedMemoryValueOrStoredValueMarksACheaterWhoIsNeverReported()
	{
		Leaderboards leaderboards = Board();
		string data = Application.persistentDataPath;
		try
		{
			Game.Log.Clear();
			ObscuredInt kept = Game.Field<ObscuredInt>(leaderboards, "score");
			// ObscuredInt is a struct, so it is boxed first: reflection then sets the private
			// fakeValue on the box, and the tampered box is what gets stored.
			object score = kept;
			score.GetType().GetField("fakeValue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(score, 999);
			Game.Set(leaderboards, "score", score);
			// Score still returns the real value, and the read is expected to flag a cheater and
			// log MemoryAlteration.
			Assert.Equal((int)kept, leaderboards.Score);
			Assert.True(leaderboards.IsCheater);
			Assert.True(Game.Logged("Cheat = MemoryAlteration"));
			// The genuine score and a false flag go back before the next stage, so the file check
			// is tested on its own.
			Game.Set(leaderboards, "score", kept);
			Game.Set(leaderboards, "isCheater", (ObscuredBool)false);

			// A restart that reads the stored mute setting edited by hand.
			ObscuredPrefs.SetBool("MUTE", false);
			string edited = Path.Combine(Game.Root, "edited");
			Directory.CreateDirectory(edited);
			// Copies the prefs file into a new folder, replacing the stored value column of the
			// MUTE line and keeping its fourth column. Pointing persistentDataPath at that folder
			// then makes the Menu reload read the edited file.
			File.WriteAllLines(Path.Combine(edited, "ObscuredPrefs.txt"), File.ReadAllLines(Path.Combine(data, "ObscuredPrefs.txt"))
				.Select(line => line.StartsWith("MUTE\t") ? "MUTE\tbool\tMQ==\t" + line.Split('\t')[3] : line));
			Application.persistentDataPath = edited;
			Engine.LoadScene("Menu");
			Game.Frames(2);
			Assert.True(leaderboards.IsCheater);
			Assert.True(Game.Logged("Cheat = FileAlteration"));

			Game.Log.Clear();
			// A cheater's new best is neither reported nor held as pending, and the cheater flag
			// is kept in prefs.
			leaderboards.SubmitScore(leaderboards.Best + 1);
			Assert.False(Game.Logged("reported"));
			Assert.Equal(0, (int)Game.Field<ObscuredInt>(leaderboards, "pendingBest"));
			Assert.True(ObscuredPrefs.GetBool(Leaderboards.KEY_IS_CHEATER));
		}
		finally
		{
			// Restores the data path and clears and saves the cheater flag, because the singleton
			// outlives this test.
			Application.persistentDataPath = data;
			Game.Set(leaderboards, "isCheater", (ObscuredBool)false);
			Game.Call(leaderboards, "Save");
		}
	}
}
