/*
 * Drives the shader material of a UI image that draws the dog-leg target in the offline view.
 * Awake caches the image's material. SetDogTargetParams turns metre values into fractions of
 * FieldSize and writes them as shader floats. Show toggles the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FairwaysOfflineView : MonoBehaviour
{
	private const float FieldSize = 365.75998f;
	private const float DefaultDistanceToLowerThreshold = 68.58f;
	private const float MetricVerticalLimit = 0.1f;
	private const float YardsVerticalLimit = 0.015750958f;
	
	private const string DogTargetDistance = "_Distance";

	private const string DogTargetWidth = "_Width";

	private const string FirstBoneLength = "_FirsBoneLength";

	private const string AngleDegrees = "_Angle";

	private const string BorderTextureWidth = "_BorderTextureWidth";

	private const string TargetVerticalLimit = "_TargetVerticalLimit";
	private const string CenterPointSize1 = "_CenterPointSize1";
	private const string CenterPointSize2 = "_CenterPointSize2";
	
	#region Prefab links

	[SerializeField]
	private Image _dogTargetImage;

	#endregion

	private Material _dogTargetMat;

	private void Awake()
	{
		_dogTargetMat = _dogTargetImage.material;
	}

	public void Show(bool show)
	{
		_dogTargetImage.gameObject.SetActive(show);
	}

	public void SetDogTargetParams(float width, float distanceToDogLegBend, float angleDegrees)
	{
		float borderWidth = _dogTargetMat.GetFloat(BorderTextureWidth);
		// Converts the border, stored as a fraction of FieldSize, back to metres so it can be
		// subtracted below.
		float borderOffsetInMeters = borderWidth * FieldSize;

		_dogTargetMat.SetFloat(DogTargetWidth, (width / FieldSize));
		// The start sits below the fixed threshold by 0.7 of the width. Example: width 20 gives
		// (68.58 - 14) / 365.76 ≈ 0.149.
		_dogTargetMat.SetFloat(DogTargetDistance, (DefaultDistanceToLowerThreshold - width * 0.7f) / FieldSize);
		// The offset keeps the stored angle from being exactly zero when 0 is passed.
		_dogTargetMat.SetFloat(AngleDegrees, angleDegrees + 0.001f);
		_dogTargetMat.SetFloat(FirstBoneLength, (distanceToDogLegBend - DefaultDistanceToLowerThreshold + width * 0.2f - borderOffsetInMeters) / FieldSize);
		_dogTargetMat.SetFloat(TargetVerticalLimit, UnitsConverter.Instance.IsMetricsEnabled ? MetricVerticalLimit : YardsVerticalLimit);

		// The centre point is drawn only for a bent target.
		if (!angleDegrees.NearEquals(0))
		{
			_dogTargetMat.SetFloat(CenterPointSize1, 0.025f);
			_dogTargetMat.SetFloat(CenterPointSize2, 0.01f);
		}
		else
		{
			_dogTargetMat.SetFloat(CenterPointSize1, 0f);
			_dogTargetMat.SetFloat(CenterPointSize2, 0f);
		}
	}
}
