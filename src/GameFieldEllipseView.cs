/*
 * Places one club's dispersion ellipse as a sprite on the 3D game field. Each instance is created
 * from a Resources prefab and stays hidden at zero scale until drawn. DrawEllipse reads carry or
 * total figures from its data, converts yards to world units with 0.9144 (metres per yard) and
 * ScaleFactor, and positions the sprite relative to a fixed pin point.
 */
using UnityEngine;


[RequireComponent(typeof(SpriteRenderer))]
public class GameFieldEllipseView : MonoBehaviour
{
	#region Fields

	private const float ScaleFactor = 0.1f;
	private const float HeightOffset = 0.02f;

    private int _clubIndex;
	private ShotsDispersionData _shotsDispersionData;
	private Vector3 PinInitPos = new Vector3(118.5399f, 0.01f, 0f); 
    #endregion
    #region Public Methods

    public static GameFieldEllipseView Create(int colorIndex, ShotsDispersionData data)
	{
        GameObject ellipse = Instantiate(Resources.Load<GameObject>("Prefabs/GameFieldEllipse"));
        GameFieldEllipseView ellipseView = ellipse.GetComponent<GameFieldEllipseView>();
		ellipseView.Init(colorIndex, data);

		return ellipseView;
	}

	public void DrawEllipse(bool isTotal)
	{
		Transform trans = transform;
		
		// With fewer than three shots there is no ellipse, so the sprite is collapsed to zero
		// scale rather than deactivated.
		if (_shotsDispersionData.ShotsCount < 3)
		{
			trans.localScale = Vector3.zero;
			return;
		}

		// Semi-axes are doubled to a full width and height; e.g. a 10-yard semi-axis gives 10 × 2
		// × 0.1 × 0.9144 ≈ 1.83.
		trans.localScale = new Vector3((isTotal ? _shotsDispersionData.EllipseTotalAYards : _shotsDispersionData.EllipseCarryAYards) * 2f * ScaleFactor * 0.9144f,
			(isTotal ? _shotsDispersionData.EllipseTotalBYards : _shotsDispersionData.EllipseCarryBYards) * 2f * ScaleFactor * 0.9144f, 1);

        // Only the Y rotation changes; X and Z keep the prefab's tilt.
        trans.localRotation = Quaternion.Euler(trans.localRotation.eulerAngles.x, isTotal ? _shotsDispersionData.EllipseTotalAngle : _shotsDispersionData.EllipseCarryAngle, trans.localRotation.eulerAngles.z);

        trans.position = new Vector3(PinInitPos.x + (isTotal ? _shotsDispersionData.EllipseTotalCenterPoint.x : _shotsDispersionData.EllipseCarryCenterPoint.x) * 0.9144f, 
			PinInitPos.y + HeightOffset,
			PinInitPos.z + (isTotal ? _shotsDispersionData.EllipseTotalCenterPoint.y : _shotsDispersionData.EllipseCarryCenterPoint.y) * 0.9144f);

		GetComponent<SpriteRenderer>().color = Club.GetClubColorByIndex(_clubIndex);
		// Subtracting 500 puts ellipses below sprites with sorting orders near zero, with higher
		// club indices drawn on top of lower ones.
		GetComponent<SpriteRenderer>().sortingOrder = _clubIndex - 500;
    }

    #endregion

	#region Private Methods

	private void Init(int clubIndex, ShotsDispersionData data)
	{
		_shotsDispersionData = data; 
		_clubIndex = clubIndex;

		// Zero scale hides the ellipse until the first DrawEllipse call with enough shots.
		transform.localScale = Vector3.zero;
	}

    #endregion
}
