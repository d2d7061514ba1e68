using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The side-view graph of the shots' paths: one line a stored shot, the first N of them drawn, and
/// the curve of the shot being flown.
/// </summary>
public class LineGraphManager : MonoBehaviour
{
    private readonly List<TFlightData> _lines = new List<TFlightData>();
    private bool _showAllLines;

    public TFlightData ReplayCurve { get; private set; }
    public int DrawnLines { get; private set; }

    public void Initialize(bool showAllLines)
    {
        _showAllLines = showAllLines;
    }

    public void CreateLineGraph(TFlightData flightData, bool isReplay)
    {
        ReplayCurve = flightData;
        if (!isReplay && !_lines.Contains(flightData))
            _lines.Add(flightData);
    }

    /// <summary>
    /// Draws the first count lines, or only the last of them when not showing all.
    /// </summary>
    public void DrawLines(int count)
    {
        DrawnLines = Mathf.Clamp(_showAllLines ? count : Mathf.Min(count, 1), 0, _lines.Count);
    }

    public void DeleteLineFor(TFlightData flightData)
    {
        _lines.Remove(flightData);
        DrawnLines = Mathf.Min(DrawnLines, _lines.Count);
    }

    public void DeleteLines()
    {
        _lines.Clear();
        DrawnLines = 0;
    }

    public void DisableAllLines()
    {
        DrawnLines = 0;
    }

    public void ResetReplayCurve()
    {
        ReplayCurve = null;
    }
}
