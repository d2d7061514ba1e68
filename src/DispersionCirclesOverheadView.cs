/*
 * Collects one ShotsDispersionData per club index and draws each as a translucent, club-coloured
 * ellipse on an overhead image. Distances are mapped to pixels so that MaxDistance spans the image
 * height. Data must be added in club order, because a list position doubles as the club index used
 * for drawing and colour. Reset clears both the list and every drawn ellipse.
 */
using System.Collections.Generic;
using UnityEngine;


public class DispersionCirclesOverheadView : MonoBehaviour
{
    #region Fields

    [SerializeField] private EllipseImage _ellipse;

    private readonly List<ShotsDispersionData> _dispersionCirclesDataList = new List<ShotsDispersionData>();

    private const int MaxDistance = 350;

    #endregion

    #region Properties

    /// <summary>
    /// Example: with a 700-pixel-tall image, one distance unit is 700 / 350 = 2 pixels.
    /// </summary>
    private float _yardsToPixelsKoef => _ellipse.Height / MaxDistance;

    private GameSettings _settings => CGameManager.instance.UiHolder.GameSettings;

    #endregion

    #region Public Methods

    public void Show(bool show) => _ellipse.gameObject.SetActive(show);

    public void AddData(ShotsDispersionData data)
    {
        // Duplicates are skipped, so adding the same data again does not shift later indices.
        if (_dispersionCirclesDataList.Contains(data)) return;

        _dispersionCirclesDataList.Add(data);
    }

    public void DrawDispersionEllipse(int clubIndex)
    {
        // Indices with no data yet are ignored; indexing the list with them would throw.
        if (clubIndex + 1 > _dispersionCirclesDataList.Count)
        {
            return;
        }

        // Data with no dispersion hides only that club's ellipse and leaves visibility of the
        // others unchanged.
        if(!_dispersionCirclesDataList[clubIndex].IsDispersionAvailable)
        {
            _ellipse.HideEllipseWithIndex(clubIndex);
            return;
        }

        _ellipse.DrawEllipseWithIndex(clubIndex, GetEllipseData(clubIndex));
        // After a successful draw, visibility follows the user setting rather than being forced
        // on.
        Show(_settings.DispersionCirclesEnabled);
    }

    public void Reset()
    {
        _dispersionCirclesDataList.Clear();
        _ellipse.Clear();
    }

    #endregion

    #region Private Methods

    private EllipseData GetEllipseData(int index)
    {
        ShotsDispersionData data = _dispersionCirclesDataList[index];
        bool isTotal = _settings.IsDispersionDistanceTotal;

        Vector2 pos = isTotal ? data.EllipseTotalCenterPoint : data.EllipseCarryCenterPoint;
        // Both coordinates go through the unit converter before scaling, so the map follows the
        // user's distance unit.
        pos = new Vector2(UnitsConverter.Instance.GetDistance(pos.x), UnitsConverter.Instance.GetDistance(pos.y));

        // Shifts y down by half the image height; e.g. with a 700-pixel image at 2 pixels per
        // unit, a centre 100 units out lands at 200 − 350 = −150.
        pos = pos * _yardsToPixelsKoef - new Vector2(0, _ellipse.Height * 0.5f);

        float a = (isTotal ? UnitsConverter.Instance.GetDistance(data.EllipseTotalAYards) : UnitsConverter.Instance.GetDistance(data.EllipseCarryAYards)) * _yardsToPixelsKoef;
        float b = (isTotal ? UnitsConverter.Instance.GetDistance(data.EllipseTotalBYards) : UnitsConverter.Instance.GetDistance(data.EllipseCarryBYards)) * _yardsToPixelsKoef;

        // The stored angle is mirrored as 360 minus the angle, which reverses the rotation
        // direction in the image.
        float angle = 360 - (isTotal ? data.EllipseTotalAngle : data.EllipseCarryAngle);

        Color finalColor = Club.GetClubColorByIndex(index);
        var returnData = new EllipseData(a, b, angle, pos);
        // Alpha 0.2 keeps overlapping ellipses translucent.
        returnData.SetEliipseColor(new Color(finalColor.r, finalColor.g, finalColor.b, 0.2f));

        return returnData;
    }

    #endregion
}
