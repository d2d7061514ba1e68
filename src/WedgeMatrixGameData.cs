using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A Wedge Matrix game: its clubs (each with its swings and their shots) and when it started.
/// </summary>
public class WedgeMatrixGameData
{
    public WedgeMatrixGameData(IList<WedgeMatrixPointSetup> points, DateTime gameStartTime)
    {
        Points = points;
        GameStartTime = gameStartTime;
    }

    public IList<WedgeMatrixPointSetup> Points { get; }

    public DateTime GameStartTime { get; private set; }

    /// <summary>
    /// The setup's choice of total over carry, which the results open on.
    /// </summary>
    public bool IsTotalSelected { get; set; }

    /// <summary>
    /// The clubs from shortest to longest, by the average carry or total of their longest swing.
    /// </summary>
    public IList<WedgeMatrixPointSetup> GetSortedPoints(bool isTotal)
    {
        return Points.OrderBy(point => point.MaxAvgDistance(isTotal)).ToList();
    }

    /// <summary>
    /// Clears the shots of every club for the game to be played again.
    /// </summary>
    public void Reset()
    {
        foreach (WedgeMatrixPointSetup point in Points)
        {
            point.Reset();
        }

        GameStartTime = DateTime.Now.ToLocalTime();
    }

    /// <summary>
    /// The average carry or total of a club's swing, empty for a swing the club did not play.
    /// </summary>
    public static string DistanceText(WedgeMatrixPointSetup point, SwingTypes swing, bool isTotal)
    {
        AvgShotsData avg = point.GetAvgData(swing);
        return point.SwingTypeList.Contains(swing) ? (avg.carryAvg + (isTotal ? avg.rollAvg : 0f)).ToString("F0") : string.Empty;
    }
}
