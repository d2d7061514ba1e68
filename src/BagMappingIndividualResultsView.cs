/*
 * Fills a per-club results screen from one BagMappingPointSetup: labels for average distance,
 * dispersion, offline and shot-shape tendency, and gaps to the neighbouring clubs checked against
 * an intended gap and tolerance. It also builds a per-shot table with an average row and a
 * vertical distance graph with shot marks, the average point and a dispersion ellipse. Init stores
 * the setup and gap settings and calls UpdateView, which can be called again to switch between
 * carry and total. Each UpdateView first destroys the graph objects cloned by the previous pass.
 * DrawGraphGrid then fixes the distance range and pixel scale that every later graph step reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingIndividualResultsView : MonoBehaviour
{
	[SerializeField]
	private Text _pointInfoLabel;

	[SerializeField]
	private Text _clubNameLabel;

	[SerializeField]
	private Image _clubIcon;

	[SerializeField]
	private Text _avgDistanceValue;

	[SerializeField]
	private Text _avgDistanceUnits;

	[SerializeField]
	private Text _avgDistanceHeader;

	[SerializeField]
	private Text _shotDispersionValue;

	[SerializeField]
	private Text _shotDispersionUnits;

	[SerializeField]
	private Text _offlineTendencyValue;

	[SerializeField]
	private Text _offlineTendencyUnits;

	[SerializeField]
	private Image _offlineTendencyImageLeft;

	[SerializeField]
	private Image _offlineTendencyImageRight;

	[SerializeField]
	private Text _shotShapeTendencyLabel;

	[SerializeField]
	private Image _shotShapeTendencyImageLeft;

	[SerializeField]
	private Image _shotShapeTendencyImageRight;

	[SerializeField]
	private Text _gapToNextClubValue;

	[SerializeField]
	private Text _gapToNextClubUnits;

	[SerializeField]
	private Image _gapToNextClubImageOk;

	[SerializeField]
	private Image _gapToNextClubImageWarn;

	[SerializeField]
	private Text _gapToPrevClubValue;

	[SerializeField]
	private Text _gapToPrevClubUnits;

	[SerializeField]
	private Image _gapToPrevClubImageOk;

	[SerializeField]
	private Image _gapToPrevClubImageWarn;

	[SerializeField]
	private BagMappingResultsShotView[] _shotInfos;

	[SerializeField]
	private BagMappingResultsShotView _averageShotInfo;

	[SerializeField]
	private Text _shotTableDistanceHeader;

	[SerializeField]
	private RectTransform _fullGraphTransform;

	[SerializeField]
	private RectTransform _graphTransform;

	[SerializeField]
	private EllipseImage _dispersionEllipse;

	[SerializeField]
	private Image _shotPoint;

	[SerializeField]
	private Image _tendencyPoint;

	[SerializeField]
	private Text _graphDistanceMarker;

	[SerializeField]
	private CoordinateAxisTextureUGUI _axisTexture;

	/// <summary>
	/// Pixels per distance unit, set by DrawGraphGrid as graph height divided by the shown range.
	/// DrawAvgPoint, DrawShots and GetEllipseData reuse it for both axes, so they must run after
	/// the grid is drawn.
	/// </summary>
	private float yardsToPixelsKoef;

	/// <summary>
	/// Grid labels and shot marks cloned during a pass; ClearObjects destroys them so repeated
	/// UpdateView calls do not stack duplicates.
	/// </summary>
	private readonly List<GameObject> _objectForClear = new List<GameObject>();

	private BagMappingPointSetup _pointSetup;

	private int _pointNumber;

	private int _maxPoints;

	private float _intendedGap;

	private float _gapTolerance;

	/// <summary>
	/// Lowest distance shown at the bottom of the graph; points are placed by subtracting it before
	/// scaling.
	/// </summary>
	private int _graphYLow;

	private int _graphYHigh;

	/// <summary>
	/// Fallback grid spacing, used when rounding the step to a multiple of five yields zero.
	/// </summary>
	private const int MinStep = 5;

	/// <summary>
	/// Exposes the outer graph container, not the inner _graphTransform used for scaling and
	/// bounds.
	/// </summary>
	public RectTransform GraphTransform => _fullGraphTransform;

	/// <summary>
	/// Must run before any other UpdateView call, since UpdateView reads the setup, point numbers
	/// and gap settings stored here.
	/// </summary>
	public void Init(BagMappingPointSetup setup, int pointNumber, int maxPoints, bool isTotal, float intendedGap, float gapTolerance, Action viewIsDoneAction)
	{
		_pointSetup = setup;
		_pointNumber = pointNumber;
		_maxPoints = maxPoints;
		_intendedGap = intendedGap;
		_gapTolerance = gapTolerance;
		UpdateView(isTotal);
		// Invoked synchronously once the view has been filled.
		viewIsDoneAction();
	}

	public void Deinit()
	{
		// Releases only the axis texture; the cloned markers in _objectForClear are not destroyed
		// here.
		_axisTexture.CleanUp();
	}

	public void UpdateView(bool isTotal)
	{
		// Runs first so that switching between carry and total does not leave old markers, shot
		// marks or table rows from the previous pass.
		ClearObjects();
		string currentDistanceUnitsShort = UnitsConverter.CurrentDistanceUnitsShort;
		string currentDistanceUnitsLong = UnitsConverter.CurrentDistanceUnitsLong;
		_pointInfoLabel.SetLocalizedTextFormat("BagMapping_ClubOf", _pointNumber.ToString(), _maxPoints.ToString(), Club.GetLocalizedClubName(_pointSetup.ClubInfo.ClubName));
		_clubNameLabel.text = Club.GetLocalizedClubName(_pointSetup.ClubInfo.ClubName);
		_clubIcon.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(_pointSetup.ClubInfo.ClubName));
		_avgDistanceValue.text = (isTotal ? _pointSetup.AvgTotal : _pointSetup.AvgCarry).ToString("F0");
		_avgDistanceUnits.text = currentDistanceUnitsLong;
		_avgDistanceHeader.SetLocalizedTextFormat("BagMapping_Avg", isTotal ? LocalizationManager.GetLocalizedString("BagMapping_Total") : LocalizationManager.GetLocalizedString("BagMapping_Carry"));
		_shotDispersionValue.text = UnitsConverter.Instance.GetDistance(isTotal ? _pointSetup.TotalDispersion : _pointSetup.CarryDispersion).ToString("F0");
		_shotDispersionUnits.text = currentDistanceUnitsLong;
		_offlineTendencyValue.text = UnitsConverter.Instance.GetDistance(_pointSetup.AvgOffline).ToString("F1");
		_offlineTendencyUnits.text = currentDistanceUnitsShort;
		// A negative average offline shows the left image, and zero or positive shows the right
		// one, so exactly one is active; shape tendency below uses the same split.
		_offlineTendencyImageLeft.gameObject.SetActive(_pointSetup.AvgOffline < 0f);
		_offlineTendencyImageRight.gameObject.SetActive(_pointSetup.AvgOffline >= 0f);
		_shotShapeTendencyLabel.text = _pointSetup.TendencyString;
		_shotShapeTendencyImageLeft.gameObject.SetActive(_pointSetup.AvgTendency < 0f);
		_shotShapeTendencyImageRight.gameObject.SetActive(_pointSetup.AvgTendency >= 0f);
		float nextGap = (isTotal ? _pointSetup.GAPTotalNextPoint : _pointSetup.GAPCarryNextPoint);
		// Without a neighbouring club the value reads as not available and the units are left
		// blank.
		_gapToNextClubValue.text = (_pointSetup.HasNextPoint ? nextGap.ToString("F1") : LocalizationManager.GetLocalizedString("Practice_NA"));
		_gapToNextClubUnits.text = (_pointSetup.HasNextPoint ? currentDistanceUnitsShort : string.Empty);
		bool isNextGapOk = IsGapOk(nextGap);
		// Both the ok and warning images stay hidden when there is no neighbour; otherwise exactly
		// one shows, chosen by IsGapOk.
		_gapToNextClubImageOk.gameObject.SetActive(_pointSetup.HasNextPoint ? isNextGapOk : false);
		_gapToNextClubImageWarn.gameObject.SetActive(_pointSetup.HasNextPoint && !isNextGapOk);
		float prevGap = (isTotal ? _pointSetup.GAPTotalPrevPoint : _pointSetup.GAPCarryPrevPoint);
		_gapToPrevClubValue.text = (_pointSetup.HasPrevPoint ? prevGap.ToString("F1") : LocalizationManager.GetLocalizedString("Practice_NA"));
		_gapToPrevClubUnits.text = (_pointSetup.HasPrevPoint ? currentDistanceUnitsShort : string.Empty);
		bool isPrevGapOk = IsGapOk(prevGap);
		_gapToPrevClubImageOk.gameObject.SetActive(_pointSetup.HasPrevPoint ? isPrevGapOk : false);
		_gapToPrevClubImageWarn.gameObject.SetActive(_pointSetup.HasPrevPoint && !isPrevGapOk);
		FillShotsTable(isTotal);
		DrawGraph(isTotal);
	}

	private void FillShotsTable(bool isTotal)
	{
		_shotTableDistanceHeader.SetLocalizedText(isTotal ? "BagMapping_Total" : "BagMapping_Carry");
		// With no shots the table rows and the average row stay hidden, as ClearObjects left them.
		if (_pointSetup.Shots.Count == 0)
		{
			return;
		}
		for (int i = 0; i < _pointSetup.Shots.Count; i++)
		{
			BagMappingShotData bagMappingShotData = _pointSetup.Shots[i];
			// Assumes _shotInfos has at least as many rows as the setup has shots; rows beyond the
			// shot count stay hidden.
			BagMappingResultsShotView bagMappingResultsShotView = _shotInfos[i];
			bagMappingResultsShotView.ShotNumber.text = (i + 1).ToString();
			int carry = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(bagMappingShotData.ShotFlightData.carry));
			int roll = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(bagMappingShotData.ShotFlightData.roll));
			// Carry and roll are rounded separately before adding, so the total can differ by one
			// from rounding the sum: carry 150.6 and roll 10.6 give 151 + 11 = 162, not 161.
			bagMappingResultsShotView.Distance.text = (isTotal ? (carry + roll).ToString() : carry.ToString());
			bagMappingResultsShotView.Offline.text = UnitsConverter.Instance.GetDistance(bagMappingShotData.ShotFlightData.offline).ToString("F1");
			bagMappingResultsShotView.Shape.text = bagMappingShotData.GetTendency();
			bagMappingResultsShotView.gameObject.SetActive(value: true);
		}
		// The average row uses the setup's precomputed averages rather than averaging the table
		// values.
		_averageShotInfo.Distance.text = (isTotal ? _pointSetup.AvgTotal.ToString("F0") : _pointSetup.AvgCarry.ToString("F0"));
		_averageShotInfo.Offline.text = UnitsConverter.Instance.GetDistance(_pointSetup.AvgOffline).ToString("F1");
		_averageShotInfo.Shape.text = _pointSetup.TendencyString;
		_averageShotInfo.gameObject.SetActive(value: true);
	}

	private void ClearObjects()
	{
		// Unity defers Destroy to the end of the frame, but the list is cleared at once so the new
		// pass starts with an empty list.
		foreach (GameObject item in _objectForClear)
		{
			Destroy(item);
		}
		_objectForClear.Clear();
		BagMappingResultsShotView[] shotInfos = _shotInfos;
		for (int i = 0; i < shotInfos.Length; i++)
		{
			shotInfos[i].gameObject.SetActive(value: false);
		}
		_averageShotInfo.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Converts the stored intended gap and tolerance to the current units and accepts gaps inside
	/// the closed range. With intended 10 and tolerance 3, any gap from 7 to 13 inclusive is ok and
	/// 13.1 is a warning.
	/// </summary>
	private bool IsGapOk(float gapValue)
	{
		float intendedGap = UnitsConverter.Instance.GetDistance(_intendedGap);
		float gapTolerance = UnitsConverter.Instance.GetDistance(_gapTolerance);
		return intendedGap + gapTolerance >= gapValue && gapValue >= intendedGap - gapTolerance;
	}

	private void DrawGraph(bool isTotal)
	{
		// Order matters: DrawGraphGrid sets _graphYLow and yardsToPixelsKoef, which the three
		// later steps read.
		DrawGraphGrid(isTotal);
		DrawAvgPoint(isTotal);
		DrawShots(isTotal);
		DrawDispersionEllipse(isTotal);
	}

	private void DrawGraphGrid(bool isTotal)
	{
		float shortestValue = (isTotal ? _pointSetup.ShortestShotTotal : _pointSetup.ShortestShotCarry);
		float longestValue = (isTotal ? _pointSetup.LongestShotTotal : _pointSetup.LongestShotCarry);
		Vector2 centerPoint = (isTotal ? _pointSetup.TotalCenterPoint : _pointSetup.CarryCenterPoint);
		float centerDistance = UnitsConverter.Instance.GetDistance(centerPoint.y);
		float shortestDeviation = Mathf.Abs(centerDistance - shortestValue);
		float longestDeviation = Mathf.Abs(centerDistance - longestValue);
		float maxDeviation = Mathf.Max(longestDeviation, shortestDeviation);
		// The range is centred on the average distance and spans the farther extreme plus five
		// units of margin, with low floored at zero. Example: center 150, shortest 140 and longest
		// 165 give a max deviation of 15, so low is 130 and high is 170.
		int low = Mathf.Max((int)(centerDistance - (maxDeviation + 5f)), 0);
		int high = (int)(centerDistance + (maxDeviation + 5f));
		CorrectHighAndLowValues(ref low, ref high);
		_graphYLow = low;
		_graphYHigh = high;
		// Computed after CorrectHighAndLowValues, which keeps the range at least 40 units wide, so
		// the divisor is never zero.
		yardsToPixelsKoef = _graphTransform.rect.height / (_graphYHigh - _graphYLow);
		// Aims for about eight grid lines, rounded to the nearest multiple of five. Range 60 gives
		// 7.5, rounded to 8, which is 1.6 fives, rounded to 2, so the step is 10; range 40 gives a
		// step of 5.
		int step = Mathf.RoundToInt((high - low) / 8f);
		float stepInFives = step / 5f;
		step = Mathf.RoundToInt(stepInFives) * 5;
		if (step == 0)
		{
			step = MinStep;
		}
		List<int> gridValues = new List<int>();
		// Starts at the first multiple of five strictly above low by integer division, so low 130
		// or 132 both start at 135; lines continue while below high.
		int i = low / 5 * 5 + 5;
		for (; i < high; i += step)
		{
			gridValues.Add(i);
			GameObject marker = Instantiate(_graphDistanceMarker.gameObject, _graphDistanceMarker.transform.parent);
			// Each label sits 10 pixels right of the edge and at (value - low) * scale + 10 above
			// the bottom. In the 130 to 170 example, 150 lands at half the graph height plus 10.
			marker.GetComponent<Text>().text = i.ToString();
			(marker.transform as RectTransform).anchoredPosition = new Vector2(10f, i * yardsToPixelsKoef - low * yardsToPixelsKoef + 10f);
			_objectForClear.Add(marker);
			marker.SetActive(value: true);
		}
		// The same grid values go to the axis texture, sized to the inner graph in pixels, so its
		// lines match the labels.
		_axisTexture.DrawTexture((int)_graphTransform.rect.width, (int)_graphTransform.rect.height, low, high, gridValues.ToArray(), CoordinateAxisTextureUGUI.AxisDirection.Vertical, new Color(0.95f, 0.95f, 0.95f, 1f), 2);
	}

	private void CorrectHighAndLowValues(ref int low, ref int high)
	{
		// Widens the range by five on each side until it spans at least 40 units; once low is
		// clamped at zero only high grows. Example: 0 to 20 becomes 0 to 25, then 30, then 35,
		// then 40. The loop always ends because high rises every round.
		while (high - low < 40)
		{
			high += 5;
			low -= 5;
			if (low < 0)
			{
				low = 0;
			}
		}
	}

	private void DrawAvgPoint(bool isTotal)
	{
		// With no shots the average point is hidden rather than placed from an empty setup.
		if (_pointSetup.Shots.Count == 0)
		{
			_tendencyPoint.gameObject.SetActive(value: false);
			return;
		}
		Vector2 centerPoint = (isTotal ? _pointSetup.TotalCenterPoint : _pointSetup.CarryCenterPoint);
		// x is scaled from zero and y is measured up from _graphYLow. A center of (-3, 150) in
		// display units, with low 130 and 10 pixels per unit, lands at (-30, 200).
		Vector3 point = new Vector3(UnitsConverter.Instance.GetDistance(centerPoint.x) * yardsToPixelsKoef, (UnitsConverter.Instance.GetDistance(centerPoint.y) - _graphYLow) * yardsToPixelsKoef);
		if (!IsPointInGraphArea(point))
		{
			_tendencyPoint.gameObject.SetActive(value: false);
		}
		else
		{
			((_tendencyPoint.transform as RectTransform)).anchoredPosition = point;
			_tendencyPoint.gameObject.SetActive(value: true);
		}
	}

	private bool IsPointInGraphArea(Vector3 point)
	{
		// Horizontally the point must lie within half the width on either side of zero; vertically
		// only its magnitude is checked against the full height.
		return Mathf.Abs(point.x) <= _graphTransform.rect.width / 2f && Mathf.Abs(point.y) <= _graphTransform.rect.height;
	}

	private void DrawShots(bool isTotal)
	{
		foreach (BagMappingShotData shot in _pointSetup.Shots)
		{
			Vector2 position = (isTotal ? shot.TotalBallPosition : shot.CarryBallPosition);
			Vector3 point = new Vector3(UnitsConverter.Instance.GetDistance(position.x) * yardsToPixelsKoef, (UnitsConverter.Instance.GetDistance(position.y) - _graphYLow) * yardsToPixelsKoef);
			// Shots outside the graph are skipped rather than clamped, so there can be fewer marks
			// than table rows.
			if (IsPointInGraphArea(point))
			{
				GameObject shotMark = Instantiate(_shotPoint.gameObject, _shotPoint.transform.parent);
				(shotMark.transform as RectTransform).anchoredPosition = point;
				shotMark.SetActive(value: true);
				_objectForClear.Add(shotMark);
			}
		}
	}

	private void DrawDispersionEllipse(bool isTotal)
	{
		// Fewer than three shots hide the ellipse.
		if (_pointSetup.Shots.Count < 3)
		{
			_dispersionEllipse.gameObject.SetActive(value: false);
			return;
		}
		_dispersionEllipse.DrawEllipse(GetEllipseData(isTotal));
		_dispersionEllipse.gameObject.SetActive(value: true);
	}

	private EllipseData GetEllipseData(bool isTotal)
	{
		// Returns an empty ellipse for fewer than three shots, matching the guard in
		// DrawDispersionEllipse.
		if (_pointSetup.Shots.Count < 3)
		{
			return new EllipseData(0f, 0f, 0f, Vector2.zero);
		}
		Vector2 centerPoint = (isTotal ? _pointSetup.TotalCenterPoint : _pointSetup.CarryCenterPoint);
		float centerX = UnitsConverter.Instance.GetDistance(centerPoint.x) * yardsToPixelsKoef;
		float centerY = UnitsConverter.Instance.GetDistance(centerPoint.y) * yardsToPixelsKoef;
		Vector2 ellipseOffset = (isTotal ? _pointSetup.TotalEllipseCenterPoint : _pointSetup.CarryEllipseCenterPoint);
		float ellipseA = (isTotal ? UnitsConverter.Instance.GetDistance(_pointSetup.TotalEllipseAYards) : UnitsConverter.Instance.GetDistance(_pointSetup.CarryEllipseAYards)) * yardsToPixelsKoef;
		float distance = UnitsConverter.Instance.GetDistance(isTotal ? _pointSetup.TotalEllipseBYards : _pointSetup.CarryEllipseBYards);
		float ellipseB = distance * yardsToPixelsKoef;
		float ellipseAngle = (isTotal ? _pointSetup.TotalEllipseAngle : _pointSetup.CarryEllipseAngle);
		// Unlike the points, the ellipse center is measured from the graph's vertical middle: y =
		// (center y + offset y - low) * scale - height / 2. Example: center 150, offset 0, low
		// 130, scale 10 and height 400 give 200 - 200 = 0, the middle.
		Vector2 ellipseCenter = new Vector2(centerX, centerY) - new Vector2(0f, _graphTransform.rect.height * 0.5f) + new Vector2(UnitsConverter.Instance.GetDistance(ellipseOffset.x), UnitsConverter.Instance.GetDistance(ellipseOffset.y)) * yardsToPixelsKoef;
		ellipseCenter = new Vector2(ellipseCenter.x, ellipseCenter.y - _graphYLow * yardsToPixelsKoef);
		return new EllipseData(ellipseA, ellipseB, ellipseAngle, ellipseCenter);
	}
}
