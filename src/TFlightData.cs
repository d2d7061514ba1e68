using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One shot's measured and simulated flight: speeds in mph, angles in degrees, spins in rpm,
/// distances and heights in yards, times in seconds. Offline and side are positive to the right.
/// </summary>
public class TFlightData
{
    public int esnShotId;
    public float timeOfHit;
    public DateTime dateOfHit;
    public bool isValid;
    public bool isLefty;
    public bool IsFlightDataComplete;
    public bool IsClubDataComplete;
    public ClubInfo ClubInfo;
    public Color flightColor = Color.white;

    public float totalSpeedMPH;
    public float launchAngle;
    public float horizontalAngle;
    public float side;
    public float backSpin;
    public float sideSpin;
    public float totalSpin;
    public float spinAxis;

    public float carry;
    public float roll;
    public float offline;
    public float maxHeight;
    public float descentAngle;
    public float travelTime;
    public float carryPosX;
    public float carryPosY;
    public float totalPosX;
    public float totalPosY;
    public TFlightTrajectory trajectory = new TFlightTrajectory();

    public float clubSpeed;
    public float smashFactor;
    public float attackAngle;
    public float dynamicLoft;
    public float faceAngle;
    public float swingPath;
    public float swingLength;

    public string remoteId3p;
    public string partnerId3p;
    public float? clubHeadSpeed3p;
    public float? attackAngle3p;
    public float? dynamicLoft3p;
    public float? swingPath3p;
    public float? faceToPath3p;

    public int courseConditionId;
    public float targetDistance;
    public string weatherDataJson;
    public string eventPlayer;
    public string eventPlayerEmail;

    public static void SortTFlightDataListByESN(ref List<TFlightData> flights)
    {
        flights = flights.OrderBy(f => f.esnShotId).ToList();
    }

    /// <summary>
    /// Each flight's carry and total paths resampled to pointsCount points and averaged point by
    /// point; empty paths when there are no flights.
    /// </summary>
    public static TFlightTrajectory CalculateAverageTrajectory(List<TFlightData> flights, int pointsCount)
    {
        var result = new TFlightTrajectory();
        if (flights.Count == 0)
            return result;
        for (int i = 0; i < pointsCount; i++)
        {
            float t = pointsCount > 1 ? (float)i / (pointsCount - 1) : 1f;
            result.CarryTrajectory.Add(Average(flights.Select(f => f.trajectory.CarryTrajectory), t));
            result.TotalTrajectory.Add(Average(flights.Select(f => f.trajectory.TotalTrajectory), t));
        }
        return result;
    }

    private static TFlightPoint Average(IEnumerable<List<TFlightPoint>> paths, float t)
    {
        var points = paths.Where(p => p.Count > 0).Select(p => p[Mathf.RoundToInt(t * (p.Count - 1))]).ToList();
        if (points.Count == 0)
            return new TFlightPoint(Vector3.zero, 0f);
        Vector3 sum = Vector3.zero;
        points.ForEach(p => sum += p.position);
        return new TFlightPoint(sum / points.Count, points.Average(p => p.time));
    }
}
