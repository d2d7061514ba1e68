using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalviRelWrapper;
using Security;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Bag Mapping chosen as the main scene starts: setup, shots through the device, the point popup, results and export.</summary>
public class BagMappingTests : EngineTest
{
    public BagMappingTests()
    {
        // Every test starts with the main scene built and Bag Mapping chosen.
        MainScene.Build();
        Play(CGameManager.GAME_RULES_TYPE.BagMapping);
    }

    private static T Find<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
    private static T Shown<T>() where T : Component => Object.FindObjectOfType<T>();
    private static void Click(Component root, string path) => MainScene.Click(Find<Button>(root, path));

    /// <summary>Chooses the clubs (catalogue names) for the first slots and the counts, then presses start.</summary>
    private static void SetUp(string[] clubs, int shots, int best, float gap, float tolerance, bool lefty = false)
    {
        BagMappingSetupView setup = Shown<BagMappingSetupView>();
        // All 13 slots are set. Slots past the given clubs get option 0, so the game has exactly
        // clubs.Length clubs.
        for (int i = 0; i < 13; i++)
            Find<Dropdown>(setup, $"_clubDropdowns[{i}]").Choose(i < clubs.Length ? Club.ClubInfoList.FindIndex(c => c.ClubName == clubs[i]) + 1 : 0);
        Find<Slider>(setup, "_shotsPerClubSlider").value = shots;
        Find<Slider>(setup, "_bestShotsSlider").value = best;
        Find<Slider>(setup, "_intendedGapSlider").value = gap;
        Find<Slider>(setup, "_gapToleranceSlider").value = tolerance;
        Find<Toggle>(setup, "_leftyToggle").isOn = lefty;
        Click(setup, "_startButton");
    }

    /// <summary>A shot as the device reports it (m/s, degrees, rpm), watched until the next one is awaited.</summary>
    private static void Hit(float metresPerSecond, float launch, float backSpin, float sideSpin = 0f)
    {
        Fly(metresPerSecond, launch, backSpin, sideSpin);
        EngineHost.Step();
    }

    private static string Text(Component root, string path) => Find<Text>(root, path).text;

    private static readonly string[] Irons = { "7i", "6i", "5i" };

    /// <summary>Three irons, three shots each of which the third is sliced; the point popup leads from club to club.</summary>
    private static BagMappingResultsView PlayThreeIrons()
    {
        SetUp(Irons, 3, 2, 10f, 2f);
        BagMappingPointInfoView info = Shown<BagMappingPointInfoView>();
        // Speed, launch and backspin for each iron.
        float[][] shots = { new[] { 50f, 18f, 7000f }, new[] { 52.5f, 16f, 6200f }, new[] { 55f, 14f, 5400f } };
        for (int c = 0; c < 3; c++)
        {
            Assert.Equal($"CLUB {c + 1} OF 3: {Club.GetLocalizedClubName(Irons[c])}", Text(info, "_pointInfoLine"));
            Assert.Equal(Irons[c], CGameManager.instance.GetCurrentClub().ClubName);
            Hit(shots[c][0], shots[c][1], shots[c][2]);
            // The second shot is slightly faster, with a little side spin. The third shot's side
            // spin of 1500 is the slice that the best-two selection drops.
            Hit(shots[c][0] + 0.3f, shots[c][1], shots[c][2], 150f);
            Hit(shots[c][0], shots[c][1], shots[c][2], 1500f);
            // No next-club popup follows the last club; the results open instead.
            if (c == 2)
                break;
            BagMappingNextPointPopupView popup = Shown<BagMappingNextPointPopupView>();
            Assert.Equal($"NEXT UP: CLUB {c + 2} OF 3", Text(popup, "_clubHeader"));
            Assert.Equal(Club.GetLocalizedClubName(Irons[c + 1]), Text(popup, "_clubNameLabel"));
            Click(popup, "_proceedButton");
        }
        return Shown<BagMappingResultsView>();
    }

    [Fact]
    public void ThreeClubsOfThreeShotsKeepTheBestTwoAndShowTheResults()
    {
        BagMappingResultsView results = PlayThreeIrons();

        List<TFlightData> kept = CFlightDataStorage.instance.GetFlights();
        // Three clubs keeping the best 2 of 3 leaves 6 flights.
        Assert.Equal(6, kept.Count);
        Assert.DoesNotContain(kept, f => f.sideSpin == 1500f);
        Component side = results.transform.Find("_sideFinalOverview");
        for (int i = 0; i < 3; i++)
        {
            var two = kept.Where(f => f.ClubInfo.ClubName == Irons[i]).ToList();
            // Averages of rounded shots, using integer division. Carries of 140.4 and 141.6 give
            // (140 + 142) / 2 = 141.
            int carry = two.Sum(f => Mathf.RoundToInt(f.carry)) / 2, roll = two.Sum(f => Mathf.RoundToInt(f.roll)) / 2;
            Assert.Equal(carry.ToString(), Text(side, $"_carryLabels[{i}]"));
            Assert.Equal(roll.ToString(), Text(side, $"_rollLabels[{i}]"));
            Assert.Equal((carry + roll).ToString(), Text(side, $"_totalLabels[{i}]"));
        }

        // Gaps by carry: each club page checks the gap to the next club against 10 +- 2.
        Click(results, "_nextPointButton");
        Click(results, "_nextPointButton");
        Component club = results.transform.Find("_individualView");
        for (int i = 0; i < 2; i++)
        {
            // The gap to the next club's carry. With 10 ± 2, a gap of 11 is ok and 13 is a
            // warning.
            float gap = int.Parse(Text(side, $"_carryLabels[{i + 1}]")) - int.Parse(Text(side, $"_carryLabels[{i}]"));
            Assert.Equal(gap.ToString("F1"), Text(club, "_gapToNextClubValue"));
            Assert.Equal(Mathf.Abs(gap - 10f) <= 2f, club.transform.Find("_gapToNextClubImageOk").gameObject.activeSelf);
            Assert.Equal(Mathf.Abs(gap - 10f) > 2f, club.transform.Find("_gapToNextClubImageWarn").gameObject.activeSelf);
            Assert.Equal("FADE", Text(club, "_shotShapeTendencyLabel"));
            Click(results, "_nextPointButton");
        }

        // Total instead of carry; the overview from above gives each club's shape and dispersion.
        Click(results, "_prevPointButton");
        Click(results, "_prevPointButton");
        Click(results, "_prevPointButton");
        Find<Toggle>(results, "_totalToggle").OnPointerClick(new PointerEventData(null));
        Component top = results.transform.Find("_topFinalOverview");
        Assert.True(top.gameObject.activeSelf);
        Assert.Equal(Text(side, "_totalLabels[0]") + " yd", Text(top, "_clubViews[0]/_avgDistanceLabel"));
        Assert.Equal("FADE", Text(top, "_tendencyLabels[2]"));
        Assert.Equal("0", Text(top, "_dispersionLabels[2]"));
    }

    [Fact]
    public void TheResultsExportWritesOnePdfPageForEachResultsPage()
    {
        BagMappingResultsView results = PlayThreeIrons();
        Click(results, "_exportButton");
        // Export is done when the block panel hides, with at most 3000 waited.
        Assert.True(EngineHost.RunUntil(() => !results.transform.Find("_blockPanel").gameObject.activeSelf, 3000));
        using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Directory.GetFiles(Path.Combine(DataDir, "Export"), "*.pdf").Single()))
        {
            Assert.Equal(5, pdf.NumberOfPages);
            foreach (var page in pdf.GetPages())
            {
                Assert.Contains($"PAGE {page.Number} OF 5", page.Text);
                // Each page carries its own footer and exactly one image.
                Assert.Single(page.GetImages());
            }
        }
    }

    [Fact]
    public void RedoShotAndRedoPointPlayThePointAgainAndDeleteTakesTheLastShotBack()
    {
        SetUp(new[] { "PW", "9i" }, 2, 2, 10f, 2f);
        BagMappingPointInfoView info = Shown<BagMappingPointInfoView>();
        Hit(40f, 24f, 8500f);
        // Deleting the only shot returns the counter to shot 1.
        Click(info, "_deleteButton");
        Assert.Equal(0, CFlightDataStorage.instance.ShotsCount);
        Assert.Equal("SHOT 1 OF 2", Text(info, "_shotNumberLine"));
        Hit(40f, 24f, 8500f);
        Hit(41f, 24f, 8500f);

        // Going back removes the second shot and asks for it again.
        Click(Shown<BagMappingNextPointPopupView>(), "_returnToPrevShotButton");
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
        Assert.Equal("SHOT 2 OF 2", Text(info, "_shotNumberLine"));
        Hit(42f, 24f, 8500f);

        // Redo restarts the first club from shot 1.
        Click(Shown<BagMappingNextPointPopupView>(), "_redoPrevPointButton");
        Assert.Equal("CLUB 1 OF 2: Pitching Wedge", Text(info, "_pointInfoLine"));
        Assert.Equal("SHOT 1 OF 2", Text(info, "_shotNumberLine"));
        Hit(39f, 24f, 8500f);
        Hit(39.5f, 24f, 8500f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Hit(44f, 22f, 8000f);
        Hit(44.5f, 22f, 8000f);

        // The wedge's page lists the two shots played after the redo.
        BagMappingResultsView results = Shown<BagMappingResultsView>();
        Click(results, "_nextPointButton");
        Click(results, "_nextPointButton");
        Component page = results.transform.Find("_individualView");
        Assert.Equal("Pitching Wedge", Text(page, "_clubNameLabel"));
        var replayed = CFlightDataStorage.instance.GetFlights().Skip(2).Take(2).Select(f => Mathf.RoundToInt(f.carry).ToString());
        Assert.Equal(replayed, new[] { Text(page, "_shotInfos[0]/Distance"), Text(page, "_shotInfos[1]/Distance") });
        // Two shots per club, so the third shot row stays hidden.
        Assert.False(page.transform.Find("_shotInfos[2]").gameObject.activeSelf);
    }

    [Fact]
    public void ShotsWaitForTheSetupWhichTheHudReopensAndTheGolferOrientationNeedsTheLicence()
    {
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = 40f, launchAngle = 24f },
            new RIPESpinParamsType { backSpin = -8500f }, new RIPEFlightParamsType());
        EngineHost.RunFor(1f);
        // A shot made before the setup is confirmed is not stored.
        Assert.Equal(0, CFlightDataStorage.instance.ShotsCount);

        SetUp(new[] { "PW" }, 1, 1, 10f, 2f, lefty: true);
        Assert.False(CGameManager.instance.UiHolder.GameSettings.IsHandnessLefty);
        Assert.True(EngineHost.RunUntil(() => Shown<BagMappingResultsView>() != null, 1000));
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
        // A single club has no gap to average.
        Assert.Equal("0.0", Text(Shown<BagMappingResultsView>().transform.Find("_sideFinalOverview"), "_avgGapLabel"));
        Assert.Null(Shown<BagMappingSetupView>());
        // The HUD's settings button brings back the setup that start closed.
        Find<MultipleImageButton>(CGameManager.instance.UiHolder.BagMappingHudView, "_settingsButton").OnPointerClick(new PointerEventData(null));
        Assert.NotNull(Shown<BagMappingSetupView>());
    }

    [Fact]
    public void TheReopenedSetupTakesNoShotAndDropsAnUnplayedClub()
    {
        SetUp(Irons, 1, 1, 10f, 2f);
        Hit(50f, 18f, 7000f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Find<MultipleImageButton>(CGameManager.instance.UiHolder.BagMappingHudView, "_settingsButton").OnPointerClick(new PointerEventData(null));
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = 52f, launchAngle = 16f },
            new RIPESpinParamsType { backSpin = -6200f }, new RIPEFlightParamsType());
        EngineHost.RunFor(1f);
        // While the setup is open, the shot is not taken and the count stays at 1.
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);

        // Dropping the unplayed 6i leaves 7i and 5i, so 5i becomes club 2 of 2.
        Find<Dropdown>(Shown<BagMappingSetupView>(), "_clubDropdowns[1]").Choose(0);
        Click(Shown<BagMappingSetupView>(), "_startButton");
        Assert.Equal("CLUB 2 OF 2: 5 Iron", Text(Shown<BagMappingPointInfoView>(), "_pointInfoLine"));
    }

    [Fact]
    public void TheExitPopupRepeatsTheGameOrLeavesBagMapping()
    {
        SetUp(new[] { "PW", "9i" }, 1, 1, 10f, 2f);
        Hit(40f, 24f, 8500f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Hit(44f, 22f, 8000f);
        // Total chosen before the repeat: the repeated game's results open on carry, toggles and pages alike.
        Find<Toggle>(Shown<BagMappingResultsView>(), "_totalToggle").OnPointerClick(new PointerEventData(null));
        Click(Shown<BagMappingResultsView>(), "CloseButton");
        GameExitPanelView exit = Shown<GameExitPanelView>();
        Assert.Equal("REPEAT BAG MAPPING", Text(exit, "_repeatGameButton/Label"));

        Click(exit, "_repeatGameButton");
        Assert.Null(Shown<GameExitPanelView>());
        Assert.Null(Shown<BagMappingResultsView>());
        Assert.Equal("CLUB 1 OF 2: Pitching Wedge", Text(Shown<BagMappingPointInfoView>(), "_pointInfoLine"));
        Hit(40f, 24f, 8500f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Hit(44f, 22f, 8000f);
        BagMappingResultsView results = Shown<BagMappingResultsView>();
        // The repeated game opens on carry even though total was chosen before.
        Assert.True(Find<Toggle>(results, "_carryToggle").isOn);
        Component side = results.transform.Find("_sideFinalOverview");
        // With two clubs, the average gap is their only gap.
        float carryGap = int.Parse(Text(side, "_carryLabels[1]")) - int.Parse(Text(side, "_carryLabels[0]"));
        Assert.Equal(carryGap.ToString("F1"), Text(side, "_avgGapLabel"));
        Click(results, "CloseButton");

        Click(Shown<GameExitPanelView>(), "_exitButton");
        EngineHost.Step();
        // Exiting returns to Practice.
        Assert.Equal(CGameManager.GAME_RULES_TYPE.Practice, CGameManager.instance.currentGameType);
        Assert.Null(Shown<BagMappingResultsView>());
        Assert.Null(Shown<BagMappingPointInfoView>());
        Hit(40f, 24f, 8500f);
        // Five is 2 shots from the first game, 2 from the repeat and 1 in Practice. Neither the
        // repeat nor the exit clears the stored flights.
        Assert.Equal(5, CFlightDataStorage.instance.ShotsCount);
    }

    private static void OpenThePauseMenusMainMenu()
    {
        // The pause menu can be inactive, hence the search that includes inactive objects.
        Click(CGameManager.instance.UiHolder.PauseMenuObj.GetComponentInChildren<PauseMenu>(true), "_exitButton");
        EngineHost.RunFor(1f);
    }

    [Fact]
    public void ThePauseMenusMainMenuOpensTheExitPopup()
    {
        SetUp(new[] { "PW" }, 2, 1, 10f, 2f);
        OpenThePauseMenusMainMenu();
        Assert.Equal("NEW BAG MAPPING", Text(Shown<GameExitPanelView>(), "_newGameButton/Label"));
    }

    [Fact]
    public void AShotDuringTheSetupOfANewGameIsNotStored()
    {
        SetUp(new[] { "PW" }, 2, 1, 10f, 2f);
        Hit(40f, 24f, 8500f);
        OpenThePauseMenusMainMenu();
        Click(Shown<GameExitPanelView>(), "_newGameButton");
        EngineHost.Step();
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = 40f, launchAngle = 24f },
            new RIPESpinParamsType { backSpin = -8500f }, new RIPEFlightParamsType());
        EngineHost.RunFor(1f);
        // Only the shot from the first game is stored.
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
    }

    [Fact]
    public void AClubToggledOffLeavesTheFinalResultsGraphUntilToggledOn()
    {
        SetUp(new[] { "PW", "9i" }, 1, 1, 10f, 2f);
        Hit(40f, 24f, 8500f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Hit(44f, 22f, 8000f);
        Component side = Shown<BagMappingResultsView>().transform.Find("_sideFinalOverview");
        GameObject Mark(string club) => side.transform.Find("_graphTransform/" + club).gameObject;
        Assert.True(Mark("PW").activeSelf && Mark("9i").activeSelf);

        // Club view 0 is the PW's toggle; only its graph mark must hide.
        Find<Toggle>(side, "_clubViews[0]").isOn = false;
        Assert.False(Mark("PW").activeSelf);
        Assert.True(Mark("9i").activeSelf);
        Find<Toggle>(side, "_clubViews[0]").isOn = true;
        Assert.True(Mark("PW").activeSelf);
    }
}
