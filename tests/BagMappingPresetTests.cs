using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The setup a logged-in player confirmed, saved with the player and offered when Bag Mapping starts again.</summary>
public class BagMappingPresetTests : AccountTest
{
    /// <summary>
    /// GameSelected is static, so it is reset to Practice; otherwise the next test would start in
    /// another game.
    /// </summary>
    public override void Dispose()
    {
        CGameSelectManager.GameSelected = CGameManager.GAME_RULES_TYPE.Practice;
        base.Dispose();
    }

    /// <summary>The player logs in on the range, then chooses Bag Mapping: the main scene loads again with it.</summary>
    private void StartBagMappingAs(string name)
    {
        MainScene.Build();
        // Logs in on the range first; Bag Mapping is only chosen after the login has an activity.
        LoginManager.AuthenticateUser(name, Password, false);
        Until(() => LoginManager.IsUserLoggedIn && SessionAndActivityManager.Instance.CurrentActivity != null);
        EngineHost.Reset();
        // Chosen before the second build, so that build starts in Bag Mapping.
        CGameSelectManager.GameSelected = CGameManager.GAME_RULES_TYPE.BagMapping;
        MainScene.Build();
    }

    private static T Find<T>(string path) where T : Component => Object.FindObjectOfType<BagMappingSetupView>().transform.Find(path).GetComponent<T>();

    [Fact]
    public void TheConfirmedSetupIsSavedAndOfferedAtTheNextStart()
    {
        CreateAccount("bagger1", "bag@example.com");
        StartBagMappingAs("bagger1");
        // Option 0 is the empty choice, so catalogue entry i sits at option i + 1.
        Find<Dropdown>("_clubDropdowns[0]").Choose(Club.ClubInfoList.FindIndex(c => c.ClubName == "7i") + 1);
        Find<Dropdown>("_clubDropdowns[1]").Choose(Club.ClubInfoList.FindIndex(c => c.ClubName == "5i") + 1);
        Find<Slider>("_shotsPerClubSlider").value = 4;
        Find<Slider>("_bestShotsSlider").value = 3;
        Find<Slider>("_intendedGapSlider").value = 12f;
        MainScene.Click(Find<Button>("_startButton"));
        // Read right after start: pressing start is what stores the preset with the user.
        BagMappingSetupPreset saved = LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings;
        Assert.Equal(new[] { "7i", "5i" }, saved.Clubs);
        Assert.Equal(4, saved.ShotsPerPoint);

        // The game's sub-activity holds the gaps, and each shot its own carry and total positions, also
        // after a replay.
        Data.Activity sub = SessionAndActivityManager.Instance.CurrentActivity;
        Assert.Equal((103, 202), (sub.TypeId, sub.SubTypeId));
        // AdditionalData holds JSON inside a string, so the gap appears with escaped quotes.
        Assert.Contains("IntendedGap\\\":\\\"12", sub.AdditionalData);
        Security.SecurityWrapperService.Instance.MakeTestShot(new DalviRelWrapper.RIPESpeedParamsType { totalSpeed = 50f, launchAngle = 18f },
            new DalviRelWrapper.RIPESpinParamsType { backSpin = -7000f }, new DalviRelWrapper.RIPEFlightParamsType());
        Until(() => CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        // A replay can only be started once it is ready.
        Until(() => CGameManager.instance.isReplayReady);
        MainScene.Click(Object.FindObjectOfType<BagMappingPointInfoView>().transform.Find("_replayButton").GetComponent<Button>());
        Until(() => CGameManager.instance.IsReplay && CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        Security.SecurityWrapperService.Instance.MakeTestShot(new DalviRelWrapper.RIPESpeedParamsType { totalSpeed = 55f, launchAngle = 14f },
            new DalviRelWrapper.RIPESpinParamsType { backSpin = -5400f }, new DalviRelWrapper.RIPEFlightParamsType());
        // Two flights after a shot, a replay and a second shot, so the replay stores no flight of
        // its own.
        Until(() => CFlightDataStorage.instance.ShotsCount == 2 && CGameManager.instance.gameSubState == CGameManager.GAME_SUBSTATE.POST_SHOT);
        TFlightData flight = CFlightDataStorage.instance.GetMostRecentFlight();
        Data.Shot shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
        Assert.Equal(flight.carry, shot.CarryPosY, 0.5f);
        // The total position is carry plus roll, within half a yard.
        Assert.Equal(flight.carry + flight.roll, shot.TotalPosY, 0.5f);

        // A restart, so the offered setup must come from the saved user settings.
        StartApp();
        StartBagMappingAs("bagger1");
        Assert.Equal("7 Iron", Find<Dropdown>("_clubDropdowns[0]").captionText.text);
        Assert.Equal("5 Iron", Find<Dropdown>("_clubDropdowns[1]").captionText.text);
        // Only two clubs were saved, so the third slot is empty.
        Assert.Equal(0, Find<Dropdown>("_clubDropdowns[2]").value);
        Assert.Equal(4f, Find<Slider>("_shotsPerClubSlider").value);
        Assert.Equal(3f, Find<Slider>("_bestShotsSlider").value);
        Assert.Equal(12f, Find<Slider>("_intendedGapSlider").value);
    }

    /// <summary>As StartBagMappingAs, for another drill.</summary>
    private void StartAs(string name, CGameManager.GAME_RULES_TYPE drill)
    {
        MainScene.Build();
        LoginManager.AuthenticateUser(name, Password, false);
        Until(() => LoginManager.IsUserLoggedIn && SessionAndActivityManager.Instance.CurrentActivity != null);
        EngineHost.Reset();
        CGameSelectManager.GameSelected = drill;
        MainScene.Build();
        EngineHost.Step();
    }

    private static T In<T>(Component view, string path) where T : Component => view.transform.Find(path).GetComponent<T>();

    [Fact]
    public void WedgeMatrixAndSkillsAssessmentSetupsAreSavedAndOfferedAtTheNextStart()
    {
        CreateAccount("driller1", "drill@example.com");
        StartAs("driller1", CGameManager.GAME_RULES_TYPE.WedgeMatrix);
        WedgeMatrixSetupView wm = Object.FindObjectOfType<WedgeMatrixSetupView>();
        ClubSelectionDropdown sand = In<ClubSelectionDropdown>(wm, "_clubDropdowns[1]");
        MainScene.Click(sand.GetComponent<Button>());
        EngineHost.Step();
        // The second wedge slot is set to the undefined club.
        MainScene.Click(In<Button>(sand, "_clubSelectionPanel/_undefinedClubButton/_button"));
        In<Toggle>(wm, "_swingToggles[3]").isOn = false;
        In<Toggle>(wm, "_totalToggle").isOn = false;
        In<Slider>(wm, "_shotsPerPointSlider").value = 3;
        MainScene.Click(In<Button>(wm, "_startButton"));

        StartApp();
        StartAs("driller1", CGameManager.GAME_RULES_TYPE.SkillsAssessment);
        SkillsAssessmentSetupView sa = Object.FindObjectOfType<SkillsAssessmentSetupView>();
        // Only the first distance is filled; the rest are cleared.
        for (int i = 0; i < 10; i++)
            In<InputField>(sa, $"_distanceInputs[{i}]").text = i == 0 ? "95" : "";
        MainScene.Click(In<Button>(sa, "_clubDropdowns[0]"));
        EngineHost.Step();
        // The button index comes from the 7i's position in IronInfos.
        MainScene.Click(In<Button>(sa, $"_clubSelectionPanel/_ironClubButtons[{Club.IronInfos.FindIndex(c => c.ClubName == "7i")}]/_button"));
        MainScene.Click(In<Button>(sa, "_startButton"));

        StartApp();
        StartAs("driller1", CGameManager.GAME_RULES_TYPE.WedgeMatrix);
        wm = Object.FindObjectOfType<WedgeMatrixSetupView>();
        Assert.Equal(new[] { "LW", "GW", "PW", "Undefined" }, Enumerable.Range(0, 4).Select(i => In<ClubSelectionDropdown>(wm, $"_clubDropdowns[{i}]").ClubInfo.ClubName));
        Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(0, 4).Select(i => In<Toggle>(wm, $"_swingToggles[{i}]").isOn));
        Assert.False(In<Toggle>(wm, "_totalToggle").isOn);
        Assert.Equal(3f, In<Slider>(wm, "_shotsPerPointSlider").value);

        StartApp();
        StartAs("driller1", CGameManager.GAME_RULES_TYPE.SkillsAssessment);
        sa = Object.FindObjectOfType<SkillsAssessmentSetupView>();
        Assert.Equal(new[] { "95", "" }, new[] { 0, 1 }.Select(i => In<InputField>(sa, $"_distanceInputs[{i}]").text));
        Assert.Equal("7i", In<ClubSelectionDropdown>(sa, "_clubDropdowns[0]").ClubInfo.ClubName);
    }
}
