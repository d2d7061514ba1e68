using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shots of one club (and one event player) in a shots history, with their dispersion.
/// </summary>
public class SessionDataSort
{
    public readonly ClubInfo clubInfo;
    public readonly string eventPlayer;
    public readonly List<TFlightData> shots = new List<TFlightData>();
    public readonly HistoryDispersionData HistoryDispersionData = new HistoryDispersionData();

    public SessionDataSort(ClubInfo clubInfo, Color color, SwingTypes swingType, string eventPlayer)
    {
        this.clubInfo = clubInfo;
        this.eventPlayer = eventPlayer;
    }
}
