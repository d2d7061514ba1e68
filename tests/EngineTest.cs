using System;
using System.IO;
using DalviRelWrapper;
using Security;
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
        CGameSelectManager.GameSelected = CGameManager.GAME_RULES_TYPE.Practice;
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Presses the scene's button for the mode, as the game-selection menu's, and waits for the main scene loaded anew with it.</summary>
    protected static void Play(CGameManager.GAME_RULES_TYPE mode)
    {
        CGameManager game = CGameManager.instance;
        MainScene.Click(game.UiHolder.transform.Find("GameSelection/" + mode).GetComponent<UnityEngine.UI.Button>());
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance != game && CGameManager.instance.gameState == CGameManager.GAMESTATE.RUNNING));
    }

    /// <summary>A shot measured by the device (m/s, degrees, rpm; back spin given positive), flown until the next shot is awaited.</summary>
    protected static TFlightData Fly(float metresPerSecond, float launch, float backSpin, float sideSpin = 0f)
    {
        SecurityWrapperService.Instance.MakeTestShot(new RIPESpeedParamsType { totalSpeed = metresPerSecond, launchAngle = launch },
            new RIPESpinParamsType { backSpin = -backSpin, sideSpin = sideSpin }, new RIPEFlightParamsType());
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.WATCH_SHOT, 100));
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT));
        return CFlightDataStorage.instance.GetMostRecentFlight();
    }
}
