using System;
using UnityEngine;

/// <summary>
/// Shows distances in yards or metres and speeds in mph or km/h, as the PlayerPrefs setting
/// "MetricUnits" (1 for metric) chooses; the app keeps yards and mph.
/// </summary>
public class UnitsConverter
{
    private const float MetresPerYard = 0.9144f;
    private const float KmhPerMph = 1.609344f;
    private static UnitsConverter _instance;

    public static UnitsConverter Instance
    {
        get { return _instance ?? (_instance = new UnitsConverter()); }
    }

    public event Action OnUnitsChanged;

    public bool IsMetricsEnabled
    {
        get { return PlayerPrefs.GetInt("MetricUnits", 0) == 1; }
    }

    public static string CurrentDistanceUnitsShort
    {
        get { return LocalizationManager.GetLocalizedString(Instance.IsMetricsEnabled ? "Units_MetresShort" : "Units_YardsShort"); }
    }

    public static string CurrentDistanceUnitsLong
    {
        get { return LocalizationManager.GetLocalizedString(Instance.IsMetricsEnabled ? "Units_Metres" : "Units_Yards"); }
    }

    public static string CurrentSpeedUnits
    {
        get { return LocalizationManager.GetLocalizedString(Instance.IsMetricsEnabled ? "Units_Kmh" : "Units_Mph"); }
    }

    public float GetDistance(float yards)
    {
        return IsMetricsEnabled ? yards * MetresPerYard : yards;
    }

    public float GetSpeed(float mph)
    {
        return IsMetricsEnabled ? mph * KmhPerMph : mph;
    }

    /// <summary>
    /// A distance in the shown units back to yards.
    /// </summary>
    public float ConvertToYards(float distance)
    {
        return IsMetricsEnabled ? distance / MetresPerYard : distance;
    }

    /// <summary>
    /// A label with "(yd)" turned into the shown distance unit.
    /// </summary>
    public string GetUnits(string label)
    {
        return label.Replace("(yd)", "(" + CurrentDistanceUnitsShort + ")");
    }
}
