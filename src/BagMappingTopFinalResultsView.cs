using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second results page, the view from above: the clubs from shortest to longest with their
/// dispersion and shot shape tendency, and the averages over all clubs, by carry or total as
/// selected.
/// </summary>
public class BagMappingTopFinalResultsView : MonoBehaviour
{
    [SerializeField] private BagMappingResultsClubView[] _clubViews;
    [SerializeField] private Text[] _dispersionLabels;
    [SerializeField] private Text[] _tendencyLabels;
    [SerializeField] private Text _avgDispersionLabel;
    [SerializeField] private Text _avgTendencyLabel;
    [SerializeField] private RectTransform _graphTransform;

    public RectTransform GraphTransform => _graphTransform;

    public void Init(BagMappingGameData data)
    {
        data.Calculate();
        for (var i = 0; i < _clubViews.Length; i++)
        {
            var point = i < data.SortedPoints.Count ? data.SortedPoints[i] : null;
            if (point == null)
            {
                _clubViews[i].Reset();
            }
            else
            {
                _clubViews[i].Setup(point, Club.GetClubColorByIndex(data.Points.IndexOf(point)), data.IsTotalSelected);
            }

            var dispersion = point == null ? 0f : data.IsTotalSelected ? point.TotalDispersion : point.CarryDispersion;
            _dispersionLabels[i].text = point == null ? string.Empty : UnitsConverter.Instance.GetDistance(dispersion).ToString("F0");
            _tendencyLabels[i].text = point == null ? string.Empty : point.TendencyString;
        }

        var avgDispersion = data.IsTotalSelected ? data.AvgTotalDispersion : data.AvgCarryDispersion;
        _avgDispersionLabel.text = UnitsConverter.Instance.GetDistance(avgDispersion).ToString("F0");
        _avgTendencyLabel.text = data.AvgTendencyString;
    }

    public void Deinit()
    {
        foreach (var clubView in _clubViews)
        {
            clubView.Reset();
        }
    }
}
