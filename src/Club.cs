using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The standard club catalogue: names, types, lofts, masses, order and the optimal launch,
/// backspin and landing ranges of each club; tracer colours.
/// </summary>
public static class Club
{
    public enum ClubIconType { Undefined, Driver, Wood, Hybrid, Iron, Wedge, Putter }

    public class OptimalShotRanges
    {
        public float MinLaunch, MaxLaunch, MinBackspin, MaxBackspin, MinLanding, MaxLanding;

        public override string ToString()
        {
            return $"launch {MinLaunch}-{MaxLaunch}, backspin {MinBackspin}-{MaxBackspin}, landing {MinLanding}-{MaxLanding}";
        }
    }

    // name, type, order, loft (deg), head mass (g), launch (deg), backspin (rpm), landing (deg)
    private static readonly (string, string, ClubOrder, float, float, float, float, float, float, float, float)[] Rows =
    {
        ("DR", "Driver", ClubOrder.Driver, 10.5f, 200, 12, 16, 2200, 2800, 36, 42),
        ("3W", "Wood", ClubOrder.Wood3, 15, 212, 9, 13, 3200, 4200, 40, 46),
        ("5W", "Wood", ClubOrder.Wood5, 18, 218, 10, 14, 3800, 4800, 42, 48),
        ("7W", "Wood", ClubOrder.Wood7, 21, 222, 11, 15, 4300, 5300, 44, 50),
        ("2H", "Hybrid", ClubOrder.Hybrid2, 17, 230, 9, 13, 4000, 5000, 44, 49),
        ("3H", "Hybrid", ClubOrder.Hybrid3, 19, 235, 10, 14, 4200, 5200, 45, 50),
        ("4H", "Hybrid", ClubOrder.Hybrid4, 22, 240, 11, 15, 4500, 5500, 45, 50),
        ("5H", "Hybrid", ClubOrder.Hybrid5, 25, 245, 12, 16, 4800, 5800, 46, 51),
        ("3i", "Iron", ClubOrder.Iron3, 21, 240, 9, 12, 4000, 5000, 43, 48),
        ("4i", "Iron", ClubOrder.Iron4, 24, 247, 10, 13, 4300, 5300, 45, 49),
        ("5i", "Iron", ClubOrder.Iron5, 27, 254, 11, 14, 4800, 5800, 47, 51),
        ("6i", "Iron", ClubOrder.Iron6, 30, 261, 13, 16, 5500, 6500, 48, 52),
        ("7i", "Iron", ClubOrder.Iron7, 34, 268, 15, 18, 6300, 7300, 49, 53),
        ("8i", "Iron", ClubOrder.Iron8, 38, 275, 17, 20, 7300, 8300, 50, 54),
        ("9i", "Iron", ClubOrder.Iron9, 42, 282, 19, 22, 8000, 9000, 50, 54),
        ("PW", "Wedge", ClubOrder.PW, 46, 290, 22, 26, 8500, 9500, 51, 55),
        ("GW", "Wedge", ClubOrder.GW, 50, 295, 25, 29, 9000, 10000, 51, 55),
        ("SW", "Wedge", ClubOrder.SW, 56, 300, 28, 32, 9500, 10500, 52, 56),
        ("LW", "Wedge", ClubOrder.LW, 60, 305, 31, 35, 10000, 11000, 52, 56),
    };

    private static readonly Color[] TracerColors =
    {
        new Color32(255, 255, 255, 255), new Color32(0, 90, 200, 255), new Color32(255, 220, 0, 255),
        new Color32(200, 30, 30, 255), new Color32(120, 230, 120, 255), new Color32(120, 40, 160, 255),
    };

    public static readonly ClubInfo UndefinedClubInfo = new ClubInfo
        { ClubName = "Undefined", ClubType = "Undefined", ClubId = "0", ClubOrder = ClubOrder.Undefined };

    public static readonly List<ClubInfo> ClubInfoList = Rows.Select(r => new ClubInfo
    {
        ClubName = r.Item1, ClubType = r.Item2, ClubOrder = r.Item3, ClubId = ((int)r.Item3).ToString(),
        ClubLoft = r.Item4, ClubMass = r.Item5
    }).ToList();

    public static List<ClubInfo> WoodInfos => ClubInfoList.Where(c => c.ClubType == "Driver" || c.ClubType == "Wood").ToList();
    public static List<ClubInfo> HybridInfos => ClubInfoList.Where(c => c.ClubType == "Hybrid").ToList();
    public static List<ClubInfo> IronInfos => ClubInfoList.Where(c => c.ClubType == "Iron").ToList();
    public static List<ClubInfo> WedgeInfos => ClubInfoList.Where(c => c.ClubType == "Wedge").ToList();

    /// <summary>
    /// The catalogue name of a club id, or null when the id is unknown.
    /// </summary>
    public static string GetClubNameFromID(string clubId)
    {
        return ClubInfoList.FirstOrDefault(c => c.ClubId == clubId).ClubName;
    }

    /// <summary>
    /// The default ClubInfo when the name is not in the catalogue.
    /// </summary>
    public static ClubInfo GetClubInfoByName(string clubName)
    {
        return ClubInfoList.FirstOrDefault(c => c.ClubName == clubName);
    }

    public static ClubInfo GetClubInfoById(string clubId)
    {
        int i = ClubInfoList.FindIndex(c => c.ClubId == clubId);
        return i < 0 ? UndefinedClubInfo : ClubInfoList[i];
    }

    public static ClubIconType GetIconType(string clubName)
    {
        return Enum.TryParse(GetClubInfoByName(clubName).ClubType, out ClubIconType type) ? type : ClubIconType.Undefined;
    }

    public static string GetLocalizedClubName(string clubName)
    {
        return LocalizationManager.GetLocalizedString("Club_" + clubName);
    }

    public static string GetClubHighresSpriteName(string clubName)
    {
        return GetIconType(clubName).ToString().ToLower() + "_highres";
    }

    public static Color GetClubColorByIndex(int index)
    {
        return TracerColors[GetAdaptedColorIndex(index)];
    }

    /// <summary>
    /// Any colour index folded into the tracer palette: even entries are light, odd dark.
    /// </summary>
    public static int GetAdaptedColorIndex(int index)
    {
        return (index % TracerColors.Length + TracerColors.Length) % TracerColors.Length;
    }

    public static Color GetClubColorByType(string clubType)
    {
        return Enum.TryParse(clubType, out ClubIconType type) ? GetClubColorByIndex((int)type) : TracerColors[0];
    }

    /// <summary>
    /// Null for an unknown club. A driver's launch and spin ranges fall as ball speed rises:
    /// 1 degree and 250 rpm for each 10 mph over 150 mph.
    /// </summary>
    public static OptimalShotRanges GetClubOptimalShotRanges(string clubId, float ballSpeed)
    {
        int i = ClubInfoList.FindIndex(c => c.ClubId == clubId);
        if (i < 0)
            return null;
        var r = Rows[i];
        float k = r.Item2 == "Driver" ? Mathf.Clamp((ballSpeed - 150f) / 10f, -3f, 3f) : 0f;
        return new OptimalShotRanges
        {
            MinLaunch = r.Item6 - k, MaxLaunch = r.Item7 - k, MinBackspin = r.Item8 - 250 * k,
            MaxBackspin = r.Item9 - 250 * k, MinLanding = r.Item10, MaxLanding = r.Item11
        };
    }
}
