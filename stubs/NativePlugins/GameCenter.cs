// Stand-in for the Game Center plug-in (a sign-in and leaderboard service, not rebuilt): init
// signs the local player in, reportScore keeps the best per board and raises the score-submitted
// event, loadCurrentPlayerScore answers with the kept score, showLeaderBoard logs the board.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;

public class ISN_Result
{
	public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }

	public bool IsSucceeded { get; private set; }
}

public class GCScore
{
	public GCScore(long score) { this.score = score.ToString(); }

	public string score { get; private set; }
}

public class ISN_PlayerScoreLoadedResult : ISN_Result
{
	public ISN_PlayerScoreLoadedResult(GCScore score) : base(score != null) { loadedScore = score; }

	public GCScore loadedScore { get; private set; }
}

public enum GCBoardTimeSpan { ALL_TIME }

public enum GCCollectionType { GLOBAL }

public static class GameCenterManager
{
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

	public static readonly EventDispatcher dispatcher = new EventDispatcher();
	public static event Action<ISN_Result> OnAuthFinished;
	public static event Action<ISN_PlayerScoreLoadedResult> OnPlayerScoreLoaded;
	public static event Action<ISN_Result> OnScoreSubmitted;

	public static bool IsInited { get; private set; }
	public static bool IsPlayerAuthed { get; private set; }

	public static void init()
	{
		IsInited = true;
		IsPlayerAuthed = true;
		Debug.Log("GameCenter: local player signed in");
		if (OnAuthFinished != null) OnAuthFinished(new ISN_Result(true));
	}

	public static void reportScore(long score, string leaderboardId)
	{
		long kept;
		if (!scores.TryGetValue(leaderboardId, out kept) || score > kept) scores[leaderboardId] = score;
		Debug.Log("GameCenter: score " + score + " reported to " + leaderboardId);
		if (OnScoreSubmitted != null) OnScoreSubmitted(new ISN_Result(IsPlayerAuthed));
	}

	public static void loadCurrentPlayerScore(string leaderboardId, GCBoardTimeSpan timeSpan, GCCollectionType collection)
	{
		long kept;
		ISN_PlayerScoreLoadedResult result = new ISN_PlayerScoreLoadedResult(scores.TryGetValue(leaderboardId, out kept) ? new GCScore(kept) : null);
		if (OnPlayerScoreLoaded != null) OnPlayerScoreLoaded(result);
		dispatcher.dispatch("game_center_leader_board_score_loaded", result);
	}

	public static void showLeaderBoard(string leaderboardId)
	{
		long kept;
		scores.TryGetValue(leaderboardId, out kept);
		Debug.Log("GameCenter: showing leaderboard " + leaderboardId + " (best " + kept + ")");
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message)
	{
		Debug.Log("Pop-up: " + title + ": " + message);
	}
}
