/*
 * Rotates a dial needle about its local Z axis to show a value between a configured minimum and
 * maximum. Start turns the start and end angles into a signed sweep, plus a midpoint in
 * bidirectional mode, and SetUpNeedlePositions reruns it when angles change at runtime.
 * UpdateNeedle then maps a value linearly across the sweep. Bidirectional needles instead swing
 * either way from the midpoint.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI_NeedleAnimator : MonoBehaviour 
{
	[Range(0f,360f)]
	public float startPositionEuler;

	[Range(0f,360f)]
	public float endPositionEuler;

	private float deltaAnglesEuler;
	private float midPositionEuler;

	public enum NEEDLE_DIRECTION {
		EULER_POSITIVE,		//	increase euler angle position
		EULER_NEGATIVE,		//	decrease euler angle position
		BI_DIRECTIONAL		//	both ways
	}

	public NEEDLE_DIRECTION needleDirection;

	private float dialValueAtStart;
	private float dialValueAtEnd;
	private float dialValueDelta;

	private float needlePositionEuler;

	public float startValue {
		get {
			return dialValueAtStart;
		}
	}

	public float endValue {
		get {
			return dialValueAtEnd;
		}
	}

	void Start()
	{
		deltaAnglesEuler = endPositionEuler - startPositionEuler;

		needlePositionEuler = startPositionEuler;

		// Equal start and end angles are read as a full 360-degree sweep.
		if ( endPositionEuler == startPositionEuler ) {
			deltaAnglesEuler = 360f;
		}

		if ( needleDirection == NEEDLE_DIRECTION.EULER_NEGATIVE ) {
			deltaAnglesEuler *= -1;
		}

		// Midpoint example: start 0, end 180 gives a sweep of 180 and a midpoint of 90.
		if ( needleDirection == NEEDLE_DIRECTION.BI_DIRECTIONAL ) {
			midPositionEuler = deltaAnglesEuler / 2 + startPositionEuler;
		}
	}

	public void SetUpDialValues( float minValue, float maxValue )
	{
		dialValueAtStart = minValue;
		dialValueAtEnd = maxValue;

		// Bounds given in reverse order are swapped, so the start value is always the lower one.
		if ( dialValueAtStart > dialValueAtEnd ) {
			dialValueAtStart = maxValue;
			dialValueAtEnd = minValue;
		}

		dialValueDelta = dialValueAtEnd - dialValueAtStart;
	}

	public void SetUpNeedlePositions( float startAngleEuler, float endAngleEuler, NEEDLE_DIRECTION direction )
	{
		needleDirection = direction;
		startPositionEuler = startAngleEuler;
		endPositionEuler = endAngleEuler;

		Start();
	}

	public void UpdateNeedle( float currentValue )
	{

		if ( needleDirection == NEEDLE_DIRECTION.BI_DIRECTIONAL ) {
				BiDirectionalUpdate( currentValue );
			return;
		}

		// Linear example: angles 0 to 270 going positive and values 0 to 400 turn a value of 100
		// into a ratio of 0.25 and a needle angle of 67.5.
		currentValue = Mathf.Clamp(currentValue, dialValueAtStart, dialValueAtEnd);

		currentValue -= dialValueAtStart;
		float ratio = currentValue/dialValueDelta;

		needlePositionEuler = startPositionEuler;
		needlePositionEuler += deltaAnglesEuler * ratio;
		transform.localEulerAngles = new Vector3(0,0,needlePositionEuler);
	}

	private void BiDirectionalUpdate( float currentValue )
	{
		float halfSweepEuler = deltaAnglesEuler / 2;

		// The needle sits currentValue degrees from the middle, so the value is kept within half the
		// sweep either way.
		currentValue = Mathf.Clamp(currentValue, -Mathf.Abs(halfSweepEuler), Mathf.Abs(halfSweepEuler));

		float ratio = currentValue/halfSweepEuler;

		needlePositionEuler = midPositionEuler;
		// ratio times halfSweep equals currentValue, so with a midpoint of 90 a value of 30 sets
		// the needle to 60.
		needlePositionEuler -= halfSweepEuler * ratio;

		transform.localEulerAngles = new Vector3(0,0,needlePositionEuler);
	}

	public void Reset()
	{
		transform.localEulerAngles = new Vector3(0,0,startPositionEuler);

		if ( needleDirection == NEEDLE_DIRECTION.BI_DIRECTIONAL ) {
			transform.localEulerAngles = new Vector3(0,0,midPositionEuler);
		}
	}

	/// <summary>
	/// Runs in edit mode as well because of ExecuteInEditMode; outside play mode it holds negative
	/// needles at their start angle and bidirectional needles at their recomputed midpoint.
	/// </summary>
	public void Update()
	{
		if ( !Application.isPlaying ) {

			if ( needleDirection == NEEDLE_DIRECTION.EULER_NEGATIVE ) {
				transform.localEulerAngles = new Vector3(0,0,startPositionEuler);
			}

			if ( needleDirection == NEEDLE_DIRECTION.BI_DIRECTIONAL ) {
				Start();
				transform.localEulerAngles = new Vector3(0,0,midPositionEuler);
			}
		}
	}
}
