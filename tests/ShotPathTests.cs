using System;
using System.Linq;
using DalviRelWrapper;
using Security;
using UnityEngine;
using Xunit;

/// <summary>The device layer, simulation, flight store and game manager of the main scene, joined as the start joins them.</summary>
public class ShotPathTests : EngineTest
{
    /// <summary>
    /// Counted through the game manager's events, so a replay raises them too without adding a
    /// flight.
    /// </summary>
    private int _started, _ended;

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from a freshly built scene
    /// with both counters at zero.
    /// </summary>
    public ShotPathTests()
    {
        MainScene.Build();
        CGameManager.instance.OnShotStarted += () => _started++;
        CGameManager.instance.OnShotEnded += () => _ended++;
    }

    /// <summary>A shot as the device reports it: m/s, degrees, rpm with back spin negative.</summary>
    private static void MakeShot(float metresPerSecond, float launch, float backSpin, float sideSpin)
    {
        // Back spin is passed as a positive rpm and negated here to match the device's sign; the
        // stored flight holds it positive again.
        SecurityWrapperService.Instance.MakeTestShot(
            new RIPESpeedParamsType { totalSpeed = metresPerSecond, launchAngle = launch },
            new RIPESpinParamsType { backSpin = -backSpin, sideSpin = sideSpin },
            new RIPEFlightParamsType());
    }

    [Fact]
    public void MeasuredShotsFlyWithBallFlightPhysicsAndAreStored()
    {
        // 67.1 m/s × 2.23694 ≈ 150.1 mph, which is 150 to the nearest whole mph.
        TFlightData driver = Fly(67.1f, 11f, 2700f);
        Assert.Equal(150f, driver.totalSpeedMPH, 0);
        Assert.Equal(2700f, driver.backSpin);
        Assert.InRange(driver.carry, 200f, 300f);
        Assert.True(driver.roll > 0f && driver.maxHeight > 10f && driver.descentAngle > driver.launchAngle);
        // With no side spin the ball lands on the target line, to one decimal place.
        Assert.Equal(0f, driver.offline, 1);

        Assert.True(Fly(62.6f, 11f, 2700f).carry < driver.carry);
        // Positive side spin curves the ball to positive offline, negative side spin to negative.
        Assert.True(Fly(67.1f, 11f, 2700f, 600f).offline > 10f);
        Assert.True(Fly(67.1f, 11f, 2700f, -600f).offline < -10f);
        TFlightData wedge = Fly(40.2f, 28f, 9000f);
        Assert.InRange(wedge.carry, 80f, 140f);
        Assert.True(wedge.roll < driver.roll);

        // Five shots were flown above, and each is stored once, started and ended once, and
        // counted once by the wrapper.
        Assert.Equal(5, CFlightDataStorage.instance.ShotsCount);
        Assert.Equal(5, _started);
        Assert.Equal(5, _ended);
        Assert.Equal(5, SecurityWrapperService.Instance.TotalShotsTaken);
    }

    [Fact]
    public void TheLicenceIsRefusedSoNoFeatureIsGranted()
    {
        Assert.True(SecurityWrapperService.Instance.IsConnected);
        Assert.True(SecurityWrapperService.Instance.IsLicenseChecked);
        // The service is connected and checked, yet no membership data arrives, and asking again
        // grants no flag.
        Assert.Null(SecurityWrapperService.Instance.MMSData);
        SecurityWrapperService.Instance.UpdateMMS();
        foreach (STSWMMSFeatureFlagType flag in Enum.GetValues(typeof(STSWMMSFeatureFlagType)))
            Assert.False(MembershipManager.GetAccess(flag));
    }

    [Fact]
    public void AShotMadeInFlightWaitsForTheNextTurn()
    {
        MakeShot(67.1f, 11f, 2700f, 0f);
        EngineHost.RunUntil(() => CSimulationManager.instance.ballLaunched, 100);
        // This second shot comes while the first is still in the air. It is held and not stored
        // until the first has landed.
        MakeShot(40.2f, 28f, 9000f, 0f);
        EngineHost.RunUntil(() => CSimulationManager.instance.ballHasLanded);
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
        Assert.InRange(CFlightDataStorage.instance.GetMostRecentFlight().carry, 200f, 300f);

        // The held wedge is then played as its own turn.
        EngineHost.RunUntil(() => CFlightDataStorage.instance.ShotsCount == 2);
        EngineHost.RunUntil(() => CSimulationManager.instance.isSimulationComplete);
        Assert.InRange(CFlightDataStorage.instance.GetMostRecentFlight().carry, 80f, 140f);
    }

    [Fact]
    public void AReplayLeavesTheStoreAloneAndADeleteIsAnnounced()
    {
        TFlightData flight = Fly(67.1f, 11f, 2700f);
        float carry = flight.carry;
        Assert.True(CFlightDataStorage.instance.IsLastFlightOk);
        // One more step passes before the replay is asserted ready.
        EngineHost.Step();
        Assert.True(CGameManager.instance.isReplayReady);

        CGameManager.instance.RequestShotReplay();
        Assert.True(CGameManager.instance.IsReplay);
        EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        // The replay ends a shot again, yet it stores nothing and leaves the first flight's carry
        // untouched.
        Assert.Equal(2, _ended);
        Assert.Equal(1, CFlightDataStorage.instance.ShotsCount);
        Assert.Equal(carry, flight.carry);
        EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT);
        Assert.False(CGameManager.instance.IsReplay);

        TFlightData deleted = null;
        CFlightDataStorage.instance.OnFlightWasDeleted += f => deleted = f;
        // The store hands out the very instance it deleted.
        CGameManager.instance.DeleteShot(flight);
        Assert.Same(flight, deleted);
        Assert.Equal(0, CFlightDataStorage.instance.ShotsCount);
        Assert.False(CFlightDataStorage.instance.IsLastFlightOk);
    }

    [Fact]
    public void DuringAFlightThePracticeHudsThePauseMenusAndTheDisplaysButtonsCantBePressed()
    {
        GameUIHolder ui = CGameManager.instance.UiHolder;
        Fly(67.1f, 11f, 2700f);
        Fly(40.2f, 28f, 9000f);
        NumericDisplays displays = ui.NumericDisplays;
        UnityEngine.UI.Button prev = displays.transform.Find("_prevShotButton").GetComponent<UnityEngine.UI.Button>();
        MultipleImageButton settings = ui.PracticeAreaHudView.transform.Find("SettingsButton").GetComponent<MultipleImageButton>();
        var others = new[] { "_historyButton", "_settingsButton", "_exitButton" }.Select(b => ui.PauseMenuObj.GetComponentInChildren<PauseMenu>(true).transform.Find(b))
            .Append(ui.PracticeAreaHudView.transform.Find("_closeButton")).Select(b => b.GetComponent<UnityEngine.UI.Button>()).ToArray();

        // Two stored flights came before, so the one in flight is shot 3.
        MakeShot(67.1f, 11f, 2700f, 0f);
        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.WATCH_SHOT, 100));
        // Pressed during the flight, previous-shot is ignored and the selection stays on shot 3.
        // The settings press opens no upgrade window.
        MainScene.Click(prev);
        settings.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.Equal(3, displays.SelectedShot);
        Assert.False(UIData.Singleton.UpgradeRequiredWindowData.Root.activeSelf);
        Assert.All(others, b => Assert.False(b.IsInteractable()));

        Assert.True(EngineHost.RunUntil(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT));
        // Once the next shot is awaited, the same press steps back to shot 2.
        MainScene.Click(prev);
        Assert.Equal(2, displays.SelectedShot);
        Assert.All(others, b => Assert.True(b.IsInteractable()));
    }
}
