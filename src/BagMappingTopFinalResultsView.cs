using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second results page, the view from above: the clubs from shortest to longest with their
/// dispersion and shot shape tendency, and the averages over all clubs, by carry or total as
/// selected.
/// </summary>
public class BagMappingTopFinalResultsView : BagMappingFinalResultsView
{
    [SerializeField] private Text[] _dispersionLabels;
    [SerializeField] private Text[] _tendencyLabels;
    [SerializeField] private Text _avgDispersionLabel;
    [SerializeField] private Text _avgTendencyLabel;

    protected override void ShowClub(int row, BagMappingPointSetup point, BagMappingGameData data)
    {
        var dispersion = point == null ? 0f : data.IsTotalSelected ? point.TotalDispersion : point.CarryDispersion;
        _dispersionLabels[row].text = point == null ? string.Empty : UnitsConverter.Instance.GetDistance(dispersion).ToString("F0");
        _tendencyLabels[row].text = point == null ? string.Empty : point.TendencyString;
    }

    protected override void ShowAverages(BagMappingGameData data)
    {
        var avgDispersion = data.IsTotalSelected ? data.AvgTotalDispersion : data.AvgCarryDispersion;
        _avgDispersionLabel.text = UnitsConverter.Instance.GetDistance(avgDispersion).ToString("F0");
        _avgTendencyLabel.text = data.AvgTendencyString;
    }
}
