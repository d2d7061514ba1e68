using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Average carry and roll of a group of shots, in the current distance units.
/// </summary>
public struct AvgShotsData
{
    public float carryAvg;
    public float rollAvg;

    /// <summary>
    /// Zero averages for no shots.
    /// </summary>
    public static AvgShotsData Get(List<TFlightData> flights)
    {
        if (flights.Count == 0)
        {
            return default(AvgShotsData);
        }

        return new AvgShotsData
        {
            carryAvg = flights.Average(flight => UnitsConverter.Instance.GetDistance(flight.carry)),
            rollAvg = flights.Average(flight => UnitsConverter.Instance.GetDistance(flight.roll))
        };
    }
}
