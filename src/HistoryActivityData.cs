/*
 * Records one past activity: an id fixed at construction, rule type and start/end times set later,
 * a de-duplicated set of club names and a list of shot data, with duration derived from the times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class HistoryActivityData
{
    /// <summary>
    /// Duplicate club names are kept once.
    /// </summary>
    private readonly HashSet<string> clubsUsed = new HashSet<string>();

    public HistoryActivityData(int mainActivityId)
    {
        MainActivityId = mainActivityId;
    }

    public int MainActivityId { get; private set; }
    public CGameManager.GAME_RULES_TYPE ActivityType { get; private set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
    public string[] ClubsUsed { get { return clubsUsed.ToArray(); } }

    /// <summary>
    /// Rounds to whole seconds, e.g. 90.6 s gives 91.
    /// </summary>
    public int DurationInSeconds { get { return Mathf.RoundToInt((float)(EndTime - StartTime).TotalSeconds); } }

    public List<TFlightData> ShotsData;

    public void SetTime(DateTime startTime, DateTime endTime)
    {
        StartTime = startTime;
        EndTime = endTime;
    }

    public void SetActivityType(CGameManager.GAME_RULES_TYPE activityType)
    {
        ActivityType = activityType;
    }

    public void AddClub(string name)
    {
        clubsUsed.Add(name);
    }

    public override string ToString()
    {
        // Aggregate throws on an empty sequence, so with no clubs the list prints empty.
        return string.Format("Activity {{ ID: {0}, Start: {1}, End: {2}, Clubs: {3} }}", MainActivityId, StartTime, EndTime, clubsUsed.Count > 0 ? clubsUsed.Aggregate((s1, s2) => s1 + ", " + s2) : string.Empty);
    }
}
