using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A results page that lists the clubs from shortest to longest, each in its club view, with a
/// graph the export takes a picture of. The graph marks each club's average landing point in its
/// colour while the club's row is toggled on.
/// </summary>
public abstract class BagMappingFinalResultsView : MonoBehaviour
{
    [SerializeField] private BagMappingResultsClubView[] _clubViews;
    [SerializeField] private RectTransform _graphTransform;

    private readonly List<GameObject> _graphMarks = new List<GameObject>();

    public RectTransform GraphTransform => _graphTransform;

    public void Init(BagMappingGameData data)
    {
        data.Calculate();
        ClearGraph();
        for (var i = 0; i < _clubViews.Length; i++)
        {
            var point = i < data.SortedPoints.Count ? data.SortedPoints[i] : null;
            if (point == null)
            {
                _clubViews[i].Reset();
            }
            else
            {
                var color = Club.GetClubColorByIndex(data.Points.IndexOf(point));
                _clubViews[i].Setup(point, color, data.IsTotalSelected);
                var mark = AddGraphMark(point, color, data);
                _clubViews[i].OnToggled = (isOn, clubPoint) => mark.SetActive(isOn);
                _clubViews[i].GetComponent<Toggle>().isOn = true;
            }

            ShowClub(i, point, data);
        }

        ShowAverages(data);
    }

    /// <summary>
    /// The club's average landing point, offline across and carry or total up, the longest club at
    /// the top of the graph.
    /// </summary>
    private GameObject AddGraphMark(BagMappingPointSetup point, Color color, BagMappingGameData data)
    {
        var longest = data.Points.Max(p => data.IsTotalSelected ? p.AvgTotal : p.AvgCarry);
        var scale = longest > 0f ? _graphTransform.rect.height / longest : 0f;
        var mark = new GameObject(point.ClubInfo.ClubName, typeof(RectTransform), typeof(Image));
        mark.transform.SetParent(_graphTransform, false);
        mark.GetComponent<Image>().color = color;
        mark.GetComponent<RectTransform>().anchoredPosition = new Vector2(point.AvgOffline, data.IsTotalSelected ? point.AvgTotal : point.AvgCarry) * scale;
        _graphMarks.Add(mark);
        return mark;
    }

    private void ClearGraph()
    {
        foreach (var mark in _graphMarks)
        {
            Destroy(mark);
        }

        _graphMarks.Clear();
    }

    /// <summary>
    /// The row's numbers for the club, blank without one.
    /// </summary>
    protected abstract void ShowClub(int row, BagMappingPointSetup point, BagMappingGameData data);

    protected abstract void ShowAverages(BagMappingGameData data);

    public void Deinit()
    {
        ClearGraph();
        foreach (var clubView in _clubViews)
        {
            clubView.Reset();
        }
    }
}
