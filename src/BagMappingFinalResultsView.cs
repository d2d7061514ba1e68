using UnityEngine;

/// <summary>
/// A results page that lists the clubs from shortest to longest, each in its club view, with a
/// graph the export takes a picture of.
/// </summary>
public abstract class BagMappingFinalResultsView : MonoBehaviour
{
    [SerializeField] private BagMappingResultsClubView[] _clubViews;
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

            ShowClub(i, point, data);
        }

        ShowAverages(data);
    }

    /// <summary>
    /// The row's numbers for the club, blank without one.
    /// </summary>
    protected abstract void ShowClub(int row, BagMappingPointSetup point, BagMappingGameData data);

    protected abstract void ShowAverages(BagMappingGameData data);

    public void Deinit()
    {
        foreach (var clubView in _clubViews)
        {
            clubView.Reset();
        }
    }
}
