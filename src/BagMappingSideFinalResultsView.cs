using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First results page: the clubs from shortest to longest with their average carry, roll and
/// total, and the average, closest and widest gaps between neighbouring clubs, by carry or total
/// as selected.
/// </summary>
public class BagMappingSideFinalResultsView : MonoBehaviour
{
    [SerializeField] private BagMappingResultsClubView[] _clubViews;
    [SerializeField] private Text[] _carryLabels;
    [SerializeField] private Text[] _rollLabels;
    [SerializeField] private Text[] _totalLabels;
    [SerializeField] private Text _avgGapLabel;
    [SerializeField] private Text _closestGapLabel;
    [SerializeField] private Text _farthestGapLabel;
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

            _carryLabels[i].text = point == null ? string.Empty : point.AvgCarry.ToString("F0");
            _rollLabels[i].text = point == null ? string.Empty : point.AvgRoll.ToString("F0");
            _totalLabels[i].text = point == null ? string.Empty : point.AvgTotal.ToString("F0");
        }

        _avgGapLabel.text = (data.IsTotalSelected ? data.AvgTotalGAP : data.AvgCarryGAP).ToString("F1");
        _closestGapLabel.text = GapText(data.ClosestGap);
        _farthestGapLabel.text = GapText(data.FarthestGap);
    }

    public void Deinit()
    {
        foreach (var clubView in _clubViews)
        {
            clubView.Reset();
        }
    }

    private static string GapText(BagMappingGameData.ClubsGap gap)
    {
        return string.Format("{0} - {1}: {2:F1}", Club.GetLocalizedClubName(gap.FirstClub), Club.GetLocalizedClubName(gap.SecondClub), gap.GapDistance);
    }
}
