/// <summary>
/// One row of an event's leaderboard as shown: rank, player and score.
/// </summary>
public class EventLeaderboardItem
{
    public EventLeaderboardItem(string rank, string playerName, string pinDistance)
    {
        Rank = rank;
        PlayerName = playerName;
        PinDistance = pinDistance;
    }

    public string Rank { get; }
    public string PlayerName { get; }
    public string PinDistance { get; }
}
