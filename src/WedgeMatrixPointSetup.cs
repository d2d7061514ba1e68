/*
 * Holds one club's shots for a wedge matrix, grouped by swing type, with a cursor
 * (_currentSwingNumber) over an ordered swing list. Adding or removing a shot updates the current
 * swing's shot list and its dispersion data together and marks the cached averages stale. Averages
 * are rebuilt lazily by CheckIsCalculated on the next read that needs them. SetCurrentSwing can
 * append an unknown swing type, which gets entries in all three dictionaries so lookups by that
 * key keep working. A duplicate swing type passed to the constructor makes Dictionary.Add throw.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class WedgeMatrixPointSetup
{
    public ClubInfo ClubInfo;

    private readonly Dictionary<SwingTypes, List<TFlightData>> _shotsDic;
    /// <summary>
    /// Cached averages per swing type; they are valid only while _isCalculated is true, and
    /// CalculateAvgValues refills every key at once.
    /// </summary>
    private readonly Dictionary<SwingTypes, AvgShotsData> _avgValues;
    private readonly Dictionary<SwingTypes, ShotsDispersionData> _dispersionDatas;
    /// <summary>
    /// Index into SwingTypeList that selects which swing the shot methods act on.
    /// </summary>
    private int _currentSwingNumber;
    private bool _isCalculated;

    public WedgeMatrixPointSetup(ClubInfo club, List<SwingTypes> swingTypes)
    {
        // The list is copied, so swing types appended by SetCurrentSwing do not change the
        // caller's list.
        SwingTypeList = new List<SwingTypes>(swingTypes);

        _shotsDic = new Dictionary<SwingTypes, List<TFlightData>>();
        _avgValues = new Dictionary<SwingTypes, AvgShotsData>();
        _dispersionDatas = new Dictionary<SwingTypes, ShotsDispersionData>();

        foreach (SwingTypes t in swingTypes)
        {
            _shotsDic.Add(t, new List<TFlightData>());
            _avgValues.Add(t, default(AvgShotsData));
            _dispersionDatas.Add(t, new ShotsDispersionData());
        }

        ClubInfo = club;
        _currentSwingNumber = 0;
    }

    #region properties

    #region Current

    public int CurrentSwingNumber { get { return _currentSwingNumber; } }
    /// <summary>
    /// An empty swing list makes this indexer throw, as do ShotsCount and the shot methods that go
    /// through CurrentSwing.
    /// </summary>
    public SwingTypes CurrentSwing { get { return SwingTypeList[_currentSwingNumber]; } }
    public SwingTypes NextSwing
    {
        // Wraps to the first swing after the last: with {OneQuarter, Half, Full} and index 2, 3 is
        // not below 3, so OneQuarter is returned.
        get { return _currentSwingNumber + 1 < SwingTypeList.Count ? SwingTypeList[_currentSwingNumber + 1] : SwingTypeList[0]; }
    }
    public List<SwingTypes> SwingTypeList { get; private set; }
    public int ShotsCount { get { return _shotsDic[CurrentSwing].Count; } }

    #endregion

    #endregion

    #region public methods

    /// <summary>
    /// Averages are not cleared here; the cache is dropped, so the next GetAvgData recomputes them
    /// from the cleared shots.
    /// </summary>
    public void Reset()
    {
        foreach (KeyValuePair<SwingTypes, List<TFlightData>> pair in _shotsDic)
        {
            pair.Value.Clear();
        }

        foreach (KeyValuePair<SwingTypes, ShotsDispersionData> pair in _dispersionDatas)
        {
            pair.Value.Clear();
        }

        _currentSwingNumber = 0;
        _isCalculated = false;
    }

    /// <summary>
    /// Removes by position from both the shot list and the dispersion data, which relies on both
    /// having been filled in the same order through AddShot.
    /// </summary>
    public void RemoveShotAt(int index)
    {
        if (index >= _shotsDic[CurrentSwing].Count)
        {
            AppLog.LogError("Shots doesn't contain shot with index " + index);
            return;
        }
        _shotsDic[CurrentSwing].RemoveAt(index);
        _dispersionDatas[CurrentSwing].RemoveShotAt(index);
        _isCalculated = false;
    }

    public void AddShot(TFlightData shot)
    {
        // Duplicate adds are ignored so the shot list and the dispersion data stay one-to-one.
        if (_shotsDic[CurrentSwing].Contains(shot))
        {
            return;
        }
        _shotsDic[CurrentSwing].Add(shot);
        _dispersionDatas[CurrentSwing].AddShot(shot);
        _isCalculated = false;
    }

    public void RemoveShot(TFlightData shot)
    {
        if (!_shotsDic[CurrentSwing].Contains(shot))
        {
            return;
        }
        _shotsDic[CurrentSwing].Remove(shot);
        _dispersionDatas[CurrentSwing].RemoveShot(shot);
        _isCalculated = false;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made through it skip the dispersion data and the
    /// average cache; an unknown swing type gets a fresh empty list.
    /// </summary>
    public List<TFlightData> GetShots(SwingTypes swingType)
    {
        if (_shotsDic.ContainsKey(swingType))
        {
            return _shotsDic[swingType];
        }
        return new List<TFlightData>();
    }

    #region swings navigation

    public bool IsLastSwing { get { return CurrentSwing == SwingTypeList.Last(); } }

    /// <summary>
    /// Unlike NextSwing, this stops at the last swing and returns false instead of wrapping.
    /// </summary>
    public bool SetNextSwing()
    {
        if (CurrentSwing == SwingTypeList.Last())
        {
            return false;
        }
        _currentSwingNumber++;
        return true;
    }

    public void SetCurrentSwing(SwingTypes swing)
    {
        int swingNumber = SwingTypeList.IndexOf(swing);
        if (swingNumber >= 0)
        {
            _currentSwingNumber = swingNumber;
        }
        else
        {
            // An unknown swing is appended to the end and becomes current.
            SwingTypeList.Add(swing);
            _shotsDic.Add(swing, new List<TFlightData>());
            _avgValues.Add(swing, default(AvgShotsData));
            _dispersionDatas.Add(swing, new ShotsDispersionData());

            _currentSwingNumber = SwingTypeList.Count - 1;
        }
    }

    #endregion swings navigation

    public SwingTypes GetMaxSwing()
    {
        // Enum values compare by their underlying numbers; an empty list makes Max throw.
        return SwingTypeList.Max();
    }

    public AvgShotsData GetAvgData(SwingTypes swingType)
    {
        CheckIsCalculated();
        if (_avgValues.ContainsKey(swingType))
        {
            return _avgValues[swingType];
        }
        return default(AvgShotsData);
    }
    /// <summary>
    /// Unknown types give null here, while GetShots gives an empty list.
    /// </summary>
    public ShotsDispersionData GetDispersionData(SwingTypes type)
    {
        if (_dispersionDatas.ContainsKey(type))
        {
            return _dispersionDatas[type];
        }
        return null;
    }

    public float MaxAvgDistance(bool isTotal)
    {
        CheckIsCalculated();
        // For total the carry and roll averages are summed, e.g. carryAvg 80 and rollAvg 5 give
        // 85; otherwise only 80 counts.
        return _avgValues.Max(pair => isTotal ? pair.Value.carryAvg + pair.Value.rollAvg : pair.Value.carryAvg);
    }
    public float GetMaxShotDistance(bool isTotal)
    {
        // Each carry and roll is converted to display units and rounded separately before summing:
        // carry 80.6 and roll 4.6 give 81 + 5 = 86, not a rounded 85.2.
        return _shotsDic.Max(pair => pair.Value.Max(flight =>
        {
            float carry = UnitsConverter.Instance.GetDistance(flight.carry);
            float roll = UnitsConverter.Instance.GetDistance(flight.roll);
            return  !isTotal ? Mathf.RoundToInt(carry) : (Mathf.RoundToInt(carry) + Mathf.RoundToInt(roll));
        }));
    }

    private void CalculateAvgValues()
    {
        // Averages are rebuilt for every swing type, not only the current one.
        foreach (KeyValuePair<SwingTypes, List<TFlightData>> pair in _shotsDic)
        {
            _avgValues[pair.Key] = AvgShotsData.Get(pair.Value);
        }
        _isCalculated = true;
    }

    /// <summary>
    /// Picks the current swing's shot whose total position lies farthest from the dispersion data's
    /// average total point; it is null when there are no shots, and ties keep the earlier shot.
    /// </summary>
    public TFlightData GetRemotenessShot()
    {
        CheckIsCalculated();
        TFlightData resultShot = null;
        // Starting at float.MinValue lets the first shot win the first comparison.
        float maxDistance = float.MinValue;
        for (int i = 0; i < _shotsDic[CurrentSwing].Count; i++)
        {
            float distance = Vector2.Distance(_dispersionDatas[CurrentSwing].ShotsTotalAvgPoint, new Vector2(_shotsDic[CurrentSwing][i].totalPosX, _shotsDic[CurrentSwing][i].totalPosY));
            if (distance > maxDistance)
            {
                maxDistance = distance;
                resultShot = _shotsDic[CurrentSwing][i];
            }
        }
        return resultShot;
    }

    private void CheckIsCalculated()
    {
        if(!_isCalculated)
        {
            CalculateAvgValues();
        }
    }
    #endregion
}
