/*
 * Collects shot landing data and lazily computes, separately for total and carry positions, the
 * shots' mean point and a dispersion ellipse. The ellipse's long axis runs between the two shots
 * farthest apart, its center is their midpoint, and its short semi-axis is the largest value
 * EllipseImage.CalcEllipseB gives for the other shots, all measured relative to the mean point.
 * Every mutating method clears _isCalculated and every computed getter calls CheckCalculated, so
 * results are rebuilt on the first read after a change. Below three shots no calculation runs and
 * getters return whatever the fields last held, zero for a fresh instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShotsDispersionData
{
    public int ShotsCount => _shotList.Count;

    public float EllipseTotalAYards
    {
        get
        {
            CheckCalculated();
            return _ellipseTotalAYards;
        }
    }

    public float EllipseCarryAYards
    {
        get
        {
            CheckCalculated();
            return _ellipseCarryAYards;
        }
    }

    public float EllipseTotalBYards
    {
        get
        {
            CheckCalculated();
            return _ellipseTotalBYards;
        }
    }

    public float EllipseCarryBYards
    {
        get
        {
            CheckCalculated();
            return _ellipseCarryBYards;
        }
    }

    public float EllipseTotalAngle
    {
        get
        {
            CheckCalculated();
            return _ellipseTotalAngle;
        }
    }

    public float EllipseCarryAngle
    {
        get
        {
            CheckCalculated();
            return _ellipseCarryAngle;
        }
    }

    public Vector2 EllipseTotalCenterPoint
    {
        get
        {
            CheckCalculated();
            return _ellipseTotalCenterPoint;
        }
    }

    public Vector2 EllipseCarryCenterPoint
    {
        get
        {
            CheckCalculated();
            return _ellipseCarryCenterPoint;
        }
    }
    
    public Vector2 ShotsTotalAvgPoint
    {
        get
        {
            CheckCalculated();
            return _shotsTotalAvgPoint;
        }
    }
    
    public Vector2 ShotsCarryAvgPoint
    {
        get
        {
            CheckCalculated();
            return _shotsCarryAvgPoint;
        }
    }

    /// <summary>
    /// Full ellipse width across its larger semi-axis, e.g. A of 20 and B of 12 give 40.
    /// </summary>
    public float ShotTotalDispersion
    {
        get
        {
            CheckCalculated();
            return Mathf.Max(_ellipseTotalAYards, _ellipseTotalBYards) * 2f;
        }
    }

    public float ShotCarryDispersion
    {
        get
        {
            CheckCalculated();
            return Mathf.Max(_ellipseCarryAYards, _ellipseCarryBYards) * 2f;
        }
    }

    /// <summary>
    /// Matches the three-shot threshold in Calculate; check it before trusting the ellipse getters.
    /// </summary>
    public bool IsDispersionAvailable => _shotList.Count >= 3;
    
    private List<TFlightData> _shotList = new List<TFlightData>();

    private float _ellipseTotalAYards;
    private float _ellipseTotalBYards;
    private float _ellipseCarryAYards;
    private float _ellipseCarryBYards;

    private float _ellipseTotalAngle;
    private float _ellipseCarryAngle;
    
    /// <summary>
    /// Set by SearchFarthestShots; the indices stay 0 when no pair is farther apart than zero, e.g.
    /// all shots on one point.
    /// </summary>
    private float _farthestTotalDistance;
    private float _farthestCarryDistance;

    private int _farthestTotalShotIndex1;
    private int _farthestTotalShotIndex2;
    private int _farthestCarryShotIndex1;
    private int _farthestCarryShotIndex2;

    private Vector2 _ellipseTotalCenterPoint;
    private Vector2 _ellipseCarryCenterPoint;

    private Vector2 _shotsTotalAvgPoint;
    private Vector2 _shotsCarryAvgPoint;
    
    /// <summary>
    /// Cleared by every mutation and set only when a full calculation ran.
    /// </summary>
    private bool _isCalculated;

    public void AddShot(TFlightData flightData)
    {
        _shotList.Add(flightData);
        _isCalculated = false;
    }

    /// <summary>
    /// List.Remove drops only the first equal entry, and the cache stays valid when nothing
    /// matched.
    /// </summary>
    public void RemoveShot(TFlightData flightData)
    {
        bool removed = _shotList.Remove(flightData);
        if (removed)
        {
            _isCalculated = false;
        }
    }

    /// <summary>
    /// Only an index past the end is ignored; a negative index reaches List.RemoveAt, which throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void RemoveShotAt(int index)
    {
        if (_shotList.Count - 1 < index)
        {
            return;
        }

        _shotList.RemoveAt(index);
        _isCalculated = false;
    }

    public void Clear()
    {
        _shotList.Clear();
        _isCalculated = false;
    }

    private void CheckCalculated()
    {
        if (_isCalculated)
        {
            return;
        }
        
        Calculate();
    }

    private void Calculate()
    {
        // Returning here leaves _isCalculated false, so each getter call retries until a third
        // shot is added.
        if (_shotList.Count < 3)
        {
            return;
        }

        // Order matters: the farthest search and the ellipse both measure points relative to the
        // average computed first.
        CalculateAvgPoint();
        
        SearchFarthestShots();
        
        CalculateDispersionEllipse();
        
        _isCalculated = true;
    }

    private void CalculateAvgPoint()
    {
        _shotsTotalAvgPoint = Vector2.zero;
        _shotsCarryAvgPoint = Vector2.zero;

        foreach (TFlightData shot in _shotList)
        {
            _shotsTotalAvgPoint += new Vector2(shot.totalPosX, shot.totalPosY);
            _shotsCarryAvgPoint += new Vector2(shot.carryPosX, shot.carryPosY);
        }

        // Count is at least three here, so the division is never by zero.
        _shotsTotalAvgPoint /= _shotList.Count;
        _shotsCarryAvgPoint /= _shotList.Count;
    }
    
    private void SearchFarthestShots()
    {
        _farthestTotalDistance = _farthestCarryDistance = 0;
        _farthestTotalShotIndex1 = _farthestTotalShotIndex2 = 0;
        _farthestCarryShotIndex1 = _farthestCarryShotIndex2 = 0;

        // Checks every ordered pair, so each pair is measured twice and the work grows with the
        // square of the shot count; with strict > the first pair found at the maximum is kept.
        for (int index1 = 0; index1 < _shotList.Count; index1++)
        {
            for (int index2 = 0; index2 < _shotList.Count; index2++)
            {
                if (index1 == index2) // yourself
                {
                    continue;
                }

                Vector2 point1 = new Vector2(_shotList[index1].totalPosX, _shotList[index1].totalPosY);
                Vector2 point2= new Vector2(_shotList[index2].totalPosX, _shotList[index2].totalPosY);

                // Subtracting the same average from both points cancels out, so this is the plain
                // distance between the two shots.
                float distance = Vector2.Distance(point1 - _shotsTotalAvgPoint, point2 - _shotsTotalAvgPoint);
                if (distance > _farthestTotalDistance)
                {
                    _farthestTotalDistance = distance;
                    _farthestTotalShotIndex1 = index1;
                    _farthestTotalShotIndex2 = index2;
                }
                
                point1 = new Vector2(_shotList[index1].carryPosX, _shotList[index1].carryPosY);
                point2= new Vector2(_shotList[index2].carryPosX, _shotList[index2].carryPosY);
                
                distance = Vector2.Distance(point1 - _shotsCarryAvgPoint, point2 - _shotsCarryAvgPoint);

                if (distance > _farthestCarryDistance)
                {
                    _farthestCarryDistance = distance;
                    _farthestCarryShotIndex1 = index1;
                    _farthestCarryShotIndex2 = index2;
                }
            }
        }
    }

    private void CalculateDispersionEllipse()
    {
        // Half the farthest distance is the semi-major axis, e.g. shots 40 yards apart give 20.
        _ellipseTotalAYards = _farthestTotalDistance / 2.0f;
        _ellipseCarryAYards = _farthestCarryDistance / 2.0f;
        
        Vector2 point1 = new Vector2(_shotList[_farthestTotalShotIndex1].totalPosX, _shotList[_farthestTotalShotIndex1].totalPosY);
        Vector2 point2 = new Vector2(_shotList[_farthestTotalShotIndex2].totalPosX, _shotList[_farthestTotalShotIndex2].totalPosY);
        
        Vector2 diff = point2 - point1;  // vector from point1 to point2
        _ellipseTotalCenterPoint = point1 + diff / 2f;

        float angle = EllipseImage.CalculateAngle(diff);
        // The stored angle is 360 minus the computed one, while SearchMaxEllipseB receives the
        // unmodified angle.
        _ellipseTotalAngle = 360f - angle;
        
        // The center is shifted by the average so it shares a frame with the shot points
        // SearchMaxEllipseB builds.
        _ellipseTotalBYards = SearchMaxEllipseB(
            _ellipseTotalCenterPoint - _shotsTotalAvgPoint,
            _ellipseTotalAYards,
            angle,
            true);
        
        point1 = new Vector2(_shotList[_farthestCarryShotIndex1].carryPosX, _shotList[_farthestCarryShotIndex1].carryPosY);
        point2 = new Vector2(_shotList[_farthestCarryShotIndex2].carryPosX, _shotList[_farthestCarryShotIndex2].carryPosY);
        
        diff = point2 - point1;
        _ellipseCarryCenterPoint = point1 + diff / 2f;
        
        angle = EllipseImage.CalculateAngle(diff);
        _ellipseCarryAngle = 360f - angle;
        
        _ellipseCarryBYards = SearchMaxEllipseB(
            _ellipseCarryCenterPoint - _shotsCarryAvgPoint,
            _ellipseCarryAYards,
            angle,
            false);
    }

    private float SearchMaxEllipseB(Vector2 ellipseCenterPoint, float ellipseA, float angle, bool isTotal)
    {
        // Also the return value when every remaining shot is skipped or yields an infinite or NaN
        // result.
        float maxEllipseB = float.MinValue;
        for (int shotIndex = 0; shotIndex < _shotList.Count; shotIndex++)
        {
            if (isTotal && (shotIndex == _farthestTotalShotIndex1 || shotIndex == _farthestTotalShotIndex2))
            {
                // burn
                continue;
            }
            
            if (!isTotal && (shotIndex == _farthestCarryShotIndex1 || shotIndex == _farthestCarryShotIndex2))
            {
                // burn
                continue;
            }
            
            // Moves the shot into the same average-relative frame as the center passed in.
            Vector2 shotPoint = (isTotal 
                ? new Vector2(_shotList[shotIndex].totalPosX, _shotList[shotIndex].totalPosY)
                : new Vector2(_shotList[shotIndex].carryPosX, _shotList[shotIndex].carryPosY)) - (isTotal ? _shotsTotalAvgPoint : _shotsCarryAvgPoint);
            
            float b = EllipseImage.CalcEllipseB(
                shotPoint.x,
                shotPoint.y,
                ellipseCenterPoint.x,
                ellipseCenterPoint.y,
                angle,
                ellipseA);

            if (float.IsInfinity(b) || float.IsNaN(b))
            {
                continue;
            }

            if (b > maxEllipseB)
            {
                maxEllipseB = b;
            }
        }

        return maxEllipseB;
    }
}
