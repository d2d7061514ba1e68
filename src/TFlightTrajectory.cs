using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ball's path in world metres: the carry part up to the first landing, and the whole path to rest.
/// </summary>
public class TFlightTrajectory
{
    public List<TFlightPoint> CarryTrajectory = new List<TFlightPoint>();
    public List<TFlightPoint> TotalTrajectory = new List<TFlightPoint>();

    public Vector3 GetRestingPosition()
    {
        return TotalTrajectory.Count == 0 ? Vector3.zero : TotalTrajectory[TotalTrajectory.Count - 1].position;
    }
}
