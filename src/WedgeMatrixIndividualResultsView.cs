using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A club's results page: a row for each swing type with the average carry and total and the
/// dispersion of the carry or total landing points (shown from three shots on).
/// </summary>
public class WedgeMatrixIndividualResultsView : MonoBehaviour
{
    [SerializeField] private Text[] _carryLabels;
    [SerializeField] private Text[] _totalLabels;
    [SerializeField] private Text[] _dispersionLabels;
    [SerializeField] private RectTransform _graphTransform;

    public RectTransform GraphTransform => _graphTransform;

    public void UpdateView(WedgeMatrixPointSetup point, bool isTotal)
    {
        foreach (SwingTypes swing in Enum.GetValues(typeof(SwingTypes)))
        {
            var i = (int)swing;
            ShotsDispersionData dispersion = point.GetDispersionData(swing);
            _carryLabels[i].text = WedgeMatrixGameData.DistanceText(point, swing, false);
            _totalLabels[i].text = WedgeMatrixGameData.DistanceText(point, swing, true);
            _dispersionLabels[i].text = dispersion == null ? string.Empty : !dispersion.IsDispersionAvailable ? "-"
                : UnitsConverter.Instance.GetDistance(isTotal ? dispersion.ShotTotalDispersion : dispersion.ShotCarryDispersion).ToString("F0");
        }
    }

    public void CleanUp()
    {
        for (var i = 0; i < _carryLabels.Length; i++)
        {
            _carryLabels[i].text = _totalLabels[i].text = _dispersionLabels[i].text = string.Empty;
        }
    }
}
