using System;
using System.Collections.Generic;

/// <summary>
/// What an event leaderboard's export holds: its title, activity, score column name, date, player
/// count and rows.
/// </summary>
public class EventLeaderboardData
{
    public EventLeaderboardData(string activity, int activityId, string pointsName, DateTime dateTime, int playersCount, List<EventLeaderboardItem> eventItems)
    {
        Activity = activity;
        ActivityId = activityId;
        PointsName = pointsName;
        DateTime = dateTime;
        PlayersCount = playersCount;
        EventItems = eventItems;
    }

    public string Activity { get; }
    public int ActivityId { get; }
    public string PointsName { get; }
    public DateTime DateTime { get; }
    public int PlayersCount { get; }
    public List<EventLeaderboardItem> EventItems { get; }
}
