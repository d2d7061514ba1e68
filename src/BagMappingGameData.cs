/*
 * Summarises a bag-mapping session built from one BagMappingPointSetup per club. It sorts the
 * clubs by average carry or by average total distance, has each point compute its gaps to its
 * neighbours, and averages gap, dispersion, offline, tendency and side angle across the clubs.
 * Results are computed lazily: every average getter goes through CheckCalculated. UpdateSetup,
 * Reset and a change of IsTotalSelected each clear _isCalculated, so the next read recomputes.
 * Switching between carry and total re-sorts the clubs, so the gaps and the closest and farthest
 * pairs all follow the chosen metric.
 */
using Data;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class BagMappingGameData 
{
	/// <summary>
	/// Names the two neighbouring clubs of one gap in the sorted order and the distance between
	/// them; a new instance has empty names and a distance of 0.
	/// </summary>
	public class ClubsGap 
	{
		public string FirstClub;
		public string SecondClub;
		public float GapDistance;

		public ClubsGap ()
		{
			FirstClub = string.Empty;
			SecondClub = string.Empty;
			GapDistance = 0.0f;
		}
	}

	bool _isTotalSelected;
	/// <summary>
	/// Calculate returns at once while this is true, so cached averages are rebuilt only after
	/// something clears it.
	/// </summary>
	bool _isCalculated;

	float _avgCarryGAP;
	float _avgTotalGAP;
	float _avgTotalDispersion;
	float _avgCarryDispersion;
	float _avgOffline;
	float _avgTendency;
	float _avgSideAngle;
	string _avgTendencyString;
	string _avgSideAngleString;

	/// <summary>
	/// _points keeps the caller's order and is the list that gets averaged; _sortedPoints is a new
	/// list, ordered shortest to longest by the selected metric, and it is the list walked for
	/// gaps.
	/// </summary>
	IList<BagMappingPointSetup> _points;
	IList<BagMappingPointSetup> _sortedPoints;
	ClubsGap _closestGap;
	ClubsGap _farthestGap;

	public event Action OnIsTotalChanged;

	public DateTime GameStartTime { get; private set; }

	public IList<BagMappingPointSetup> Points { get { return _points; } }
	
	public IList<BagMappingPointSetup> SortedPoints { get { return _sortedPoints; } }

	/// <summary>
	/// Handedness is read only from the first shot of the first point; with no points, no shots or
	/// no flight data it reports false.
	/// </summary>
	public bool IsLefty { get { return Points.Count == 0 || Points[0].Shots.Count == 0 || Points[0].Shots[0].ShotFlightData == null ? false : Points[0].Shots[0].ShotFlightData.isLefty; } }

    public float IntendedGap { get; private set;}
    public float GapTolerance { get; private set; }

	public bool IsTotalSelected
	{
		get { return _isTotalSelected; }
		set
		{
			// Assigning the current value does nothing, so no recompute happens and listeners are
			// not notified.
			if( value == _isTotalSelected )
				return;

			_isTotalSelected = value;
			_isCalculated = false;

			// The recompute runs before the event is raised, so handlers read the averages, gaps
			// and sort order for the new metric.
			Calculate();

			if( OnIsTotalChanged == null )
				return;

			OnIsTotalChanged();
		}
	}
	
	public float AvgCarryGAP
	{
		get
		{
			CheckCalculated();
			return _avgCarryGAP;
		}
	}

	public float AvgTotalGAP
	{
		get
		{
			CheckCalculated();
			return _avgTotalGAP;
		}
	}

	public float AvgTotalDispersion
	{
		get
		{
			CheckCalculated();
			return _avgTotalDispersion;
		}
	}

	public float AvgCarryDispersion
	{
		get
		{
			CheckCalculated();
			return _avgCarryDispersion;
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

	public string AvgTendencyString { get { CheckCalculated(); return _avgTendencyString; } }

	public string AvgSideAngleString { get { CheckCalculated(); return _avgSideAngleString; } }

	/// <summary>
	/// While no gap pair has been stored, this returns a fresh empty ClubsGap rather than null.
	/// </summary>
	public ClubsGap ClosestGap { get { return _closestGap ?? new ClubsGap (); } }

	public ClubsGap FarthestGap { get { return _farthestGap ?? new ClubsGap (); } }

	public BagMappingGameData( IList<BagMappingPointSetup> points, float intendedGap, float gapTolerance, DateTime startTime )
	{
		_points = points;
		GameStartTime = startTime;
		IntendedGap = intendedGap;
		GapTolerance = gapTolerance;
		_isCalculated = false;
	}

	/// <summary>
	/// When points already exist, only ClubInfo is copied, index by index. pointSetups must
	/// therefore be in the same order and at least as long as the current list. Shots already
	/// recorded on the points stay in place.
	/// </summary>
	public void UpdateSetup( IList<BagMappingPointSetup> pointSetups )
	{
		if( _points == null ) {
			_points = pointSetups;
		}
		else {
			for( int i = 0; i < _points.Count; i++ ) {
				_points[i].ClubInfo = pointSetups[i].ClubInfo;
			}
		}
		_isCalculated = false;
	}

	public void Calculate()
	{
		if (_isCalculated) {
			return;
		}

		ResetLocalValues ();

		// With no points, the averages keep the zero values just reset and _isCalculated stays
		// false.
		if (_points == null || _points.Count == 0) {
			return;
		}

		// Sorting must come before the gap pass, which reads each club's neighbours from
		// _sortedPoints.
		SortPoints ();
		
		CalculateGapValues ();

		foreach (BagMappingPointSetup point in _points) {
			if (!point.IsCalculated) {
				point.Calculate ();
			}

			_avgCarryGAP += point.GAPCarryNextPoint;
			_avgTotalGAP += point.GAPTotalNextPoint;
			_avgTotalDispersion += point.TotalDispersion;
			_avgCarryDispersion += point.CarryDispersion;
			_avgTendency += point.AvgTendency;
			_avgOffline += point.AvgOffline;
			_avgSideAngle += point.AvgSideAngle;
		}

		// Gaps exist only between adjacent clubs, so they are averaged over Count - 1 pairs. Four
		// clubs give 3 gaps; a single club has none, and its average gap stays 0.
		_avgCarryGAP /= Mathf.Max (1, _points.Count - 1);
		_avgTotalGAP /= Mathf.Max (1, _points.Count - 1);
		_avgTotalDispersion /= _points.Count;
		_avgCarryDispersion /= _points.Count;
		_avgOffline /= _points.Count;
		_avgTendency /= _points.Count;
		_avgSideAngle /= _points.Count;

		// The tendency and side-angle labels come from the averaged values, and the first shot's
		// handedness is applied to all clubs.
		_avgTendencyString = BagMappingPointSetup.GetTendency (_avgTendency, IsLefty);
		_avgSideAngleString = BagMappingPointSetup.GetSideAngleString (_avgSideAngle, IsLefty);

		_isCalculated = true;
	}

	void ResetLocalValues ()
	{
		_avgCarryGAP = _avgTotalGAP = _avgTotalDispersion = _avgCarryDispersion = _avgOffline = _avgTendency = _avgSideAngle = 0.0f;
		_avgTendencyString = _avgSideAngleString = string.Empty;
	}

	public void Reset()
	{
		ResetLocalValues ();

		foreach (BagMappingPointSetup point in _points) {
			point.Reset ();
		}

		// Restarts the session clock at the moment of the reset.
		GameStartTime = DateTime.Now.ToLocalTime ();

		_isCalculated = false;
	}
	
	void CheckCalculated ()
	{
		if( ! _isCalculated ) {
			Calculate();
		}
	}

	void SortPoints()
	{
		// OrderBy sorts ascending and is stable, so clubs with equal averages keep their order
		// from _points.
		_sortedPoints = _isTotalSelected ? _points.OrderBy (setup => setup.AvgTotal).ToList () : _points.OrderBy (setup => setup.AvgCarry).ToList ();
	}

	void CalculateGapValues ()
	{
		if (_points.Count == 1) {
			return;
		}

		// The seeds are the extreme float values, so the first real gap (i == 1) replaces both of
		// them.
		float closestGapDistance = float.MaxValue;
		string gapClub1Name = string.Empty;
		string gapClub2Name = string.Empty;

		float farthestGapDistance = float.MinValue;
		string gapClub1NameFarthest = string.Empty;
		string gapClub2NameFarthest = string.Empty;

		for (int i = 0; i < _sortedPoints.Count; i++) {
			// The longest club has no next neighbour and receives null.
			BagMappingPointSetup nextSetup = i != _sortedPoints.Count - 1 ? _sortedPoints [i + 1] : null;
			_sortedPoints [i].CalculateNextPointGAPValues (nextSetup);

			if (i > 0) {
				_sortedPoints [i].SetPrevPointGapValues (_sortedPoints [i - 1]);
				// Each gap is measured from the previous, shorter club, using carry or total to
				// match how the list was sorted.
				float gapDistance = !IsTotalSelected ? _sortedPoints [i].GAPCarryPrevPoint : _sortedPoints [i].GAPTotalPrevPoint;

				// Strict comparisons keep the first pair found on a tie. Sorted gaps of 12, 9 and
				// 9 make the second and third clubs the closest pair.
				if (gapDistance < closestGapDistance) {
					closestGapDistance = gapDistance;
					gapClub1Name = _sortedPoints [i - 1].ClubInfo.ClubName;
					gapClub2Name = _sortedPoints [i].ClubInfo.ClubName;
				}

				if (gapDistance > farthestGapDistance) {
					farthestGapDistance = gapDistance;
					gapClub1NameFarthest = _sortedPoints [i - 1].ClubInfo.ClubName;
					gapClub2NameFarthest = _sortedPoints [i].ClubInfo.ClubName;
				}
			} else {
				_sortedPoints [i].SetPrevPointGapValues (null);
			}
		}

        _closestGap = new ClubsGap()
        {
            FirstClub = gapClub1Name,
            SecondClub = gapClub2Name,
            GapDistance = closestGapDistance
        };

        _farthestGap = new ClubsGap()
        {
            FirstClub = gapClub1NameFarthest,
            SecondClub = gapClub2NameFarthest,
            GapDistance = farthestGapDistance
        };
	}
}
