using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene, with its own persistent-data folder and prefs file.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "golf-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", DataDir);
        Environment.SetEnvironmentVariable("GOLF_PLAYER_PREFS", null);
        PlayerPrefs.Reload();
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
