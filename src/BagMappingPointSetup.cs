/*
 * Collects one club's shots and derives statistics from them lazily: average carry, roll, total,
 * offline, side spin and side angle, a tendency label, mean landing points, the farthest pair of
 * shots, a dispersion ellipse and an average trajectory. Each getter calls CheckCalculated, which
 * runs Calculate while the cached flag is false, and adding or removing shots clears that flag.
 * Calculate must run its steps in a fixed order, because the tendency uses the averages, the
 * farthest-pair search uses the center points and the ellipse uses both. Gaps to neighbouring
 * clubs are set afterwards by separate calls and are cleared by any recalculation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class BagMappingPointSetup
{
	public ClubInfo ClubInfo;
	private readonly List<BagMappingShotData> _shots;

	/// <summary>
	/// False after construction, Reset or any shot change; the next getter then recomputes
	/// everything.
	/// </summary>
	private bool _isCalculated;

	#region Fields
	/// <summary>
	/// Carry, roll and total averages are in the current distance units and built from rounded
	/// values; offline, side spin and side angle are plain float means of the shot data.
	/// </summary>
	private float _avgCarry;
	private float _avgTotal;
	private float _avgRoll;
	private float _avgOffline;
	private float _avgSideSpin;
	private float _avgSideAngle;

	private float _totalFarthestDistance;
	private float _carryFarthestDistance;

	private float _longestShotCarry;
	private float _longestShotTotal;

	private float _shortestShotCarry;
	private float _shortestShotTotal;

	/// <summary>
	/// A is half the distance between the farthest pair of shots and B the largest value
	/// EllipseImage.CalcEllipseB gives for the other shots; all four stay 0 with fewer than three
	/// shots.
	/// </summary>
	private float _totalEllipseAYards;
	private float _totalEllipseBYards;
	private float _carryEllipseAYards;
	private float _carryEllipseBYards;

	/// <summary>
	/// Indexes into _shots of the farthest pair, stored as i then j; all 0 with fewer than two
	/// shots.
	/// </summary>
	private int _totalFarthestShotIndex1;
	private int _totalFarthestShotIndex2;
	private int _carryFarthestShotIndex1;
	private int _carryFarthestShotIndex2;

	private string _tendencyString;
	private float _totalEllipseAngle;
	private float _carryEllipseAngle;

	/// <summary>
	/// The plain center points are mean landing positions; the ellipse center points are midpoints
	/// of the farthest pair, measured in the offset space GetShotOffset returns.
	/// </summary>
	private Vector2 _totalCenterPoint;
	private Vector2 _carryCenterPoint;
	private Vector2 _totalEllipseCenterPoint;
	private Vector2 _carryEllipseCenterPoint;

	private float _gapCarryPrevPoint;
	private float _gapTotalPrevPoint;
	private float _gapCarryNextPoint;
	private float _gapTotalNextPoint;

	private bool _hasPrevPoint;
	private bool _hasNextPoint;
	#endregion

	private TFlightTrajectory _avgTrajectory;

	public BagMappingPointSetup(ClubInfo club)
	{
		_shots = new List<BagMappingShotData>();
		ClubInfo = club;
	}

	#region Getters
	/// <summary>
	/// A read-only wrapper over the live list, so it shows shots added later; reading it does not
	/// trigger a calculation.
	/// </summary>
	public ReadOnlyCollection<BagMappingShotData> Shots
	{
		get { return _shots.AsReadOnly(); }
	}

	public bool IsCalculated
	{
		get { return _isCalculated; }
	}

	public IList<TFlightPoint> AvgTotalTrajectory
	{
		get
		{
			CheckCalculated();
			return _avgTrajectory.TotalTrajectory;
		}
	}

	public IList<TFlightPoint> AvgCarryTrajectory
	{
		get
		{
			CheckCalculated();
			return _avgTrajectory.CarryTrajectory;
		}
	}

	public float AvgOffline
	{
		get
		{
			CheckCalculated();
			return _avgOffline;
		}
	}

	public float AvgCarry
	{
		get
		{
			CheckCalculated();
			return _avgCarry;
		}
	}

	public float AvgTotal
	{
		get
		{
			CheckCalculated();
			return _avgTotal;
		}
	}

	public float AvgRoll
	{
		get
		{
			CheckCalculated();
			return _avgRoll;
		}
	}

	public float AvgSideAngle
	{
		get
		{
			CheckCalculated();
			return _avgSideAngle;
		}
	}

	/// <summary>
	/// Returns the mean side spin, the same value the tendency label is derived from.
	/// </summary>
	public float AvgTendency
	{
		get
		{
			CheckCalculated();
			return _avgSideSpin;
		}
	}

	public string TendencyString
	{
		get
		{
			CheckCalculated();
			return _tendencyString;
		}
	}

	/// <summary>
	/// The larger semi-axis doubled, e.g. A of 10 and B of 6 give 20; 0 with fewer than three
	/// shots.
	/// </summary>
	public float TotalDispersion
	{
		get
		{
			CheckCalculated();
			return Mathf.Max(_totalEllipseAYards, _totalEllipseBYards) * 2;
		}
	}

	public float CarryDispersion
	{
		get
		{
			CheckCalculated();
			return Mathf.Max(_carryEllipseAYards, _carryEllipseBYards) * 2;
		}
	}

	public float TotalEllipseAYards
	{
		get
		{
			CheckCalculated();
			return _totalEllipseAYards;
		}
	}

	public float CarryEllipseAYards
	{
		get
		{
			CheckCalculated();
			return _carryEllipseAYards;
		}
	}

	public float TotalEllipseBYards
	{
		get
		{
			CheckCalculated();
			return _totalEllipseBYards;
		}
	}

	public float CarryEllipseBYards
	{
		get
		{
			CheckCalculated();
			return _carryEllipseBYards;
		}
	}

	public float TotalEllipseAngle
	{
		get
		{
			CheckCalculated();
			return _totalEllipseAngle;
		}
	}

	public float CarryEllipseAngle
	{
		get
		{
			CheckCalculated();
			return _carryEllipseAngle;
		}
	}

	public Vector2 TotalCenterPoint
	{
		get
		{
			CheckCalculated();
			return _totalCenterPoint;
		}
	}

	public Vector2 CarryCenterPoint
	{
		get
		{
			CheckCalculated();
			return _carryCenterPoint;
		}
	}

	public Vector2 TotalEllipseCenterPoint
	{
		get
		{
			CheckCalculated();
			return _totalEllipseCenterPoint;
		}
	}

	public Vector2 CarryEllipseCenterPoint
	{
		get
		{
			CheckCalculated();
			return _carryEllipseCenterPoint;
		}
	}

	public float TotalFarthestDistance
	{
		get
		{
			CheckCalculated();
			return _totalFarthestDistance;
		}
	}

	public float CarryFarthestDistance
	{
		get
		{
			CheckCalculated();
			return _carryFarthestDistance;
		}
	}

	public float TotalFarthestShotIndex1
	{
		get
		{
			CheckCalculated();
			return _totalFarthestShotIndex1;
		}
	}

	public float CarryFarthestShotIndex1
	{
		get
		{
			CheckCalculated();
			return _carryFarthestShotIndex1;
		}
	}

	public float TotalFarthestShotIndex2
	{
		get
		{
			CheckCalculated();
			return _totalFarthestShotIndex2;
		}
	}

	public float CarryFarthestShotIndex2
	{
		get
		{
			CheckCalculated();
			return _carryFarthestShotIndex2;
		}
	}

	public float GAPCarryPrevPoint
	{
		get
		{
			CheckCalculated();
			return _gapCarryPrevPoint;
		}
	}

	public float GAPTotalPrevPoint
	{
		get
		{
			CheckCalculated();
			return _gapTotalPrevPoint;
		}
	}

	public float GAPCarryNextPoint
	{
		get
		{
			CheckCalculated();
			return _gapCarryNextPoint;
		}
	}

	public float GAPTotalNextPoint
	{
		get
		{
			CheckCalculated();
			return _gapTotalNextPoint;
		}
	}

	public float LongestShotCarry
	{
		get
		{
			CheckCalculated();
			return _longestShotCarry;
		}
	}

	public float LongestShotTotal
	{
		get
		{
			CheckCalculated();
			return _longestShotTotal;
		}
	}

	public float ShortestShotCarry
	{
		get
		{
			CheckCalculated();
			return _shortestShotCarry;
		}
	}

	public float ShortestShotTotal
	{
		get
		{
			CheckCalculated();
			return _shortestShotTotal;
		}
	}

	public bool HasPrevPoint
	{
		get
		{
			CheckCalculated();
			return _hasPrevPoint;
		}
	}

	public bool HasNextPoint
	{
		get
		{
			CheckCalculated();
			return _hasNextPoint;
		}
	}
	#endregion

	#region Public
	/// <summary>
	/// A shot already in the list is ignored and leaves the cached results valid; otherwise the
	/// next getter recalculates.
	/// </summary>
	public void AddShot(BagMappingShotData shot)
	{
		if (_shots.Contains(shot))
		{
			return;
		}

		_shots.Add(shot);
		_isCalculated = false;
	}

	public void RemoveShot(BagMappingShotData shot)
	{
		if (_shots.Contains(shot))
		{
			_shots.Remove(shot);
			_isCalculated = false;
		}
	}

	/// <summary>
	/// An index at or past the count only logs an error and changes nothing.
	/// </summary>
	public void RemoveShotAt(int index)
	{
		if (index >= _shots.Count)
		{
			AppLog.LogError("Shots doesn't contain shot with index " + index);
			return;
		}

		_shots.RemoveAt(index);
		_isCalculated = false;
	}

	/// <summary>
	/// Does nothing while the cache is valid. With no shots it still marks itself calculated, so
	/// every getter returns the reset zeros, empty tendency text and an empty trajectory.
	/// </summary>
	public void Calculate()
	{
		if (_isCalculated)
		{
			return;
		}
		_isCalculated = true;

		// Clearing first also drops the neighbour gaps and the HasPrevPoint and HasNextPoint
		// flags, so the gap calls must be repeated after each recalculation.
		ResetLocalValues();

		if (_shots.Count == 0)
		{
			return;
		}

		// Order matters: the tendency reads the mean side spin, the farthest search measures
		// offsets from the center points, and the ellipse uses the farthest pair's indexes.
		CalculateAvgValues();
		CalculateTendency();
		SearchCenterPoint();
		SearchFarthestShots();
		CalculateDispersionEllipse();

		// The average trajectory is only rebuilt when there is at least one shot; for an empty list
		// it stays the empty trajectory that ResetLocalValues set.
		_avgTrajectory = TFlightData.CalculateAverageTrajectory(_shots.Select(data => data.ShotFlightData).ToList(), 100);
	}

	/// <summary>
	/// Calculates this point first if needed, so a later getter does not recalculate and clear the
	/// gaps. Gaps are absolute, so the order of the two clubs does not matter, e.g. 150 and 138
	/// give 12.
	/// </summary>
	public void CalculateNextPointGAPValues(BagMappingPointSetup nextPointSetup)
	{
		CheckCalculated();
		_hasNextPoint = (nextPointSetup != null);

		if (_hasNextPoint)
		{
			if (!nextPointSetup.IsCalculated)
			{
				nextPointSetup.Calculate();
			}

			_gapCarryNextPoint = Mathf.Abs(_avgCarry - nextPointSetup.AvgCarry);
			_gapTotalNextPoint = Mathf.Abs(_avgTotal - nextPointSetup.AvgTotal);
		}
		else
		{
			_gapCarryNextPoint = _gapTotalNextPoint = 0;
		}
	}

	/// <summary>
	/// Reuses the previous point's next-gaps, so CalculateNextPointGAPValues must run on the
	/// previous point first. A change to the shots later recalculates and clears these gaps again.
	/// </summary>
	public void SetPrevPointGapValues(BagMappingPointSetup prevPointSetup)
	{
		CheckCalculated();
		// A null neighbour marks this as the first club, with both previous gaps 0.
		_hasPrevPoint = (prevPointSetup != null);

		if (_hasPrevPoint)
		{
			_gapCarryPrevPoint = prevPointSetup.GAPCarryNextPoint;
			_gapTotalPrevPoint = prevPointSetup.GAPTotalNextPoint;
		}
		else
		{
			_gapCarryPrevPoint = _gapTotalPrevPoint = 0;
		}
	}

	public void Reset()
	{
		ResetLocalValues();
		_shots.Clear();
		_isCalculated = false;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so each test pairs a sign with a handedness: positive spin
	/// reads as a fade for right-handers and a draw for left-handers, e.g. 300 with isLefty false
	/// gives Fade; exactly 0 gives Center.
	/// </summary>
	public static string GetTendency(float sideSpin, bool isLefty)
	{
		if (sideSpin > 0 && !isLefty || sideSpin < 0 && isLefty)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Fade");
		}
		if (sideSpin < 0 && !isLefty || sideSpin > 0 && isLefty)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Draw");
		}
		return LocalizationManager.GetLocalizedString("BagMapping_Center");
	}

	/// <summary>
	/// Mirrors GetTendency with the sign reversed: a negative angle is a pull for right-handers and
	/// a push for left-handers, and 0 gives Center.
	/// </summary>
	public static string GetSideAngleString(float sideAngle, bool isLefty)
	{
		if (sideAngle < 0 && !isLefty || sideAngle > 0 && isLefty)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Pull");
		}
		if (sideAngle > 0 && !isLefty || sideAngle < 0 && isLefty)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Push");
		}
		return LocalizationManager.GetLocalizedString("BagMapping_Center");
	}

	/// <summary>
	/// Uses the sign only, without handedness: positive is right, negative left, 0 center.
	/// </summary>
	public static string GetOfflineString(float offline)
	{
		if (offline > 0)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Right");
		}
		if (offline < 0)
		{
			return LocalizationManager.GetLocalizedString("BagMapping_Left2");
		}
		return LocalizationManager.GetLocalizedString("BagMapping_Center");
	}

	/// <summary>
	/// Returns the shot whose total position lies farthest from the mean total position, or null
	/// when there are no shots; ties keep the earlier shot because the test is strict.
	/// </summary>
	public BagMappingShotData GetRemotenessShot()
	{
		// Recomputes the center points directly instead of through Calculate, so it reflects the
		// current shots even when the cache is stale, and it overwrites the cached center points.
		SearchCenterPoint();

		BagMappingShotData remotenessShot = null;
		float distFromCenterMax = float.MinValue;

		foreach (BagMappingShotData shot in _shots)
		{
			float dist = Vector2.Distance(_totalCenterPoint, shot.TotalBallPosition);

			if (dist > distFromCenterMax)
			{
				distFromCenterMax = dist;
				remotenessShot = shot;
			}
		}

		return remotenessShot;
	}
	#endregion

	#region Local Methods
	private void CheckCalculated()
	{
		if (_isCalculated)
		{
			return;
		}

		Calculate();
	}

	/// <summary>
	/// Sets every derived value to its empty state: zeros, empty tendency text, zero vectors, no
	/// neighbours and a fresh empty trajectory.
	/// </summary>
	private void ResetLocalValues()
	{
		_avgCarry = _avgTotal = _avgRoll = _totalFarthestDistance = _carryFarthestDistance =
			_avgOffline = _totalEllipseAYards = _totalEllipseBYards = _carryEllipseAYards =
			_carryEllipseBYards = _totalEllipseAngle = _carryEllipseAngle = _avgSideSpin =
			_avgSideAngle = 0;
		_totalFarthestShotIndex1 = _totalFarthestShotIndex2 = _carryFarthestShotIndex1 =
			_carryFarthestShotIndex2 = 0;
		_tendencyString = string.Empty;
		_totalCenterPoint = _carryCenterPoint = _totalEllipseCenterPoint =
			_carryEllipseCenterPoint = Vector2.zero;
		_gapCarryPrevPoint = _gapTotalPrevPoint = _gapCarryNextPoint = _gapTotalNextPoint = 0;
		_longestShotCarry = _longestShotTotal = _shortestShotCarry = _shortestShotTotal = 0;
		_hasPrevPoint = _hasNextPoint = false;
		_avgTrajectory = new TFlightTrajectory();
	}

	/// <summary>
	/// Each shot's carry and roll are converted to the current units and rounded before summing, so
	/// the extremes are whole numbers; the total average is the sum of the carry and roll averages,
	/// not a separate mean of totals.
	/// </summary>
	private void CalculateAvgValues()
	{
		_avgCarry = _avgTotal = _avgRoll = _avgOffline = _avgSideSpin = _avgSideAngle = 0;
		// Sentinels so the first shot sets both extremes; Calculate only reaches here with at
		// least one shot.
		_longestShotCarry = _longestShotTotal = float.MinValue;
		_shortestShotCarry = _shortestShotTotal = float.MaxValue;

		foreach (BagMappingShotData shot in _shots)
		{
			//convert yards to int in the current distance units
			int carry = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shot.ShotFlightData.carry));
			int roll = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shot.ShotFlightData.roll));

			_avgCarry += carry;
			_avgRoll += roll;

			_avgOffline += shot.ShotFlightData.offline;
			_avgSideSpin += shot.ShotFlightData.sideSpin;
			_avgSideAngle += shot.ShotFlightData.side;

			if (carry > _longestShotCarry)
			{
				_longestShotCarry = carry;
			}
			if (carry < _shortestShotCarry)
			{
				_shortestShotCarry = carry;
			}
			int currentTotal = (carry + roll);

			if (currentTotal > _longestShotTotal)
			{
				_longestShotTotal = currentTotal;
			}
			if (currentTotal < _shortestShotTotal)
			{
				_shortestShotTotal = currentTotal;
			}
		}

		// The cast applies before the division, making it integer division that truncates, e.g.
		// carries 150 and 151 sum to 301 and average 150.
		_avgCarry = (int)_avgCarry / _shots.Count;
		_avgRoll = (int)_avgRoll / _shots.Count;

		_avgTotal = _avgCarry + _avgRoll;

		_avgOffline /= _shots.Count;
		_avgSideSpin /= _shots.Count;
		_avgSideAngle /= _shots.Count;
	}

	private void CalculateTendency()
	{
		// Handedness comes from the first shot only; Calculate guarantees that shot exists.
		_tendencyString = GetTendency(_avgSideSpin, _shots[0].ShotFlightData.isLefty);
	}

	/// <summary>
	/// Means of all shots' total and carry positions; callers must ensure at least one shot, as the
	/// sum is divided by the count.
	/// </summary>
	private void SearchCenterPoint()
	{
		_totalCenterPoint = _carryCenterPoint = Vector2.zero;

		foreach (BagMappingShotData shot in _shots)
		{
			_totalCenterPoint += shot.TotalBallPosition;
			_carryCenterPoint += shot.CarryBallPosition;
		}

		_totalCenterPoint /= _shots.Count;
		_carryCenterPoint /= _shots.Count;
	}

	/// <summary>
	/// Compares every ordered pair, so each pair is measured twice; the strict comparison keeps the
	/// first pair found, which has i smaller than j. With fewer than two shots all results stay 0.
	/// </summary>
	private void SearchFarthestShots()
	{
		_totalFarthestDistance = _carryFarthestDistance = 0;
		_totalFarthestShotIndex1 = _totalFarthestShotIndex2 =
			_carryFarthestShotIndex1 = _carryFarthestShotIndex2 = 0;

		if (_shots.Count < 2)
		{
			return;
		}

		for (int i = 0; i < _shots.Count; ++i)
		{
			for (int j = 0; j < _shots.Count; ++j)
			{
				if (i == j)
				{
					continue;
				}

				float totalDist = Vector2.Distance(
					_shots[i].GetShotOffset(_totalCenterPoint, true),
					_shots[j].GetShotOffset(_totalCenterPoint, true));
				float carryDist = Vector2.Distance(
					_shots[i].GetShotOffset(_carryCenterPoint, false),
					_shots[j].GetShotOffset(_carryCenterPoint, false));

				if (totalDist > _totalFarthestDistance)
				{
					_totalFarthestDistance = totalDist;
					_totalFarthestShotIndex1 = i;
					_totalFarthestShotIndex2 = j;
				}
				if (carryDist > _carryFarthestDistance)
				{
					_carryFarthestDistance = carryDist;
					_carryFarthestShotIndex1 = i;
					_carryFarthestShotIndex2 = j;
				}
			}
		}
	}

	/// <summary>
	/// Needs a third shot, since the two farthest shots only fix the long axis; with fewer the
	/// ellipse values keep their reset zeros.
	/// </summary>
	private void CalculateDispersionEllipse()
	{
		if (_shots.Count < 3)
		{
			return;
		}

		// Half the farthest distance, e.g. shots 40 yards apart give an A of 20.
		_totalEllipseAYards = _totalFarthestDistance / 2;
		_carryEllipseAYards = _carryFarthestDistance / 2;

		Vector2 totalLinePoint1 = _shots[_totalFarthestShotIndex1].GetShotOffset(_totalCenterPoint, true);
		Vector2 totalLineVector =
			_shots[_totalFarthestShotIndex2].GetShotOffset(_totalCenterPoint, true) - totalLinePoint1;

		Vector2 carryLinePoint1 =
			_shots[_carryFarthestShotIndex1].GetShotOffset(_carryCenterPoint, false);
		Vector2 carryLineVector =
			_shots[_carryFarthestShotIndex2].GetShotOffset(_carryCenterPoint, false) -
			carryLinePoint1;

		// The center is the midpoint of the farthest pair and the angle is that of the line
		// joining them.
		_totalEllipseCenterPoint = totalLinePoint1 + (totalLineVector / 2f);
		_totalEllipseAngle = EllipseImage.CalculateAngle(totalLineVector);
		_totalEllipseBYards = SearchMaxEllipseB(_totalEllipseCenterPoint, _totalEllipseAYards,
			_totalEllipseAngle, true);

		_carryEllipseCenterPoint = carryLinePoint1 + (carryLineVector / 2f);
		_carryEllipseAngle = EllipseImage.CalculateAngle(carryLineVector);
		_carryEllipseBYards = SearchMaxEllipseB(_carryEllipseCenterPoint, _carryEllipseAYards,
			_carryEllipseAngle, false);
	}

	/// <summary>
	/// For each shot other than the two axis ends, asks EllipseImage.CalcEllipseB for the B that
	/// shot implies and keeps the largest; infinite or NaN results are skipped.
	/// </summary>
	private float SearchMaxEllipseB(Vector2 ellipseCenterPoint, float ellipseA, float angle, bool isTotal)
	{
		float result = float.MinValue;
		for (int i = 0; i < _shots.Count; ++i)
		{
			if (isTotal && (i == _totalFarthestShotIndex1 || i == _totalFarthestShotIndex2))
			{
				continue;
			}
			if (!isTotal && (i == _carryFarthestShotIndex1 || i == _carryFarthestShotIndex2))
			{
				continue;
			}

			// Offsets are taken from the same center point as the ellipse center, keeping both in
			// one frame.
			Vector2 shotOffset = _shots[i].GetShotOffset(isTotal ? _totalCenterPoint : _carryCenterPoint, isTotal);

			float ellipseB = EllipseImage.CalcEllipseB(shotOffset.x, shotOffset.y,
				ellipseCenterPoint.x, ellipseCenterPoint.y, angle, ellipseA);

			if (float.IsInfinity(ellipseB) || float.IsNaN(ellipseB))
			{
				continue;
			}
			if (ellipseB > result)
			{
				result = ellipseB;
			}
		}

		return result;
	}
	#endregion
}
