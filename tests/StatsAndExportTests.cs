using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StatsAndExportTests : AccountTest
{
    /// <summary>
    /// Both start dates are taken once, when the class is loaded, not once per test.
    /// </summary>
    static readonly DateTime WeekStart = DateTime.Now.StartOfWeek(DayOfWeek.Monday);
    static readonly DateTime MonthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

    /// <summary>A player with an account on the server stand-in logs in on the main scene.</summary>
    User Player()
    {
        CreateAccount("ann", "ann@example.org");
        BuildScene();
        LogIn("ann");
        return LoginManager.CurrentUserData;
    }

    /// <summary>
    /// These are (TypeId, SubTypeId) pairs as stored. The tests count Range and PracticeArea as
    /// practice, and ClosestToPin and BagMapping as challenge.
    /// </summary>
    static readonly (int, int) Range = (0, 0), PracticeArea = (101, 204), ClosestToPin = (0, 205), BagMapping = (103, 202);

    /// <summary>An activity (type, sub-type) stored as the modes leave it, with a shot unless shots is 0; no end if hours is 0.</summary>
    static Activity Played(User user, (int, int) type, DateTime start, double hours, int shots = 1)
    {
        var activity = DataEntry.GetInstance<Activity>(DatabaseManager.GetAvailableId<Activity>());
        activity.User = user;
        (activity.TypeId, activity.SubTypeId) = type;
        activity.StartDate = start;
        // default(DateTime) stands for an activity that has not ended.
        activity.EndDate = hours > 0 ? start.AddHours(hours) : default(DateTime);
        DatabaseManager.InsertOrUpdate(activity);
        for (int i = 0; i < shots; i++)
            Shot(activity, "DR", 150, 230);
        return activity;
    }

    /// <summary>A stored shot of the activity, as the shot path saves it.</summary>
    static void Shot(Activity activity, string club, float speed, float carry, bool deleted = false)
    {
        var shot = DataEntry.GetInstance<Shot>(DatabaseManager.GetAvailableId<Shot>());
        shot.Activity = activity;
        shot.ClubInfo = Club.GetClubInfoByName(club);
        shot.BallSpeed = speed;
        shot.CarryDistance = carry;
        shot.IsDeleted = deleted;
        DatabaseManager.InsertOrUpdate(shot);
    }

    static UIStatsManager Stats => UnityEngine.Object.FindObjectOfType<UIStatsManager>();

    /// <summary>The activities per period the graph plots (its y axis is 0 to 50 here).</summary>
    static int[] Plotted(UIStatsManager stats)
    {
        var line = stats.graph.GetComponent<LineRenderer>();
        // The graph is 862 units tall for 50 activities, so one activity plots at y ≈ 17.24.
        return Enumerable.Range(0, line.positionCount).Select(i => Mathf.RoundToInt(line.GetPosition(i).y * 50 / 862f)).ToArray();
    }

    static string[] Labels(Text[] labels) => labels.Select(l => l.text).ToArray();

    [Fact]
    public void StatsWindowShowsCountsHoursAndActivitiesPerWeekThenPerMonth()
    {
        var user = Player();
        var played = new[] { WeekStart.AddDays(-7).AddHours(9), WeekStart.AddDays(-14).AddHours(9), WeekStart.AddDays(-21).AddHours(9) };
        Played(user, Range, played[0], 2);
        Played(user, PracticeArea, played[1], 1.4);
        Played(user, ClosestToPin, played[2], 0.6);

        var stats = Stats;
        Click(SceneButton("StatisticsButton"));

        // Each label pair is the count and the rounded hours. Practice has 2 activities in 2 + 1.4
        // = 3.4 h, shown as "3"; challenge has 0.6 h, shown as "1"; overall is 4 h.
        Assert.Equal(new[] { "2", "3" }, Labels(stats.practiceLabel));
        Assert.Equal(new[] { "1", "1" }, Labels(stats.challengeLabels));
        Assert.Equal(new[] { "3", "4" }, Labels(stats.overallLabels));
        // There is one point per week, newest first, and the three activities fall one to three
        // weeks back.
        Assert.Equal(new[] { 0, 1, 1, 1, 0 }, Plotted(stats));
        Assert.Equal(WeekStart.AddDays(-7).ToString("MMM d", CultureInfo.InvariantCulture), stats.DateInfoPanels[1].GetComponentInChildren<Text>().text);
        Assert.Equal("10", stats.YAxisLabels[2].text);

        // Slider value 1 switches to months, giving eight points with this month first.
        stats._sliderStatsView.value = 1;
        var months = Enumerable.Range(0, 8).Select(i => MonthStart.AddMonths(-i)).ToArray();
        Assert.Equal(months.Select(m => played.Count(d => d.Year == m.Year && d.Month == m.Month)), Plotted(stats));
        Assert.Equal(months[7].ToString("MMM yyyy", CultureInfo.InvariantCulture), stats.DateInfoPanels[7].GetComponentInChildren<Text>().text);
        Click(SceneButton("CloseButton", stats));
        Assert.False(stats.GetComponent<ShowHideAnimationHelper>().IsShowed);
    }

    [Fact]
    public void WeeksStartOnMondayAndTheTogglesChooseTheActivities()
    {
        var user = Player();
        Played(user, Range, WeekStart, 1);
        // One tick before Monday falls in the previous week.
        Played(user, PracticeArea, WeekStart.AddTicks(-1), 1);
        Played(user, Range, WeekStart.AddDays(-14), 0);
        Played(user, Range, WeekStart, 1, shots: 0);
        Played(user, BagMapping, WeekStart.AddDays(-7), 1);
        Played(DataEntry.GetInstance<User>(DatabaseManager.GetAvailableId<User>()), Range, WeekStart, 1);
        var deleted = Played(user, Range, WeekStart, 1);
        deleted.IsDeleted = true;
        DatabaseManager.Update(deleted);

        var stats = Stats;
        Click(SceneButton("StatisticsButton"));
        // Counted are the two ended activities with shots and the unended one two weeks back at 0
        // h. The activity without shots, the other user's and the deleted one are left out.
        Assert.Equal(new[] { "3", "2" }, Labels(stats.practiceLabel));
        Assert.Equal(new[] { 1, 2, 1, 0, 0 }, Plotted(stats));

        stats.challengeToggle.isOn = true;
        // The challenge toggle narrows the graph to challenge activities; turning practice on then
        // leaves only practice.
        Assert.Equal(new[] { 0, 1, 0, 0, 0 }, Plotted(stats));
        stats.practiceToggle.isOn = true;
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, Plotted(stats));
    }

    [Fact]
    public void MonthsStartOnTheFirstAndEightAreShown()
    {
        var user = Player();
        // The last start, day 28 of the eighth month back, lies outside the eight months shown.
        foreach (var start in new[] { MonthStart, MonthStart.AddTicks(-1), MonthStart.AddMonths(-7), MonthStart.AddMonths(-8).AddDays(27) })
            Played(user, PracticeArea, start, 1);

        var stats = Stats;
        stats._sliderStatsView.value = 1;
        Click(SceneButton("StatisticsButton"));
        Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0, 1 }, Plotted(stats));
        // The labels still count all four activities and 4 h, not only the plotted ones.
        Assert.Equal(new[] { "4", "4" }, Labels(stats.practiceLabel));
    }

    static T Part<T>(ShotsHistoryExportView view, string field) where T : Component => view.transform.Find(field).GetComponent<T>();

    [Fact]
    public void TheCurrentActivitysShotsAreExportedAsCsvThenAsPdf()
    {
        Player();
        var activity = SessionAndActivityManager.Instance.CurrentActivity;
        Shot(activity, "DR", 150, 230);
        Shot(activity, "7i", 110, 150);
        Shot(activity, "DR", 148.5f, 225);
        // The deleted shot is not exported.
        Shot(activity, "7i", 100, 140, deleted: true);
        var export = Path.Combine(DataDir, "Export");

        Click(SceneButton("ExportShotsButton"));
        var view = UnityEngine.Object.FindObjectOfType<ShotsHistoryExportView>();
        Click(SceneButton("CloseButton", view));
        Assert.False(view.gameObject.activeSelf);
        Click(SceneButton("ExportShotsButton"));
        // One click on the type toggle selects CSV, and the view keeps that choice for its next
        // opening (value 1).
        Part<EventTrigger>(view, "_exportTypeToggle").OnPointerClick(new PointerEventData(null));
        Part<InputField>(view, "_notesInput").Type("windy, wet");
        Click(SceneButton("ExportButton", view));
        var csv = File.ReadAllLines(Directory.GetFiles(export, "*.csv").Single());
        // Notes are upper-cased and quoted because of their comma.
        Assert.Equal("NOTES,\"WINDY, WET\"", csv[3]);
        // Rows start at csv[6], grouped by club with the driver first and shots numbered within
        // each club.
        Assert.Equal(new[] { "Driver,1,150", "Driver,2,148.5", "7 Iron,1,110" }, csv.Skip(6).Select(l => string.Join(",", l.Split(',').Take(3))));
        EngineHost.RunFor(2);
        // After an export the view closes by itself within two seconds.
        Assert.False(view.gameObject.activeSelf);

        Click(SceneButton("ExportShotsButton"));
        Assert.Equal(1f, Part<Slider>(view, "_exportTypeToggle").value);
        Part<EventTrigger>(view, "_exportTypeToggle").OnPointerClick(new PointerEventData(null));
        Click(SceneButton("ExportButton", view));
        // Closed at once, the view leaves the PDF export running to its end.
        Click(SceneButton("CloseButton", view));
        EngineHost.RunFor(2);
        using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Directory.GetFiles(export, "*.pdf").Single()))
        {
            var text = string.Concat(pdf.GetPages().Select(p => p.Text));
            Assert.Contains("Driver", text);
            Assert.Contains("7 Iron", text);
            Assert.Contains("148.5", text);
        }
        Click(SceneButton("LogOutButton"));
        // Once logged out, the export button opens nothing.
        Click(SceneButton("ExportShotsButton"));
        Assert.False(view.gameObject.activeSelf);
    }
}
