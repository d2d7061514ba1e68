/*
 * Holds one recorded shot: its flight data, its ball positions at total and at carry, and a
 * sorting value set by callers.
 */
using UnityEngine;

public class BagMappingShotData
{
	public float ValueForSorting;

	public TFlightData ShotFlightData { get; }

	public Vector2 TotalBallPosition { get; }

	public Vector2 CarryBallPosition { get; }

	public BagMappingShotData(TFlightData flightData, Vector2 totalBallPosition, Vector2 carryBallPosition)
	{
		ShotFlightData = flightData;
		TotalBallPosition = totalBallPosition;
		CarryBallPosition = carryBallPosition;
	}

	public string GetTendency()
	{
		// The shape tendency comes from side spin and handedness.
		return BagMappingPointSetup.GetTendency(ShotFlightData.sideSpin, ShotFlightData.isLefty);
	}

	public Vector2 GetShotOffset(Vector2 centerPoint, bool isTotal)
	{
		// Offset from a center: a position of (2, 160) against a center of (-1, 150) gives (3,
		// 10).
		float offsetX = (isTotal ? TotalBallPosition.x : CarryBallPosition.x) - centerPoint.x;
		float offsetY = (isTotal ? TotalBallPosition.y : CarryBallPosition.y) - centerPoint.y;
		return new Vector2(offsetX, offsetY);
	}
}
