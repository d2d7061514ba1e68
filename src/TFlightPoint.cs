using UnityEngine;

/// <summary>
/// A point of a ball's path: world position in metres and seconds since the hit.
/// </summary>
public class TFlightPoint
{
    public Vector3 position;
    public float time;

    public TFlightPoint(Vector3 position, float time)
    {
        this.position = position;
        this.time = time;
    }
}
