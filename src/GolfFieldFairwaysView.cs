/*
 * Switches the 3D golf field between its normal and fairway versions and drives the target's mesh
 * material. SetDogTargetParams writes width, start, angle and first-segment length as fractions of
 * MaxDistance, and moves a column to the bend. SetWedgeMatrixParams reuses the same material with
 * another texture for a straight, zero-angle target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfFieldFairwaysView : MonoBehaviour
{
	private const float MaxDistance = 365.75998f;
	private const float DefaultDistanceToLowerThreshold = 68.58f;

	private const string Albedo = "_MainTex";

	private const string DogTargetDistance = "_Distance";

	private const string DogTargetWidth = "_Width";

	private const string FirstBoneLength = "_FirsBoneLength";

	private const string AngleDegrees = "_Angle";

	private const string BorderTextureWidth = "_BorderTextureWidth";

	private const string TargetVerticalLimit = "_TargetVerticalLimit";

	private const float DogTargetColumnZeroPosZ = -178.7f;
	
	[SerializeField]
	private GameObject _golfFieldNormal;
	[SerializeField]
	private GameObject _golfFieldFairways;
	[SerializeField]
	private GameObject _dogTarget;
	[SerializeField]
	private GameObject _dogTargetColumn;

	[SerializeField] private Texture2D _wedgeMatrixTexture;
	
	private Material _dogTargetMat;

	private void Awake()
	{
		// Renderer.material gives this renderer its own material instance, so the changes affect
		// only this target.
		_dogTargetMat = _dogTarget.GetComponent<MeshRenderer>().material;
	}

	public void ShowFairways(bool show)
	{
		// The normal and fairway fields are never active together; ShowRoughGameField does the
		// same but leaves the dog target alone.
		_golfFieldNormal.SetActive(!show);
		_golfFieldFairways.SetActive(show);
		_dogTarget.SetActive(show);
	}
	public void ShowRoughGameField(bool show)
	{
		_golfFieldNormal.SetActive(!show);
		_golfFieldFairways.SetActive(show);
	}
	public void ShowWedgeMatrix(bool show)
	{
		ShowFairways(show);
	}

	public void SetDogTargetParams(float widthMeters, float distanceToDogLegBendMeters, float angleDegrees)
	{
		float borderWidth = _dogTargetMat.GetFloat(BorderTextureWidth);
		// Converts the border fraction back to metres so it can be taken off the first segment.
		float borderOffsetInMeters = borderWidth * MaxDistance;

		_dogTargetMat.SetFloat(DogTargetWidth, (widthMeters / MaxDistance));
		_dogTargetMat.SetFloat(DogTargetDistance, (DefaultDistanceToLowerThreshold - widthMeters * 0.7f) / MaxDistance);
		_dogTargetMat.SetFloat(AngleDegrees, angleDegrees + 0.001f);
		_dogTargetMat.SetFloat(FirstBoneLength, (distanceToDogLegBendMeters - DefaultDistanceToLowerThreshold + widthMeters * 0.2f - borderOffsetInMeters) / MaxDistance);
		// The column is shown only for a bent target. Its z is the zero position plus the bend
		// distance, so 100 m gives -78.7.
		_dogTargetColumn.SetActive(!angleDegrees.NearEquals(0));
		_dogTargetColumn.transform.localPosition = new Vector3(_dogTargetColumn.transform.localPosition.x, _dogTargetColumn.transform.localPosition.y,  DogTargetColumnZeroPosZ + distanceToDogLegBendMeters);
	}

	public void SetWedgeMatrixParams(float widthMeters, float lengthMeters)
	{
		// Replaces the main texture; SetDogTargetParams writes no texture.
		_dogTargetMat.SetTexture(Albedo, _wedgeMatrixTexture);
		_dogTargetMat.SetFloat(DogTargetWidth, (widthMeters / MaxDistance));
		_dogTargetMat.SetFloat(DogTargetDistance, 0);
		_dogTargetMat.SetFloat(AngleDegrees, 0.001f);
		_dogTargetMat.SetFloat(TargetVerticalLimit, 0.45f);
	}
}
