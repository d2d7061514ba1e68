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
    private TFlightData _replayCurve;
    private int _drawnLines;

    public void Initialize(bool showAllLines)
    {
        _showAllLines = showAllLines;
    }

    public void CreateLineGraph(TFlightData flightData, bool isReplay)
    {
        _replayCurve = flightData;
        if (!isReplay && !_lines.Contains(flightData))
            _lines.Add(flightData);
    }

    /// <summary>
    /// Draws the first count lines, or only the last of them when not showing all.
    /// </summary>
    public void DrawLines(int count)
    {
        _drawnLines = Mathf.Clamp(_showAllLines ? count : Mathf.Min(count, 1), 0, _lines.Count);
    }

    public void DeleteLineFor(TFlightData flightData)
    {
        _lines.Remove(flightData);
        _drawnLines = Mathf.Min(_drawnLines, _lines.Count);
    }

    public void DeleteLines()
    {
        _lines.Clear();
        _drawnLines = 0;
    }

    public void DisableAllLines()
    {
        _drawnLines = 0;
    }

    public void ResetReplayCurve()
    {
        _replayCurve = null;
    }
}
