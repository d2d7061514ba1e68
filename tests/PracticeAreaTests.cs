using System.Linq;
using Data;
using DalviRelWrapper;
using Security;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The practice area of a logged-in player, from its settings panels (behind the licence gate) on:
/// greens and fairways targets in the main scene, shots through the device stand-in.
/// </summary>
public class PracticeAreaTests : AccountTest
{
    private static GameUIHolder Ui => CGameManager.instance.UiHolder;
    /// <summary>
    /// Transform.Find takes slash paths, as the panel paths below use.
    /// </summary>
    private static T Find<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
    private static string Text(Component root, string path) => Find<Text>(root, path).text;
    private static Activity Current => SessionAndActivityManager.Instance.CurrentActivity;

    public PracticeAreaTests()
    {
        CreateAccount("golfer1", "ann@example.com");
        MainScene.Build();
    }

    private static void LogInOnTheRange()
    {
        // Subscribed before AuthenticateUser so that the completion event cannot be missed.
        bool started = false;
        LoginManager.OnUserLogInComplete += () => started = true;
        LoginManager.AuthenticateUser("golfer1", Password, false);
        Until(() => started);
    }

    /// <summary>Settings apply, and a shot can be replayed, only while the next shot is awaited.</summary>
    private static void WaitForTheShot() => Until(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT && CGameManager.instance.isReplayReady == CFlightDataStorage.instance.ShotsCount > 0);

    /// <summary>A wedge as the device reports it (24 deg, 8000 rpm back spin), watched until it rests.</summary>
    private static TFlightData Hit(float metresPerSecond, float sideSpin = 0f)
    {
        WaitForTheShot();
        // Speed is in metres per second, and the back spin is negative as the device reports it.
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = metresPerSecond, launchAngle = 24f },
            new RIPESpinParamsType { backSpin = -8000f, sideSpin = sideSpin }, new RIPEFlightParamsType());
        // POST_SHOT comes once the ball has come to rest.
        Until(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        return CFlightDataStorage.instance.GetMostRecentFlight();
    }

    private static string[] HudStatistics => new[] { "HitsLabel", "MissesLabel", "AccuracyLabel" }.Select(l => Text(Ui.PracticeAreaHudView, l)).ToArray();

    /// <summary>Deletes the last shot with the club data view's delete button.</summary>
    private static void DeleteTheLastShot()
    {
        WaitForTheShot();
        MainScene.Click(Find<Button>(Ui, "ClubDataButton"));
        // The wait lets the club data view open before its delete button is pressed.
        EngineHost.RunFor(1f);
        MainScene.Click(Find<Button>(Ui.ClubDataView, "_deleteShotButton"));
    }

    private static bool ShowsHit => Ui.HitMissView.transform.Find("_hit").gameObject.activeSelf;

    /// <summary>The green target's distance from the tee, in yards.</summary>
    private static float TargetYards => (Ui.GreenTargetView.GetPosition().z - MainScene.RangeTee.z) / 0.9144f;

    /// <summary>The settings window as OpenSettings opens it past the gate (which refuses every licence), then its panel.</summary>
    private static void OpenSettings(string panel)
    {
        WaitForTheShot();
        // Showing the window directly skips the HUD button, whose licence gate opens the upgrade
        // window instead.
        Ui.PracticeAreaSettingsView.Show(true);
        MainScene.Click(Find<Button>(Ui.PracticeAreaSettingsView, "_mainContent/" + panel));
        EngineHost.Step();
    }

    private static void Apply(Component view) => MainScene.Click(Find<Button>(view, "ApplyButton"));

    private static PracticeGreensSettingsView OpenGreens(string level = "_easy", string target = "_easy1Toggle")
    {
        OpenSettings("GreensButton");
        PracticeGreensSettingsView view = Ui.PracticeGreensSettingsView;
        Find<Toggle>(view, level + "TargetSizeToggle").isOn = true;
        Find<Toggle>(view, target).isOn = true;
        return view;
    }

    private static void ApplyGreens(float yards, string level = "_easy", string target = "_easy1Toggle")
    {
        PracticeGreensSettingsView view = OpenGreens(level, target);
        Find<Slider>(view, "_distanceSliderContent/distanceSlider").value = yards;
        Apply(view);
    }

    [Fact]
    public void GreensShotsOnTheTargetAreHitsAndEachShotIsSavedWithItsTarget()
    {
        LogInOnTheRange();
        ApplyGreens(120f);
        // TargetYards divides metres by 0.9144, so 109.73 m from the tee is 120 yd.
        Assert.Equal(120f, TargetYards, 1);
        Activity sub = Current;
        // Fixed-distance greens, easy 1, are type 101 and sub-type 201.
        Assert.Equal((101, 201), (sub.TypeId, sub.SubTypeId));
        Assert.Equal("EASY 1", Text(Ui.PracticeAreaHudView, "FieldNameLabel"));
        Assert.Equal(GrassManager.GrassType.GRASS_TYPE_GREEN, GrassManager.instance.CurrentGrassType);
        MainScene.Click(Find<Button>(Ui.PracticeAreaSettingsView, "CloseButton"));
        Assert.False(Ui.PracticeAreaSettingsView.gameObject.activeSelf);

        // 100 yd and 122 yd stop on the 50 m target at 120 yd; 181 yd is beyond it.
        Hit(35f);
        Assert.True(ShowsHit);
        Hit(55f);
        Assert.False(ShowsHit);
        Hit(40f);
        // 2 hits in 3 shots show as 67% accuracy.
        Assert.Equal(new[] { "2", "1", "67" }, new[] { "HitsLabel", "MissesLabel", "AccuracyLabel" }.Select(l => Text(Ui.PracticeAreaHudView, l)));

        ReopenStore();
        Shot[] shots = DataEntry.GetInstance<Activity>(sub.Id).Shots;
        // Each shot keeps 1 for a hit or 0 for a miss, and the target distance it was taken at.
        Assert.Equal(new[] { 1, 0, 1 }, shots.Select(s => s.ChallengeScoreDetail));
        Assert.All(shots, s => Assert.Equal(120f, s.TargetDistance, 1));
    }

    [Fact]
    public void ARangeTakesItsEndsEitherWayRoundAndAReplayPutsTheTargetBackAtItsShotsDistance()
    {
        LogInOnTheRange();
        PracticeGreensSettingsView view = OpenGreens("_hard", "_hard3Toggle");
        Assert.False(view.transform.Find("_randomizerContent").gameObject.activeSelf);
        MainScene.Click(Find<Button>(view, "_switchModeButton"));
        MainScene.Click(Find<Button>(view, "_randomizerContent/_minDistance"));
        Find<Slider>(view, "_randomizerContent/_minDistance/_distanceSelection/_distanceSlider").value = 150f;
        Assert.Equal("150", Text(view, "_randomizerContent/_minDistance/_selectedDistance"));
        // The max end is set below the min, yet the applied range is 100 to 150.
        Find<Slider>(view, "_randomizerContent/_maxDistance/_distanceSelection/_distanceSlider").value = 100f;
        Apply(view);
        // Hard 3 in range mode is sub-type 209.
        Assert.Equal((209, 100f, 150f), (Current.SubTypeId, Current.MinTargetDistance, Current.MaxTargetDistance));

        var targets = new float[3];
        // Every awaited shot draws a new target inside the range, and the shot stores it.
        for (int i = 0; i < 3; i++)
        {
            WaitForTheShot();
            targets[i] = TargetYards;
            Assert.InRange(targets[i], 100f, 150f);
            Assert.Equal(Mathf.RoundToInt(targets[i]).ToString(), Text(Ui.DistanceToTargetView, "_distanceValue"));
            Assert.Equal(targets[i], Hit(40f).targetDistance, 1);
        }
        Assert.Equal(targets.Select(t => System.Math.Round(t, 2)), Current.Shots.Select(s => System.Math.Round(s.TargetDistance, 2)));

        WaitForTheShot();
        float next = TargetYards;
        // Two steps back from the third shot select the first. Its replay puts its target back and
        // adds no shot, and the next shot's target returns afterwards.
        MainScene.Click(Find<Button>(Ui.NumericDisplays, "_prevShotButton"));
        MainScene.Click(Find<Button>(Ui.NumericDisplays, "_prevShotButton"));
        Ui.NumericDisplays.ReplayShot();
        Until(() => CGameManager.instance.IsReplay && CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        Assert.Equal(targets[0], TargetYards, 1);
        WaitForTheShot();
        Assert.Equal(next, TargetYards, 1);
        Assert.Equal(3, Current.Shots.Length);
    }

    [Fact]
    public void TheGreenTargetCountsABallStoppedOnItsSquare()
    {
        LogInOnTheRange();
        ApplyGreens(100f, "_hard", "_hard3Toggle");
        GreensDetectService detect = Object.FindObjectOfType<GreensDetectService>();
        // 100 yd is 91.44 m. The hard target's square reaches past 7 m but not 8 m from its centre
        // on each axis.
        Vector3 centre = MainScene.RangeTee + new Vector3(0f, 0f, 91.44f);
        Assert.True(detect.CheckIsHit(centre + new Vector3(7f, 0f, -7f)));
        Assert.False(detect.CheckIsHit(centre + new Vector3(8f, 0f, 0f)));
        Assert.False(detect.CheckIsHit(centre + new Vector3(0f, 0f, -8f)));
    }

    private static FairwaysSettingsView ApplyFairways(string level, int layout, float yards)
    {
        OpenSettings("FairwaysButton");
        FairwaysSettingsView view = Ui.FairwaysSettingsView;
        Find<Toggle>(view, level + "TabToggle").isOn = true;
        // The toggles for medium layouts are named "_med".
        Find<Toggle>(view, (level == "_medium" ? "_med" : level) + layout + "Toggle").isOn = true;
        Find<Slider>(view, "_distanceSliderContent/distanceSlider").value = yards;
        Apply(view);
        return view;
    }

    [Fact]
    public void EachFairwayDifficultyHasItsWidthAndEachLayoutItsAngle()
    {
        LogInOnTheRange();
        Material target = Find<MeshRenderer>(Ui.FairwaysFieldView, "_dogTarget").material;
        string[] levels = { "_easy", "_medium", "_hard" };
        float[] widths = { 65f, 40f, 20f }, angles = { -30f, 0f, 30f };
        for (int l = 0; l < 3; l++)
            for (int k = 0; k < 3; k++)
            {
                FairwaysSettingsView view = ApplyFairways(levels[l], k + 1, 200f);
                // Only the straight layout hides the distance slider.
                Assert.Equal(k != 1, view.transform.Find("_distanceSliderContent").gameObject.activeSelf);
                // Sub-types run from 201 to 209 as 201 + 3 × difficulty + layout, both counted
                // from 0, so medium 2 is 205.
                Assert.Equal(201 + 3 * l + k, Current.SubTypeId);
                // The width is a share of 400 yd (365.76 m), so 65 yd gives 0.1625.
                Assert.Equal(widths[l] * 0.9144f / 365.76f, target.GetFloat("_Width"), 4);
                // Each angle carries an extra 0.001, so straight is 0.001 rather than 0.
                Assert.Equal(angles[k] + 0.001f, target.GetFloat("_Angle"), 4);
            }
    }

    [Fact]
    public void TheDogLegBendsToItsLayoutsSideAtTheDistance()
    {
        LogInOnTheRange();
        GreensDetectService detect = Object.FindObjectOfType<GreensDetectService>();
        // Points 50 m past the bend at 30 degrees either side: 50 × sin 30 = 25 across and 50 ×
        // cos 30 = 43.3 ahead.
        Vector3 bend = MainScene.RangeTee + new Vector3(0f, 0f, 150f * 0.9144f);
        Vector3 right = bend + new Vector3(25f, 0f, 43.3f), left = bend + new Vector3(-25f, 0f, 43.3f);
        // Layout 3 bends to +x and layout 1 to -x. The bend itself counts for both.
        ApplyFairways("_easy", 3, 150f);
        Assert.Equal((true, true, false), (detect.CheckIsHit(bend), detect.CheckIsHit(right), detect.CheckIsHit(left)));
        ApplyFairways("_easy", 1, 150f);
        Assert.Equal((true, false, true), (detect.CheckIsHit(bend), detect.CheckIsHit(right), detect.CheckIsHit(left)));
    }

    [Fact]
    public void FairwayShotsInsideTheTargetAreHitsAndClosingTheHudEndsThePractice()
    {
        LogInOnTheRange();
        ApplyFairways("_hard", 2, 200f);
        Activity sub = Current;
        // Fairway practice turns the centreline off. Closing the HUD turns it back on and ends the
        // sub-activity.
        Assert.False(Ui.GameSettings.IsCenterlineEnabled);
        Hit(40f);
        Assert.True(ShowsHit);
        // 2000 rpm of side spin takes the ball outside the hard 20 yd width.
        Hit(40f, 2000f);
        Assert.False(ShowsHit);
        Assert.Equal(new[] { 1, 0 }, sub.Shots.Select(s => s.ChallengeScoreDetail));

        MainScene.Click(Find<Button>(Ui.PracticeAreaHudView, "_closeButton"));
        Assert.True(Ui.GameSettings.IsCenterlineEnabled);
        Assert.NotEqual(sub, Current);
        Assert.NotEqual(default, sub.EndDate);
    }

    private static void SetClub(string name) => EquipmentTests.Choose(name);

    [Fact]
    public void AClubChangeStartsANewSubActivityAtAFixedDistanceButNotInARange()
    {
        LogInOnTheRange();
        ApplyGreens(120f);
        Activity first = Current;
        // At a fixed distance, a club change ends the sub-activity and starts one with the same
        // type, sub-type and distance.
        SetClub("7i");
        Assert.NotEqual(first, Current);
        Assert.NotEqual(default, first.EndDate);
        Assert.Equal((101, 201, 120f), (Current.TypeId, Current.SubTypeId, Current.DistanceToTarget));

        PracticeGreensSettingsView view = OpenGreens();
        MainScene.Click(Find<Button>(view, "_switchModeButton"));
        Apply(view);
        Activity range = Current;
        SetClub("PW");
        // In a range, a club change keeps the sub-activity.
        Assert.Equal(range, Current);
        Hit(40f);
        string[] hud = HudStatistics;

        // Back ends the practice and its sub-activity and returns to the choice of greens or fairways.
        MainScene.Click(Find<Button>(view, "BackButton"));
        Assert.NotEqual(default, range.EndDate);
        Assert.True(Ui.PracticeAreaSettingsView.transform.Find("_mainContent").gameObject.activeSelf);

        // After the practice (applied twice) a deleted shot no longer touches its statistics.
        DeleteTheLastShot();
        Assert.True(Assert.Single(range.Shots).IsDeleted);
        Assert.Equal(hud, HudStatistics);
    }

    [Fact]
    public void ThePerformanceTabListsFixedTargetsByClubThenRanges()
    {
        LogInOnTheRange();
        SetClub("7i");
        ApplyGreens(120f);
        Hit(35f);
        Hit(55f);
        SetClub("PW");
        Hit(40f);
        PracticeGreensSettingsView view = OpenGreens();
        MainScene.Click(Find<Button>(view, "_switchModeButton"));
        Apply(view);
        Hit(40f);
        Hit(45f);

        Find<Toggle>(view, "_performanceToggle").OnPointerClick(null);
        PerformanceView list = Find<PerformanceView>(view, "_performanceContent");
        Assert.True(list.gameObject.activeSelf);
        var rows = list.GetComponentsInChildren<PracticeAreaPerformanceItemView>();
        // There are three fixed-target rows, all with the first greens target icon.
        Assert.Equal(Enumerable.Repeat("PGTargetIcons[0]", 3), list.GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.Contains("TargetIcons[")));
        // Each club row gives shots, hits, accuracy and distance. 7i had 1 hit in 2 shots (50%),
        // and PW 1 in 1 (100%).
        Assert.Equal(new[] { "CLUB: 7 Iron 2 1 50 120 yd", "CLUB: Pitching Wedge 1 1 100 120 yd" },
            rows.Select(r => string.Join(" ", new[] { "ClubLabel", "ShotsLabel", "HitsLabel", "AccuracyLabel", "DistanceLabel" }.Select(l => Text(r, l)))));
        PracticeGreensPerformanceItemRandom random = list.GetComponentsInChildren<PracticeGreensPerformanceItemRandom>().Single();
        // The range row shows 60 - 220, as switching mode leaves it with no ends set, and its 2
        // shots are numbered 1 and 2.
        Assert.Equal(new[] { "60 - 220", "2" }, new[] { Text(random, "RandomDistanceLabel"), Text(random, "ShotsLabel") });
        Assert.Equal(new[] { "1", "2" }, random.GetComponentsInChildren<PracticeGreensPerformanceShotItem>().Select(s => s.ShotNumber.text));
    }

    [Fact]
    public void OpenSettingsShowsTheUpgradeWindowWhileTheLicenceIsRefused()
    {
        // Before login, the licence gate already answers the settings button.
        EngineHost.Step();
        UpgradeRequiredWindowData window = UIData.Singleton.UpgradeRequiredWindowData;
        MultipleImageButton settings = Find<MultipleImageButton>(Ui.PracticeAreaHudView, "SettingsButton");
        settings.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.Equal(("UPGRADE REQUIRED", true), (window.Title.text, window.Root.activeSelf));
        Assert.False(Ui.PracticeAreaSettingsView.gameObject.activeSelf);

        // Logged in, the gate still comes first: the must-log-in message is never reached.
        LogInOnTheRange();
        // 4 s after login, the upgrade window has closed.
        EngineHost.RunFor(4f);
        Assert.False(window.Root.activeSelf);
        settings.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.Equal(("UPGRADE REQUIRED", true), (window.Title.text, window.Root.activeSelf));
        Assert.False(Ui.PracticeAreaSettingsView.gameObject.activeSelf);
    }

    [Fact]
    public void TheSameFairwayTargetAfterACloseStartsAgainWithTheCentrelineAsItWasAndNoHitOrMissAfter()
    {
        LogInOnTheRange();
        ApplyFairways("_hard", 2, 200f);
        ApplyFairways("_easy", 1, 150f);
        Hit(40f, 2000f);
        Button close = Find<Button>(Ui.PracticeAreaHudView, "_closeButton");
        MainScene.Click(close);
        Assert.True(Ui.GameSettings.IsCenterlineEnabled);
        string[] hud = HudStatistics;
        DeleteTheLastShot();
        Assert.Equal(hud, HudStatistics);

        ApplyFairways("_easy", 1, 150f);
        // Applying the same target again after a close starts from sub-type 201 again.
        Assert.Equal((101, 201), (Current.TypeId, Current.SubTypeId));
        MainScene.Click(close);
        Hit(40f, 2000f);
        // Once the practice is closed, a shot shows neither hit nor miss.
        Assert.False(ShowsHit || Ui.HitMissView.transform.Find("_miss").gameObject.activeSelf);
    }

    [Fact]
    public void AGreensShotStopsNearWhereItLandsAndAfterThePracticeARangeShotRollsOutAsBefore()
    {
        LogInOnTheRange();
        float rangeRoll = Hit(45f).roll;
        ApplyGreens(120f);
        // On the green the ball rolls less than a quarter of the range roll. After closing, the
        // range roll is back to within 0.01.
        Assert.InRange(Hit(45f).roll, 0f, rangeRoll / 4f);
        MainScene.Click(Find<Button>(Ui.PracticeAreaHudView, "_closeButton"));
        Assert.Equal(rangeRoll, Hit(45f).roll, 2);
    }
}
