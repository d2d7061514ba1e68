using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// Writes an activity's shots to one CSV file under Export/: the activity, date, player and notes,
/// then a row per shot of each group with the columns of the PDF export.
/// </summary>
public class ShotsHistoryCsvExport : ExportController
{
    /// <summary>
    /// The column sections (title, columns spanned); the first, over the shot number, has no title.
    /// </summary>
    internal static List<KeyValuePair<string, int>> Sections => new List<KeyValuePair<string, int>>
    {
        Pair("", 1), Pair("ProfileHistory_BallData", 5), Pair("ProfileHistory_ClubData", 2), Pair("ProfileHistory_FlightData", 6)
    };

    /// <summary>
    /// The first column of each section after the first.
    /// </summary>
    internal static List<int> SectionStarts => new List<int> { 1, 6, 8 };

    /// <summary>
    /// Each column's title and unit, in the order of Row's values.
    /// </summary>
    internal static List<KeyValuePair<string, string>> Headers
    {
        get
        {
            string speed = UnitsConverter.CurrentSpeedUnits, distance = UnitsConverter.CurrentDistanceUnitsShort;
            string deg = L("Practice_Deg2"), rpm = L("Practice_Rpm2");
            return new[]
            {
                Pair("ProfileHistory_Shot", ""), Pair("Practice_BallSpeed", speed), Pair("Practice_LaunchAngle", deg), Pair("Practice_SideAngle", deg),
                Pair("Practice_BackSpin", rpm), Pair("Practice_SideSpin", rpm), Pair("Practice_ClubSpeed", speed), Pair("Practice_SmashFactor", ""),
                Pair("Menu_Carry", distance), Pair("ProfileHistory_Roll", distance), Pair("Menu_Total", distance), Pair("ProfileHistory_Offline", distance),
                Pair("ProfileHistory_Height", distance), Pair("ProfileHistory_Descent", deg)
            }.ToList();
        }
    }

    /// <summary>
    /// A shot's values in the shown units; number is its place in its group, from 1.
    /// </summary>
    internal static IEnumerable<string> Row(int number, TFlightData shot)
    {
        var units = UnitsConverter.Instance;
        return new[]
        {
            number, units.GetSpeed(shot.totalSpeedMPH), shot.launchAngle, shot.horizontalAngle, shot.backSpin, shot.sideSpin,
            units.GetSpeed(shot.clubSpeed), shot.smashFactor, units.GetDistance(shot.carry), units.GetDistance(shot.roll),
            units.GetDistance(shot.carry + shot.roll), units.GetDistance(shot.offline), units.GetDistance(shot.maxHeight), shot.descentAngle
        }.Select(v => v.ToString("0.#", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The group's club, after its event player's name when it has one.
    /// </summary>
    internal static string Title(SessionDataSort group)
    {
        var club = Club.GetLocalizedClubName(group.clubInfo.ClubName);
        return string.IsNullOrEmpty(group.eventPlayer) ? club : group.eventPlayer + " - " + club;
    }

    public void Export(string activityType, string activityDate, string playerName, string notes, List<SessionDataSort> sessionDataSort)
    {
        var path = GenerateDocumentPath("ShotsHistory", "csv");
        var lines = new List<IEnumerable<string>>
        {
            new[] { L("ProfileHistory_Activity"), activityType }, new[] { L("ProfileHistory_Date2"), activityDate },
            new[] { L("ProfileHistory_Player"), playerName }, new[] { L("ProfileHistory_Notes"), notes }, new string[0],
            new[] { L("ProfileHistory_Club") }.Concat(Headers.Select(h => h.Value == "" ? h.Key : h.Key + " (" + h.Value + ")"))
        };
        foreach (var group in sessionDataSort)
            lines.AddRange(group.shots.Select((shot, i) => new[] { Title(group) }.Concat(Row(i + 1, shot))));
        File.WriteAllLines(path, lines.Select(line => string.Join(",", line.Select(Field))));
        FinalizeExport(path);
    }

    /// <summary>
    /// A field quoted (its quotes doubled) when it holds a comma, quote or line break.
    /// </summary>
    static string Field(string value)
    {
        value = value ?? "";
        return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    static string L(string key)
    {
        return LocalizationManager.GetLocalizedString(key);
    }

    static KeyValuePair<string, T> Pair<T>(string key, T value)
    {
        return new KeyValuePair<string, T>(L(key), value);
    }
}
