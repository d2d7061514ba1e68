using System.Linq;
using DalviRelWrapper;
using Security;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Skills Assessment chosen as the main scene starts: setup, the targets in turn, the next-target popup, the end.</summary>
public class SkillsAssessmentTests : EngineTest
{
    /// <summary>
    /// Distances are in yards, each with the club its target is played with. SetUp takes them in
    /// this order.
    /// </summary>
    private static readonly (float Yards, string Club)[] Targets = { (80f, "PW"), (120f, "9i"), (150f, "7i") };

    public SkillsAssessmentTests()
    {
        MainScene.Build();
        Play(CGameManager.GAME_RULES_TYPE.SkillsAssessment);
        // One step after choosing the rules lets the setup view come up before a test looks for
        // it.
        EngineHost.Step();
    }

    private static T Find<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
    /// <summary>
    /// This finds active objects only, so null means the view is not shown.
    /// </summary>
    private static T Shown<T>() where T : Component => Object.FindObjectOfType<T>();
    private static void Click(Component root, string path) => MainScene.Click(Find<Button>(root, path));
    private static string Text(Component root, string path) => Find<Text>(root, path).text;

    /// <summary>The club selection panel's button of an iron or a wedge.</summary>
    private static string ClubButton(string club) => Club.IronInfos.FindIndex(c => c.ClubName == club) is int iron and >= 0
        ? $"_clubSelectionPanel/_ironClubButtons[{iron}]/_button" : $"_clubSelectionPanel/_wedgeClubButtons[{Club.WedgeInfos.FindIndex(c => c.ClubName == club)}]/_button";

    /// <summary>Types the first targets' distances, chooses their clubs, leaves the other rows empty and presses start.</summary>
    private static void SetUp(int targets, int shots)
    {
        SkillsAssessmentSetupView setup = Shown<SkillsAssessmentSetupView>();
        // All ten rows are written every time. Rows past the targets are emptied and set to the
        // undefined club.
        for (int i = 0; i < 10; i++)
        {
            Find<InputField>(setup, $"_distanceInputs[{i}]").text = i < targets ? Targets[i].Yards.ToString() : "";
            ClubSelectionDropdown club = Find<ClubSelectionDropdown>(setup, $"_clubDropdowns[{i}]");
            MainScene.Click(club.GetComponent<Button>());
            // The dropdown's panel opens on a step, so its club button is pressed only after that
            // step.
            EngineHost.Step();
            Click(setup, i < targets ? ClubButton(Targets[i].Club) : "_clubSelectionPanel/_undefinedClubButton/_button");
        }
        Find<Slider>(setup, "_shotsPerTargetSlider").value = shots;
        Click(setup, "_startButton");
    }

    /// <summary>
    /// Every shot here launches at 24° with 8000 rpm of back spin; only the speed varies.
    /// </summary>
    private static void MakeShot(float metresPerSecond) =>
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = metresPerSecond, launchAngle = 24f },
            new RIPESpinParamsType { backSpin = -8000f }, new RIPEFlightParamsType());

    /// <summary>A shot as the device reports it, watched until the next one is awaited.</summary>
    private static void Hit(float metresPerSecond = 40f)
    {
        MakeShot(metresPerSecond);
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.WATCH_SHOT, 100));
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT));
        // After the game is back at TAKE_SHOT, one more step lets the popup or the exit panel
        // appear before a test asserts on it.
        EngineHost.Step();
    }

    /// <summary>The green lies at the target's distance down the range and the next shot is played with its club.</summary>
    private static void AssertTarget(int index)
    {
        // There are 0.9144 m per yard, so 80 yd puts the green 73.152 m down the range, checked to
        // three decimals.
        Assert.Equal(Targets[index].Yards * 0.9144f, CGameManager.instance.UiHolder.GreenTargetView.GetPosition().z, 3);
        Assert.Equal(Targets[index].Club, CGameManager.instance.GetCurrentClub().ClubName);
    }

    /// <summary>The popup shown, announcing the target with this index.</summary>
    private static SkillsAssessmentNextTargetPopupView Popup(int next)
    {
        SkillsAssessmentNextTargetPopupView popup = Shown<SkillsAssessmentNextTargetPopupView>();
        // Indices are zero-based and the label is one-based, so index 1 reads TARGET 2.
        Assert.Equal($"NEXT UP: TARGET {next + 1}", Text(popup, "_numberOfTargetLabel"));
        Assert.Equal(Targets[next].Yards.ToString(), Text(popup, "_distanceLabel"));
        Assert.Equal(Club.GetLocalizedClubName(Targets[next].Club), Text(popup, "_clubNameLabel"));
        return popup;
    }

    [Fact]
    public void ThreeTargetsOfTwoShotsArePlayedInTurnAndTheGameEndsAfterTheLast()
    {
        SetUp(3, 2);
        AssertTarget(0);
        Hit();
        // The first of two shots at a target brings no popup; the second does.
        Assert.Null(Shown<SkillsAssessmentNextTargetPopupView>());
        Hit(41f);
        Click(Popup(1), "_proceedButton");
        AssertTarget(1);
        Hit(45f);
        Hit(46f);

        // Left alone, the popup counts ten seconds down and goes on by itself.
        SkillsAssessmentNextTargetPopupView popup = Popup(2);
        EngineHost.RunFor(4.2f);
        // 4.2 s into the ten seconds leaves 5.8 s, which the label shows as :6.
        Assert.Equal(":6", Text(popup, "_timerLabel"));
        EngineHost.RunFor(6f);
        // After 10.2 s the popup has closed itself and moved on to the next target.
        Assert.Null(Shown<SkillsAssessmentNextTargetPopupView>());
        AssertTarget(2);
        Hit(50f);
        Hit(51f);

        Assert.Null(Shown<SkillsAssessmentNextTargetPopupView>());
        Assert.Equal("REPEAT SKILLS ASSESSMENT", Text(Shown<GameExitPanelView>(), "_repeatGameButton/Label"));
        MakeShot(40f);
        EngineHost.RunFor(1f);
        // Three targets of two shots make six stored flights. A shot made after the end adds none.
        Assert.Equal(6, CFlightDataStorage.instance.ShotsCount);
    }

    [Fact]
    public void RedoShotTakesTheLastShotBackAndRedoTargetPlaysTheTargetAgainFromItsFirstShot()
    {
        SetUp(2, 2);
        Hit(40f);
        Hit(41f);
        Click(Popup(1), "_returnToPrevShotButton");
        Assert.Null(Shown<SkillsAssessmentNextTargetPopupView>());
        // Speeds are turned back from mph to m/s (40 m/s ≈ 89.5 mph), showing that only the first
        // shot remains.
        Assert.Equal(new[] { 40f }, CFlightDataStorage.instance.GetFlights().Select(f => Mathf.Round(f.totalSpeedMPH / 2.23694f)));
        Hit(42f);

        Click(Popup(1), "_redoPrevTargetButton");
        AssertTarget(0);
        // The target starts again from its first shot, so the popup waits for a second one.
        Hit(43f);
        Assert.Null(Shown<SkillsAssessmentNextTargetPopupView>());
        Hit(44f);
        Click(Popup(1), "_returnToPrevShotButton");
        Hit(45f);
        Click(Popup(1), "_proceedButton");
        AssertTarget(1);

        // The pause menu's main menu leads to the exit popup, whose exit takes the green away.
        Click(CGameManager.instance.UiHolder.PauseMenuObj.GetComponentInChildren<PauseMenu>(true), "_exitButton");
        // The exit panel is looked for one second after the pause menu's exit is pressed.
        EngineHost.RunFor(1f);
        Click(Shown<GameExitPanelView>(), "_exitButton");
        EngineHost.Step();
        Assert.Null(Shown<PracticeGreensTargetView>());
    }

    [Fact]
    public void AtTheEndTheExitPopupRepeatsFromTheFirstTargetOrOpensTheSetup()
    {
        SetUp(2, 1);
        Hit();
        Click(Popup(1), "_proceedButton");
        Hit();
        Click(Shown<GameExitPanelView>(), "_repeatGameButton");
        // Repeating starts again at target 0 but keeps the flights already stored.
        AssertTarget(0);
        Hit();
        Click(Popup(1), "_returnToPrevShotButton");
        Hit();
        Click(Popup(1), "_proceedButton");
        Hit();

        Click(Shown<GameExitPanelView>(), "_newGameButton");
        Assert.Null(Shown<GameExitPanelView>());
        SetUp(1, 1);
        AssertTarget(0);
        Hit();
        Assert.NotNull(Shown<GameExitPanelView>());
        // Two shots, then three more with one taken back, then one after the new setup, make five
        // stored shots.
        Assert.Equal(5, CFlightDataStorage.instance.ShotsCount);
    }

    [Fact]
    public void EachShotShowsHitOrMiss()
    {
        GameObject View(string name) => CGameManager.instance.UiHolder.HitMissView.transform.Find(name).gameObject;
        SetUp(1, 3);
        // 81 yd rests on the green at 80 yd; 122 yd is beyond it.
        Hit(31f);
        Assert.True(View("_hit").activeSelf);
        Assert.False(View("_miss").activeSelf);
        Hit(40f);
        Assert.False(View("_hit").activeSelf);
        Assert.True(View("_miss").activeSelf);
    }

    [Fact]
    public void StartWithNoTargetShowsTheClubMarkersAndKeepsTheSetup()
    {
        bool Marked(int i) => Shown<SkillsAssessmentSetupView>().transform.Find($"_clubDropdowns[{i}]/_error").gameObject.activeSelf;
        // No row is marked before start, and the club panel is closed.
        Assert.DoesNotContain(Enumerable.Range(0, 10), Marked);
        Assert.False(Shown<SkillsAssessmentSetupView>().transform.Find("_clubSelectionPanel").gameObject.activeSelf);
        SetUp(0, 1);
        // With every distance empty and every club undefined, start marks all ten rows and the
        // setup stays open.
        Assert.All(Enumerable.Range(0, 10), i => Assert.True(Marked(i)));
        Assert.True(Shown<SkillsAssessmentSetupView>().gameObject.activeSelf);
    }
}
