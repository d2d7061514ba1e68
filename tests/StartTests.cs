using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalviRelWrapper;
using UnityEngine;
using Xunit;

/// <summary>The start as a user runs it: the example host, the debug panel and the licence window of the main scene.</summary>
public class StartTests : EngineTest
{
    [Fact]
    public void TheExamplePrintsWhatTheDisplaysShowForEachCsvRow()
    {
        string csv = Path.Combine(DataDir, "shots.csv");
        // The columns are speed in m/s, launch angle, horizontal angle, back spin (negative) and
        // side spin. These are the same five shots ShotPathTests flies.
        File.WriteAllLines(csv, new[] { "67.1,11,0,-2700,0", "62.6,11,0,-2700,0", "67.1,11,0,-2700,600", "67.1,11,0,-2700,-600", "40.2,28,0,-9000,0" });
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured for parsing, and the real writer is put back in finally even
        // when Main throws.
        Console.SetOut(output);
        try { Assert.Equal(0, Program.Main(new[] { csv })); }
        finally { Console.SetOut(console); }

        // The groups are 1 ball speed, 2 back spin, 3 carry, 4 total, and 5 offline with R or L
        // appended.
        var shots = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(l => Regex.Match(l, @"ball speed (\d+) mph.*back spin (\d+) rpm.*carry (\d+) yd, total (\d+) yd, offline (\d+ yd ?[RL]?)")).ToList();
        Assert.Equal(5, shots.Count);
        Assert.All(shots, s => Assert.True(s.Success));
        int Carry(int i) => int.Parse(shots[i].Groups[3].Value);
        Assert.Equal("150", shots[0].Groups[1].Value);
        Assert.Equal("2700", shots[0].Groups[2].Value);
        Assert.InRange(Carry(0), 200, 300);
        Assert.True(Carry(1) < Carry(0));
        // Positive side spin prints R and negative side spin prints L.
        Assert.EndsWith("R", shots[2].Groups[5].Value);
        Assert.EndsWith("L", shots[3].Groups[5].Value);
        Assert.InRange(Carry(4), 80, 140);
        Assert.True(int.Parse(shots[4].Groups[4].Value) >= Carry(4));

        // The last shot has no side spin: its dial's fill leaves the earlier shot's left side for the zero slivers.
        NumericData sideSpin = CGameManager.instance.UiHolder.NumericDisplays.sideSpin;
        Assert.Equal(0.05f, sideSpin.transform.Find("filledSpriteL").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.Equal(0.05f, sideSpin.transform.Find("filledSpriteR").GetComponent<UnityEngine.UI.Image>().fillAmount);
    }

    [Fact]
    public void OnAMachineWhoseDecimalMarkIsACommaTheEmulatorReadsAndWritesTheCsvWithDots()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // The group separator is a dot too, so parsing "67.1" with this culture would misread it;
        // the emulator has to read and write the CSV invariantly.
        comma.NumberFormat.NumberGroupSeparator = ".";
        string csv = Path.Combine(DataDir, "shots.csv");
        File.WriteAllLines(csv, new[] { "67.1,11.5,0,-2700,600" });
        // The culture is changed only around Main and restored in finally, so other tests keep
        // theirs.
        CultureInfo.CurrentCulture = comma;
        try { Assert.Equal(0, Program.Main(new[] { csv })); }
        finally { CultureInfo.CurrentCulture = culture; }

        TFlightData flight = CFlightDataStorage.instance.GetMostRecentFlight();
        Assert.Equal(150f, flight.totalSpeedMPH, 0);
        Assert.Equal(11.5f, flight.launchAngle);
        string[] rows = File.ReadAllLines(UIData.Singleton.mDebugPanelData.GetOutputPath());
        // rows[0] is the header. The row keeps the input fields as written and appends carry and
        // offline in invariant form.
        Assert.Equal(FormattableString.Invariant($"67.1,11.5,0,-2700,600,{flight.carry},{flight.offline}"), rows[1]);
    }

    [Fact]
    public void AMissingCsvIsReportedAsTheEmulatorReportsIt()
    {
        string logged = "";
        Debug.logMessageReceived += Log;
        // A missing file makes Main return 1, log the emulator's message and store nothing.
        try { Assert.Equal(1, Program.Main(new[] { Path.Combine(DataDir, "none.csv") })); }
        finally { Debug.logMessageReceived -= Log; }
        Assert.Contains("Input emulator file doesn't exist, at path: " + Path.Combine(DataDir, "none.csv"), logged);
        Assert.Equal(0, CFlightDataStorage.instance.ShotsCount);

        void Log(string message, string stack, LogType type) => logged += message + "\n";
    }

    [Fact]
    public void AnOutputPathThatCantBeWrittenIsLoggedAndTheRunStillEnds()
    {
        string csv = Path.Combine(DataDir, "shots.csv"), logged = "";
        File.WriteAllLines(csv, new[] { "67.1,11,0,-2700,0" });
        MainScene.Build();
        DebugPanelUI panel = UIData.Singleton.mDebugPanelData.Ui;
        panel.EmulatorUiInput.text = csv;
        // The "none" directory is never created, so writing out.csv throws
        // DirectoryNotFoundException.
        panel.EmulatorUiOutput.text = Path.Combine(DataDir, "none", "out.csv");
        Debug.logMessageReceived += Log;
        MainScene.Click(panel.EmulateShotsEventListener);
        // The run has ended once its CoroutinesTool object is gone.
        try { Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<CoroutinesTool>() == null)); }
        finally { Debug.logMessageReceived -= Log; }
        Assert.Contains("DirectoryNotFoundException", logged);

        void Log(string message, string stack, LogType type) => logged += message + "\n";
    }

    [Fact]
    public void TheDebugPanelsRandomShotFliesInsideItsRanges()
    {
        MainScene.Build();
        DebugPanelUI panel = UIData.Singleton.mDebugPanelData.Ui;
        // Speeds are typed in m/s, so 40 / 0.44704 ≈ 89.5 mph and 50 / 0.44704 ≈ 111.8 mph bound
        // the stored speed.
        panel.MinShotSpeedInput.text = "40";
        panel.MaxShotSpeedInput.text = "50";
        panel.MinLaunchAngleInput.text = "10";
        panel.MaxLaunchAngleInput.text = "20";
        // Back spin bounds are typed negative and the flight stores them positive, hence 2000 to
        // 4000.
        panel.MinBackSpinInput.text = "-4000";
        panel.MaxBackSpinInput.text = "-2000";
        MainScene.Click(panel.MakeShotButton);
        Assert.True(EngineHost.RunUntil(() => CSimulationManager.instance.ballLaunched, 10));
        EngineHost.RunUntil(() => CSimulationManager.instance.isSimulationComplete);

        TFlightData shot = CFlightDataStorage.instance.GetMostRecentFlight();
        Assert.InRange(shot.totalSpeedMPH, 40 / 0.44704f, 50 / 0.44704f);
        Assert.InRange(shot.launchAngle, 10f, 20f);
        // Horizontal angle and side spin inputs are left as the scene built them.
        Assert.InRange(shot.horizontalAngle, -25f, 25f);
        Assert.InRange(shot.backSpin, 2000f, 4000f);
        Assert.InRange(shot.sideSpin, -1000f, 1000f);
        Assert.True(shot.carry > 50f);
        // The panel's settings are saved to PlayerPrefs as JSON.
        Assert.Contains("\"MinShotSpeed\":40", PlayerPrefs.GetString("DebugPanelSettings"));
    }

    [Fact]
    public void TheRefusedLicenceOpensTheEvaluationWindowAndGrantsNothing()
    {
        MainScene.Build();
        EvaluationPeriodWindowUI window = UIData.Singleton.EvaluationPeriodWindowData.Ui;
        Assert.True(window.Root.activeSelf);
        Assert.Equal("EVALUATION PERIOD", window.Header.text);
        Assert.Contains("could not be validated", window.WarningText.text);

        MainScene.Click(window.BackgroundButton);
        Assert.True(window.Root.activeSelf);
        // A background click closes the window only after five seconds have passed.
        EngineHost.RunFor(5f);
        MainScene.Click(window.BackgroundButton);
        Assert.False(window.Root.activeSelf);

        foreach (STSWMMSFeatureFlagType flag in Enum.GetValues(typeof(STSWMMSFeatureFlagType)))
            Assert.False(MembershipManager.GetAccess(flag));
    }

    [Fact]
    public void AnEmulatedCsvRunWritesEachShotsCarryAndOfflineToTheOutputFile()
    {
        string csv = Path.Combine(DataDir, "shots.csv");
        File.WriteAllLines(csv, new[] { "67.1,11,0,-2700,600", "40.2,28,0,-9000,0" });
        Assert.Equal(0, Program.Main(new[] { csv }));

        string[] rows = File.ReadAllLines(UIData.Singleton.mDebugPanelData.GetOutputPath());
        Assert.Equal("TotalSpeed,LaunchAngle,HorizontalAngle,BackSpin,SideSpin,Carry,Offline", rows[0]);
        TFlightData[] flights = CFlightDataStorage.instance.GetFlights().ToArray();
        Assert.Equal(new[] { $"67.1,11,0,-2700,600,{flights[0].carry},{flights[0].offline}", $"40.2,28,0,-9000,0,{flights[1].carry},{flights[1].offline}" }, rows.Skip(1));
    }
}
