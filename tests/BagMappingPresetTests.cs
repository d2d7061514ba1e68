using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The setup a logged-in player confirmed, saved with the player and offered when Bag Mapping starts again.</summary>
public class BagMappingPresetTests : AccountTest
{
    public override void Dispose()
    {
        CGameSelectManager.GameSelected = CGameManager.GAME_RULES_TYPE.Practice;
        base.Dispose();
    }

    /// <summary>The player logs in on the range, then chooses Bag Mapping: the main scene loads again with it.</summary>
    private void StartBagMappingAs(string name)
    {
        MainScene.Build();
        LoginManager.AuthenticateUser(name, Password, false);
        Until(() => LoginManager.IsUserLoggedIn && SessionAndActivityManager.Instance.CurrentActivity != null);
        EngineHost.Reset();
        CGameSelectManager.GameSelected = CGameManager.GAME_RULES_TYPE.BagMapping;
        MainScene.Build();
    }

    private static T Find<T>(string path) where T : Component => Object.FindObjectOfType<BagMappingSetupView>().transform.Find(path).GetComponent<T>();

    [Fact]
    public void TheConfirmedSetupIsSavedAndOfferedAtTheNextStart()
    {
        CreateAccount("bagger1", "bag@example.com");
        StartBagMappingAs("bagger1");
        Find<Dropdown>("_clubDropdowns[0]").Choose(Club.ClubInfoList.FindIndex(c => c.ClubName == "7i") + 1);
        Find<Dropdown>("_clubDropdowns[1]").Choose(Club.ClubInfoList.FindIndex(c => c.ClubName == "5i") + 1);
        Find<Slider>("_shotsPerClubSlider").value = 4;
        Find<Slider>("_bestShotsSlider").value = 3;
        Find<Slider>("_intendedGapSlider").value = 12f;
        MainScene.Click(Find<Button>("_startButton"));
        BagMappingSetupPreset saved = LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings;
        Assert.Equal(new[] { "7i", "5i" }, saved.Clubs);
        Assert.Equal(4, saved.ShotsPerPoint);

        // The game's sub-activity holds the gaps, and each shot its own carry and total positions, also
        // after a replay.
        Data.Activity sub = SessionAndActivityManager.Instance.CurrentActivity;
        Assert.Equal((103, 202), (sub.TypeId, sub.SubTypeId));
        Assert.Contains("IntendedGap\\\":\\\"12", sub.AdditionalData);
        Security.SecurityWrapperService.Instance.MakeTestShot(new DalviRelWrapper.RIPESpeedParamsType { totalSpeed = 50f, launchAngle = 18f },
            new DalviRelWrapper.RIPESpinParamsType { backSpin = -7000f }, new DalviRelWrapper.RIPEFlightParamsType());
        Until(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        Until(() => CGameManager.instance.isReplayReady);
        MainScene.Click(Object.FindObjectOfType<BagMappingPointInfoView>().transform.Find("_replayButton").GetComponent<Button>());
        Until(() => CGameManager.instance.IsReplay && CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        Security.SecurityWrapperService.Instance.MakeTestShot(new DalviRelWrapper.RIPESpeedParamsType { totalSpeed = 55f, launchAngle = 14f },
            new DalviRelWrapper.RIPESpinParamsType { backSpin = -5400f }, new DalviRelWrapper.RIPEFlightParamsType());
        Until(() => CFlightDataStorage.instance.ShotsCount == 2 && CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        TFlightData flight = CFlightDataStorage.instance.GetMostRecentFlight();
        Data.Shot shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
        Assert.Equal(flight.carry, shot.CarryPosY, 0.5f);
        Assert.Equal(flight.carry + flight.roll, shot.TotalPosY, 0.5f);

        StartApp();
        StartBagMappingAs("bagger1");
        Assert.Equal("7 Iron", Find<Dropdown>("_clubDropdowns[0]").captionText.text);
        Assert.Equal("5 Iron", Find<Dropdown>("_clubDropdowns[1]").captionText.text);
        Assert.Equal(0, Find<Dropdown>("_clubDropdowns[2]").value);
        Assert.Equal(4f, Find<Slider>("_shotsPerClubSlider").value);
        Assert.Equal(3f, Find<Slider>("_bestShotsSlider").value);
        Assert.Equal(12f, Find<Slider>("_intendedGapSlider").value);
    }
}
