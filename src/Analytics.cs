using UnityEngine;

/// <summary>
/// Sends one event to the analytics service for each tracked action, named for what happened and
/// carrying its argument.
/// </summary>
public class Analytics : Singleton<Analytics>
{
	protected Analytics(){}

	public void TrackShare(bool withText)
	{
		AnalyticsService.Events.Send("Share", withText ? "WithText" : "Icon");
	}

	public void TrackLeaderboardView()
	{
		AnalyticsService.Events.Send("LeaderboardView", null);
	}

	public void TrackCheat(string cheat)
	{
		AnalyticsService.Events.Send("Cheat", cheat);
	}

	public void TrackGamesPlayed()
	{
		AnalyticsService.Events.Send("GamesPlayed", Singleton<Leaderboards>.Instance.GamesPlayed);
	}

	public void TrackRate(bool rated)
	{
		AnalyticsService.Events.Send("Rate", rated);
	}
}
