/*
 * Feeds shot parameters to SecurityWrapperService.MakeTestShot one at a time and, for file-driven
 * runs, records each shot's carry and offline results to a CSV. Shots come from an input CSV
 * (EmulateShots), a built-in cycling preset list (EmulatePresetShots), or random values
 * (MakeRandomShot, which fires directly). The first two hand a list to LaunchShots, which hosts
 * CycleShotsProcess on a new GameObject; the coroutine waits for CSimulationManager to report
 * completion before each next shot. The static _storeShots flag, set by the entry point, decides
 * whether results go into _outputlist and are written by SaveResult, and two runs started together
 * would share this state.
 */
using System;
using System.Linq;
using Security;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public static class ShotsEmulatorController
{
    public const string InputFileName = "ShotsToEmulateInput.csv";
    public const string OutputFileName = "ShotsToEmulateOutput.csv";

    /// <summary>
    /// Keys for the per-shot dictionaries; Carry and Offline are only added once a recorded shot's
    /// flight has completed.
    /// </summary>
    private const string TotalSpeed = "totalSpeed";
    private const string LaunchAngle = "launchAngle";
    private const string HorizontalAngle = "horizontalAngle";
    private const string TotalSpin = "totalSpin";
    private const string BackSpin = "backSpin";
    private const string SideSpin = "sideSpin";
    private const string SpinAxis = "spinAxis";
    private const string Carry = "carry";
    private const string Offline = "offline";

    #region Variables
    /// <summary>
    /// Results collected by CycleShotsProcess during a file-driven run; recreated by EmulateShots
    /// and read by SaveResult.
    /// </summary>
    private static List<Dictionary<string, float>> _outputlist;
    private static bool _readyToMakeShots;
    private static bool _isFirstShot;
    public const float MPH_TO_MPS = 0.447047f;
    /// <summary>
    /// Filled lazily on the first EmulatePresetShots call; _currentShotIndex points at the next
    /// preset to fire.
    /// </summary>
    private static List<Dictionary<string, float>> _presetShots;
    private static int _currentShotIndex;
    /// <summary>
    /// EmulatePresetShots turns this off and EmulateShots turns it back on; CycleShotsProcess reads
    /// it after each shot and again before saving.
    /// </summary>
    private static bool _storeShots = true;
    #endregion

    #region BELOW ARE TEST SHOTS FOR BENCH MARK TESTING
    /// <summary>
    /// Builds the fixed list of fourteen presets in order and resets the cycle index to the start.
    /// </summary>
    private static void FillPresetShots()
    {
        _currentShotIndex = 0;
        _presetShots = new List<Dictionary<string, float>>();

        Dictionary<string, float> curDict;

        curDict = FillDictionaryWithData(64.821815f, 13.1f, -2.5f, -3266, -435);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(72.421616f, 11.3f, -1.3f, -2576, 232);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(59.010204f, 14.2f, 6.2f, -3541, -750);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(69.29228f, 13.6f, -4.2f, -3110, -180);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(66.16296f, 16.2f, -4.5f, -3402, 2302);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(59.010204f, 14.2f, -4.3f, -2890, -1854);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(42.469463f, 18.6f, 2.5f, -6348, -480);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(42.02242f, 19.2f, 3.4f, -5783, 562);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(32.63443f, 28.4f, -2.5f, -8699, 860);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(29.058054f, 28.6f, -3.6f, -8430, -259);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(34.42262f, 26.3f, -2.4f, -7579, 230);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(23.693491f, 38.4f, -2.2f, -9855, 654);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(72.421616f, 11f, -12.3f, -2576, 0);
        _presetShots.Add(curDict);
        curDict = FillDictionaryWithData(22.799397f, 43.3f, 1.7f, -9922, -240);
        _presetShots.Add(curDict);

    }

    /// <summary>
    /// makes the next shot from the bench mark test shots, cycling through them
    /// </summary>
    public static void EmulatePresetShots()
    {
        // Only one preset goes into the list, so each call fires exactly one shot.
        var shotsList = new List<Dictionary<string, float>>();

        if (_presetShots == null)
        {
            FillPresetShots();
        }

        // The stored dictionary itself is handed on; with recording off, the coroutine never adds
        // result keys to it.
        shotsList.Add(_presetShots[_currentShotIndex]);

        _currentShotIndex++;

        // Wraps around: after the fourteenth preset (index 13) the index returns to 0, so the
        // fifteenth call repeats the first shot.
        if (_currentShotIndex >= _presetShots.Count)
        {
            _currentShotIndex = 0;
        }

        _isFirstShot = true;
        // Preset runs are not recorded, so the coroutine neither reads flight data nor calls
        // SaveResult, and _outputlist is left as it was.
        _storeShots = false;

        LaunchShots(shotsList);
    }

    /// <summary>
    /// Sets only the five keys CycleShotsProcess reads; spin axis and total spin are sent as 0
    /// there.
    /// </summary>
    private static Dictionary<string, float> FillDictionaryWithData(float totalSpeed, float launchAngle, float horizontalAngle, float backSpin, float sideSpin)
    {
        return new Dictionary<string, float>
        {
            {TotalSpeed, totalSpeed},
            {LaunchAngle, launchAngle},
            {HorizontalAngle, horizontalAngle},
            {BackSpin, backSpin},
            {SideSpin, sideSpin}
        };
    }


    #endregion

    /// <summary>
    /// Runs the shots in the debug panel's input file with recording on; a missing file throws, and
    /// a blank line, a line with fewer than five columns or a non-number throws out of the read
    /// loop before any shot is launched.
    /// </summary>
    public static void EmulateShots()
    {
        _storeShots = true;
        _isFirstShot = true;
        // Reset before the file check, so even a failed start discards earlier results.
        _outputlist = new List<Dictionary<string, float>>();

        string path = MonoSingleton<UIData>.Singleton.mDebugPanelData.GetInputPath();

        // Slashes become the system's directory separator before the existence check and the read.
        path = path.Replace('/', Path.DirectorySeparatorChar);

        if (!File.Exists(path))
        {
            AppLog.Log("Emulator, Input emulator file doesn't exist, at path: " + path);
            throw new Exception("Input emulator file doesn't exist, at path: " + path);
        }

        var shotsList = new List<Dictionary<string, float>>();

        //Read the contents of the file into a stream, closed also when a line fails to parse
        using var reader = new StreamReader(path);

        string line;


        // Every line, including the first, is parsed as a shot, so the file has no header row.
        // Columns go speed, launch, horizontal, back spin, side spin; extra columns are ignored.
        // Numbers are read with a dot as the decimal mark, whatever the machine's locale.
        while ((line = reader.ReadLine()) != null)
        {
            //Split the line into strings where there are commas
            string[] data = line.Split(new char[] { ',' });

            for (int i = 0; i < data.Length; i++)
            {
                data[i] = data[i].Trim();
            }

            var dict = new Dictionary<string, float>
            {
                {TotalSpeed, Convert.ToSingle(data[0], CultureInfo.InvariantCulture)},
                {LaunchAngle, Convert.ToSingle(data[1], CultureInfo.InvariantCulture)},
                {HorizontalAngle, Convert.ToSingle(data[2], CultureInfo.InvariantCulture)},
                {BackSpin, Convert.ToSingle(data[3], CultureInfo.InvariantCulture)},
                {SideSpin, Convert.ToSingle(data[4], CultureInfo.InvariantCulture)}
            };

            shotsList.Add(dict);
        }

        reader.Close();

        // Returns at once; the shots run later in the coroutine, so results are saved after the
        // last shot, not before this method returns.
        LaunchShots(shotsList);
    }

    /// <summary>
    /// A static class can't start coroutines, so a throwaway GameObject with a CoroutinesTool hosts
    /// CycleShotsProcess; the finish callback destroys that object half a second after the last
    /// shot.
    /// </summary>
    private static void LaunchShots(List<Dictionary<string, float>> shotsList)
    {
        _readyToMakeShots = true;

        var host = new GameObject().AddComponent<CoroutinesTool>();
        
        host.StartCoroutine(CycleShotsProcess(shotsList, delegate { UnityEngine.Object.Destroy(host.gameObject, 0.5f); }));

    }
    
    public static void Update()
    {

    }

    /// <summary>
    /// Writes a header row, then one line per recorded shot with invariant-culture numbers, to the
    /// debug panel's output path.
    /// </summary>
    private static void SaveResult()
    {
        string path = MonoSingleton<UIData>.Singleton.mDebugPanelData.GetOutputPath();

        path = path.Replace('/', Path.DirectorySeparatorChar);

        FileStream fs;

        try
        {
            // File.Create makes or empties the file and is closed at once; a failure is logged and
            // rethrown out of the coroutine.
            fs = File.Create(path);
        }
        catch (Exception)
        {
            AppLog.Log("Emulator, There is no output file at path " + path);
            throw;
        }

        fs.Close();

        var writer = new StreamWriter(path);

        // Header names differ from the dictionary keys only in case; column order matches the data
        // lines below.
        string toBeWritten = string.Format("{0},{1},{2},{3},{4},{5},{6}",
                                            "TotalSpeed",
                                            "LaunchAngle",
                                            "HorizontalAngle",
                                            "BackSpin",
                                            "SideSpin",
                                            "Carry",
                                            "Offline");

        writer.WriteLine(toBeWritten);

        foreach (var curShot in _outputlist)
        {
            // Indexing Carry and Offline relies on CycleShotsProcess adding both keys before it
            // puts a shot in _outputlist.
            toBeWritten = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}",
                                            curShot[TotalSpeed],
                                            curShot[LaunchAngle],
                                            curShot[HorizontalAngle],
                                            curShot[BackSpin],
                                            curShot[SideSpin],
                                            curShot[Carry],
                                            curShot[Offline]);

            writer.WriteLine(toBeWritten);
        }

        writer.Close();
    }

    /// <summary>
    /// Fires one random shot straight to MakeTestShot, bypassing the coroutine, so nothing waits
    /// for the simulation or is recorded.
    /// </summary>
    public static void MakeRandomShot()
    {
        var securityWrapperService = SecurityWrapperService.Instance;

        var speedParams = new DalviRelWrapper.RIPESpeedParamsType
        {
            horizontalAngle = Random.Range(-25f, 25f),
            launchAngle = Random.Range(1f, 25f),
            totalSpeed = Random.Range(10f, 50f)
        };

        var spinParams = new DalviRelWrapper.RIPESpinParamsType
        {
            backSpin = Random.Range(-3000f, 3000f),
            sideSpin = Random.Range(-1000f, 1000f),
            spinAxis = 0.3f,
            totalSpin = Random.Range(-4000f, 4000f)
        };

        var flightParams = new DalviRelWrapper.RIPEFlightParamsType
        {
            carry = 0,
            maxHeight = 0
        };

        securityWrapperService.MakeTestShot(speedParams, spinParams, flightParams);

    }

    /// <summary>
    /// Consumes shotsList from the front, so the caller's list is empty afterwards; for each shot
    /// it fires MakeTestShot, waits 5 seconds, polls once a second until the simulation reports
    /// complete, records the result when storing, and waits 5 seconds more.
    /// </summary>
    private static IEnumerator CycleShotsProcess(List<Dictionary<string, float>> shotsList, Action finishAction)
    {
        while (shotsList.Count > 0)
        {
            var curShot = shotsList[0];

            shotsList.RemoveAt(0);

            var securityWrapperService = SecurityWrapperService.Instance;
            var speed = new DalviRelWrapper.RIPESpeedParamsType
            {
                horizontalAngle = curShot[HorizontalAngle],
                launchAngle = curShot[LaunchAngle],
                totalSpeed = curShot[TotalSpeed]
            };

            var spin = new DalviRelWrapper.RIPESpinParamsType
            {
                backSpin = curShot[BackSpin],
                sideSpin = curShot[SideSpin],
                spinAxis = 0,
                totalSpin = 0
            };

            var flight = new DalviRelWrapper.RIPEFlightParamsType
            {
                carry = 0,
                maxHeight = 0
            };

            securityWrapperService.MakeTestShot(speed, spin, flight);

            // The fixed wait comes before the completion check, so with the wait after it each
            // shot takes at least 10 seconds.
            yield return new WaitForSeconds(5);

            // No timeout: if the simulation never completes, the coroutine waits forever and
            // neither the finish action nor the save runs.
            while (!CSimulationManager.instance.isSimulationComplete)
            {
                yield return new WaitForSeconds(1);
            }

            if (_storeShots)
            {
                // Takes whichever flight was stored most recently, so the result is tied to this
                // shot only by timing.
                TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();
                // Results are written into the same dictionary that was sent, and that dictionary
                // is what goes into _outputlist.
                curShot[Carry] = flightData.carry;
                curShot[Offline] = flightData.offline;
                _outputlist.Add(curShot);
            }

            yield return new WaitForSeconds(5);


        }

        // Runs once, after the list is empty (an empty list finishes at once), and before the save,
        // so an output path that can't be written still ends the run.
        if (finishAction != null)
        {
            finishAction();
        }

        // Read again at the end, so a change to the flag during the run decides whether the file
        // is written.
        if (_storeShots)
        {
            SaveResult();
        }

    }
}
