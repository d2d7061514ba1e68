using System.IO;
using System.Linq;
using DalviRelWrapper;
using Security;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Wedge Matrix chosen as the main scene starts: setup with the club and swing selectors, shots through the device, results and export.</summary>
public class WedgeMatrixTests : EngineTest
{
    /// <summary>
    /// Each test starts from the main scene in Wedge Matrix rules; the single step lets the setup
    /// view come up before the test looks for it.
    /// </summary>
    public WedgeMatrixTests()
    {
        MainScene.Build();
        Play(CGameManager.GAME_RULES_TYPE.WedgeMatrix);
        EngineHost.Step();
    }

    /// <summary>
    /// Paths name children after their serialized fields, with "[i]" for array slots. A missing
    /// path throws instead of returning null.
    /// </summary>
    private static T Find<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();
    /// <summary>
    /// Unity's FindObjectOfType skips inactive objects, so this is null once a view is hidden (see
    /// the exit test).
    /// </summary>
    private static T Shown<T>() where T : Component => Object.FindObjectOfType<T>();
    private static void Click(Component root, string path) => MainScene.Click(Find<Button>(root, path));
    private static string Text(Component root, string path) => Find<Text>(root, path).text;

    /// <summary>Picks the clubs (catalogue names) and swings of the first slots, the other club slots undefined and swing slots off; the counts; start.</summary>
    private static void SetUp(string[] clubs, SwingTypes[] swings, int shots, int best)
    {
        WedgeMatrixSetupView setup = Shown<WedgeMatrixSetupView>();
        for (int i = 0; i < 4; i++)
        {
            ClubSelectionDropdown club = Find<ClubSelectionDropdown>(setup, $"_clubDropdowns[{i}]");
            // Opening a picker takes a step before its panel's buttons can be clicked.
            MainScene.Click(club.GetComponent<Button>());
            EngineHost.Step();
            // The button index is the club's place in Club.WedgeInfos. A name not in the catalogue
            // gives -1, and the path is then not found.
            Click(club, i < clubs.Length ? $"_clubSelectionPanel/_wedgeClubButtons[{Club.WedgeInfos.FindIndex(c => c.ClubName == clubs[i])}]/_button" : "_clubSelectionPanel/_undefinedClubButton/_button");
            Find<Toggle>(setup, $"_swingToggles[{i}]").isOn = i < swings.Length;
            SwingSelectionDropdown swing = Find<SwingSelectionDropdown>(setup, $"_swingDropdowns[{i}]");
            MainScene.Click(swing.GetComponent<Button>());
            EngineHost.Step();
            // A slot whose toggle is off still clicks button 0, so every opened panel is closed
            // again.
            Click(swing, $"_selectionPanel/_swingButtons[{(i < swings.Length ? (int)swings[i] : 0)}]/_button");
        }
        Find<Slider>(setup, "_shotsPerPointSlider").value = shots;
        Find<Slider>(setup, "_bestShotsSlider").value = best;
        Click(setup, "_startButton");
    }

    /// <summary>A shot as the device reports it (m/s, degrees, rpm), watched until the next one is awaited.</summary>
    private static void Hit(float metresPerSecond, float launch, float backSpin, float sideSpin = 0f)
    {
        Fly(metresPerSecond, launch, backSpin, sideSpin);
        EngineHost.Step();
    }

    /// <summary>
    /// Averages carry, or carry plus roll, rounded to whole units: carries 50 and 51.4 give "51".
    /// An empty array throws.
    /// </summary>
    private static string Avg(TFlightData[] flights, bool isTotal) => flights.Average(f => f.carry + (isTotal ? f.roll : 0f)).ToString("F0");

    [Fact]
    public void TwoWedgesOfTwoSwingsKeepTheBestShotsOfEachPointAndShowTheirResultsByCarryOrTotal()
    {
        WedgeMatrixSetupView setup = Shown<WedgeMatrixSetupView>();
        // The pickers' panels open hidden and close again after a pick.
        bool PanelShown() => setup.GetComponentsInChildren<MonoBehaviour>(true).Any(c => (c is ClubSelectionPanel || c is SwingSelectionPanel) && c.gameObject.activeSelf);
        Assert.False(PanelShown());
        Assert.Equal(new[] { "LW", "SW", "GW", "PW" }, Enumerable.Range(0, 4).Select(i => Find<ClubSelectionDropdown>(setup, $"_clubDropdowns[{i}]").ClubInfo.ClubName));
        Assert.Equal(new SwingTypes?[] { SwingTypes.OneQuarter, SwingTypes.Half, SwingTypes.ThreeQuarters, SwingTypes.Full },
            Enumerable.Range(0, 4).Select(i => Find<SwingSelectionDropdown>(setup, $"_swingDropdowns[{i}]").SwingType));
        Assert.Equal((5f, 5f, true), (Find<Slider>(setup, "_shotsPerPointSlider").value, Find<Slider>(setup, "_bestShotsSlider").value, Find<Toggle>(setup, "_totalToggle").isOn));

        // The pitching wedge's full swing carries shorter than the sand wedge's and rolls further.
        SetUp(new[] { "SW", "PW" }, new[] { SwingTypes.Half, SwingTypes.Full }, 3, 2);
        Assert.False(PanelShown());
        WedgeMatrixPointInfoView info = Shown<WedgeMatrixPointInfoView>();
        // Speed, launch and back spin for the points in play order: SW half, SW full, PW half, PW
        // full.
        float[][] shots = { new[] { 25f, 30f, 9000f }, new[] { 40f, 30f, 10000f }, new[] { 28f, 18f, 2500f }, new[] { 40f, 14f, 3000f } };
        for (int p = 0; p < 4; p++)
        {
            // p / 2 is the club: points 0 and 1 are club 1, points 2 and 3 are club 2.
            Assert.Equal($"CLUB {p / 2 + 1} OF 2: {Club.GetLocalizedClubName(p < 2 ? "SW" : "PW")}", Text(info, "_pointInfoLine"));
            Assert.Equal(p % 2 == 0 ? "1/2" : "FULL", Text(info, "_swingLine"));
            Assert.Equal(p < 2 ? "SW" : "PW", CGameManager.instance.GetCurrentClub().ClubName);
            Hit(shots[p][0], shots[p][1], shots[p][2]);
            // The first two shots of a point are close together. The third, with 1500 side spin,
            // is the one the best-two rule should drop.
            Hit(shots[p][0] + 0.3f, shots[p][1], shots[p][2], 150f);
            Hit(shots[p][0], shots[p][1], shots[p][2], 1500f);
            // The last point leads to the results, not to a next-point popup.
            if (p == 3)
                break;
            BagMappingNextPointPopupView popup = Shown<BagMappingNextPointPopupView>();
            // The popup names the club of point p + 1: after p = 0 it is still club 1, after p = 1
            // and 2 it is club 2.
            Assert.Equal($"NEXT UP: CLUB {(p + 1) / 2 + 1} OF 2", Text(popup, "_clubHeader"));
            Click(popup, "_proceedButton");
        }

        // Each point kept its two shots nearest the group: the sliced one is gone.
        TFlightData[] kept = CFlightDataStorage.instance.GetFlights().ToArray();
        // Four points, two kept shots each.
        Assert.Equal(8, kept.Length);
        Assert.DoesNotContain(kept, f => f.sideSpin == 1500f);
        // Kept flights are taken as grouped by club, then swing, two per point: PW full (1, 1)
        // starts at 1*4 + 1*2 = 6.
        TFlightData[] Point(int club, int swing) => kept.Skip(club * 4 + swing * 2).Take(2).ToArray();

        WedgeMatrixResultsView results = Shown<WedgeMatrixResultsView>();
        Component overall = results.transform.Find("_overallResults");
        foreach (bool isTotal in new[] { false, true })
        {
            // Clicking the toggle switches the table between carry and total.
            Find<Toggle>(results, isTotal ? "_totalToggle" : "_carryToggle").OnPointerClick(new PointerEventData(null));
            // By carry the pitching wedge comes first, by total the sand wedge.
            int[] order = isTotal ? new[] { 0, 1 } : new[] { 1, 0 };
            for (int row = 0; row < 2; row++)
            {
                Assert.Equal(Club.GetLocalizedClubName(order[row] == 0 ? "SW" : "PW"), Text(overall, $"_clubLabels[{row}]"));
                // Columns follow the default swing order quarter, half, three quarters, full, so
                // only columns 1 and 3 are filled here.
                Assert.Equal(new[] { "", Avg(Point(order[row], 0), isTotal), "", Avg(Point(order[row], 1), isTotal) },
                    Enumerable.Range(0, 4).Select(s => Text(overall, $"_distanceLabels[{row * 4 + s}]")));
            }
        }

        // The first club page, by total: the sand wedge's carry, total and dispersion (none from two shots) by swing.
        Click(results, "_nextButton");
        Assert.Equal("CLUB 1 OF 2: Sand Wedge", Text(results, "_titleLabel"));
        Assert.Equal("PAGE 2 OF 3", Text(results, "_pageLabel"));
        Component page = results.transform.Find("_individualResults");
        Assert.Equal(new[] { "", Avg(Point(0, 0), false), "", Avg(Point(0, 1), false) }, Enumerable.Range(0, 4).Select(s => Text(page, $"_carryLabels[{s}]")));
        Assert.Equal(new[] { "", Avg(Point(0, 0), true), "", Avg(Point(0, 1), true) }, Enumerable.Range(0, 4).Select(s => Text(page, $"_totalLabels[{s}]")));
        // Two kept shots give no dispersion value, only "-".
        Assert.Equal(new[] { "", "-", "", "-" }, Enumerable.Range(0, 4).Select(s => Text(page, $"_dispersionLabels[{s}]")));
    }

    [Fact]
    public void ThePointKeepsTheShotsNearestTheGroupWhereverTheOthersCameAndShowsTheirDispersion()
    {
        SetUp(new[] { "GW" }, new[] { SwingTypes.Full }, 5, 3);
        Hit(38f, 26f, 9000f, -1500f);
        Hit(38f, 26f, 9000f);
        Hit(38f, 26f, 9000f, 1200f);
        Hit(38.3f, 26f, 9000f, 150f);
        Hit(37.7f, 26f, 9000f, -100f);

        TFlightData[] kept = CFlightDataStorage.instance.GetFlights().ToArray();
        // The kept three are in shot order. The -1500 and 1200 side-spin shots are dropped even
        // though they came first and third.
        Assert.Equal(new[] { 0f, 150f, -100f }, kept.Select(f => f.sideSpin));
        // The expected figure comes from the same dispersion class fed the kept shots.
        var dispersion = new ShotsDispersionData();
        foreach (TFlightData flight in kept)
            dispersion.AddShot(flight);
        WedgeMatrixResultsView results = Shown<WedgeMatrixResultsView>();
        Click(results, "_nextButton");
        // Label 3 is the full-swing column.
        Assert.Equal(dispersion.ShotCarryDispersion.ToString("F0"), Text(results, "_individualResults/_dispersionLabels[3]"));
    }

    [Fact]
    public void TheExportWritesAPdfWithAPageForEachResultsPage()
    {
        SetUp(new[] { "LW", "GW" }, new[] { SwingTypes.ThreeQuarters }, 1, 1);
        Hit(30f, 32f, 10000f);
        Click(Shown<BagMappingNextPointPopupView>(), "_proceedButton");
        Hit(36f, 26f, 9000f);
        WedgeMatrixResultsView results = Shown<WedgeMatrixResultsView>();
        // The setup chose total, so the table shows totals.
        string[] totals = CFlightDataStorage.instance.GetFlights().Select(f => Avg(new[] { f }, true)).ToArray();

        Click(results, "_exportButton");
        // The block panel stays up while the export runs. Its closing marks the end.
        Assert.True(EngineHost.RunUntil(() => !results.transform.Find("_blockPanel").gameObject.activeSelf, 3000));
        // Single also fails if the export folder holds more or fewer than one PDF.
        using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Directory.GetFiles(Path.Combine(DataDir, "Export"), "*.pdf").Single()))
        {
            Assert.Equal(3, pdf.NumberOfPages);
            string table = pdf.GetPage(1).Text;
            Assert.Contains("OVERALL RESULTS", table);
            Assert.Contains("PAGE 1 OF 3", table);
            // The extracted text runs the club name and its total together with no space.
            Assert.Contains("Lob Wedge" + totals[0], table);
            Assert.Contains("Gap Wedge" + totals[1], table);
            foreach (var (page, club) in new[] { (2, "Lob Wedge"), (3, "Gap Wedge") })
            {
                Assert.Contains($"CLUB {page - 1} OF 2: {club}", pdf.GetPage(page).Text);
                Assert.Contains($"PAGE {page} OF 3", pdf.GetPage(page).Text);
                Assert.Single(pdf.GetPage(page).GetImages());
            }
        }
    }

    [Fact]
    public void TheResultsOpenOnTheSetupsTotalChoice()
    {
        SetUp(new[] { "SW" }, new[] { SwingTypes.Full }, 1, 1);
        Hit(36f, 26f, 9000f);
        WedgeMatrixResultsView results = Shown<WedgeMatrixResultsView>();
        Assert.True(Find<Toggle>(results, "_totalToggle").isOn);
        Assert.False(Find<Toggle>(results, "_carryToggle").isOn);
        // Row 0, column 3: the only club at full swing.
        Assert.Equal(Avg(CFlightDataStorage.instance.GetFlights().ToArray(), true), Text(results, "_overallResults/_distanceLabels[3]"));
    }

    [Fact]
    public void StartWithNoClubOrNoSwingShowsTheMarkersOfThatKind()
    {
        // A kind counts as marked only when all four dropdowns show their error object.
        bool Marked(string dropdowns) => Enumerable.Range(0, 4).All(i => Shown<WedgeMatrixSetupView>().transform.Find($"{dropdowns}[{i}]/_error").gameObject.activeSelf);
        Assert.False(Marked("_clubDropdowns") || Marked("_swingDropdowns"));
        SetUp(new string[0], new[] { SwingTypes.Full }, 1, 1);
        Assert.True(Marked("_clubDropdowns"));
        Assert.False(Marked("_swingDropdowns"));
        // The refused start leaves the setup open, so a second setup runs on the same view.
        SetUp(new[] { "SW" }, new SwingTypes[0], 1, 1);
        Assert.False(Marked("_clubDropdowns"));
        Assert.True(Marked("_swingDropdowns"));
        Assert.True(Shown<WedgeMatrixSetupView>().gameObject.activeSelf);
    }

    [Fact]
    public void TheResultsCloseToTheExitPopup()
    {
        SetUp(new[] { "GW" }, new[] { SwingTypes.Full }, 1, 1);
        Hit(38f, 26f, 9000f);
        Click(Shown<WedgeMatrixResultsView>(), "CloseButton");
        Assert.Equal("REPEAT WEDGE MATRIX", Text(Shown<GameExitPanelView>(), "_repeatGameButton/Label"));
        Click(Shown<GameExitPanelView>(), "_exitButton");
        Assert.Null(Shown<WedgeMatrixPointInfoView>());
    }
}
