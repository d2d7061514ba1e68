using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First results page: the clubs from shortest to longest with their average carry, roll and
/// total, and the average, closest and widest gaps between neighbouring clubs, by carry or total
/// as selected.
/// </summary>
public class BagMappingSideFinalResultsView : BagMappingFinalResultsView
{
    [SerializeField] private Text[] _carryLabels;
    [SerializeField] private Text[] _rollLabels;
    [SerializeField] private Text[] _totalLabels;
    [SerializeField] private Text _avgGapLabel;
    [SerializeField] private Text _closestGapLabel;
    [SerializeField] private Text _farthestGapLabel;

    protected override void ShowClub(int row, BagMappingPointSetup point, BagMappingGameData data)
    {
        _carryLabels[row].text = point == null ? string.Empty : point.AvgCarry.ToString("F0");
        _rollLabels[row].text = point == null ? string.Empty : point.AvgRoll.ToString("F0");
        _totalLabels[row].text = point == null ? string.Empty : point.AvgTotal.ToString("F0");
    }

    protected override void ShowAverages(BagMappingGameData data)
    {
        _avgGapLabel.text = (data.IsTotalSelected ? data.AvgTotalGAP : data.AvgCarryGAP).ToString("F1");
        _closestGapLabel.text = GapText(data.ClosestGap);
        _farthestGapLabel.text = GapText(data.FarthestGap);
    }

    private static string GapText(BagMappingGameData.ClubsGap gap)
    {
        return string.Format("{0} - {1}: {2:F1}", Club.GetLocalizedClubName(gap.FirstClub), Club.GetLocalizedClubName(gap.SecondClub), gap.GapDistance);
    }
}
