using System.Linq;
using Data;
using DalviRelWrapper;
using Security;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Club choice, club data, the bag popup and the swing sensor, in the main scene.</summary>
public class EquipmentTests : EngineTest
{
    /// <summary>
    /// Each test starts with a built main scene.
    /// </summary>
    public EquipmentTests()
    {
        MainScene.Build();
    }

    /// <summary>
    /// Transform.Find takes a child's name or a slash path. A missing child gives null and then a
    /// NullReferenceException.
    /// </summary>
    internal static T Child<T>(Component view, string name) where T : Component => view.transform.Find(name).GetComponent<T>();

    /// <summary>The club popup as the HUD's club button opens it.</summary>
    internal static ClubSelectionPopup OpenClubs()
    {
        MainScene.Click(Child<Button>(CGameManager.instance.UiHolder, "ClubButton"));
        return Child<ClubSelectionPopup>(CGameManager.instance.UiHolder, "ClubSelectionPopup");
    }

    internal static ClubSelectionPopup Choose(string clubName)
    {
        ClubSelectionPopup popup = OpenClubs();
        // First throws if no toggle has that club name.
        var toggle = popup.GetComponentsInChildren<ClubSelectionToggle>().First(t => t.ClubInfo.ClubName == clubName);
        MainScene.Click(toggle.GetComponent<Button>());
        return popup;
    }

    [Fact]
    public void TheChosenClubIsOnTheNextShotAndCompareIsRefused()
    {
        ClubSelectionPopup popup = Choose("7i");
        Assert.Equal("7i", CGameManager.instance.GetCurrentClub().ClubName);
        // Choosing a club closes the popup and puts the club on the next shot.
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal("7i", Fly(45f, 16f, 7000f).ClubInfo.ClubName);

        OpenClubs();
        // Compare is enabled, but a click only opens the upgrade window and takes no club for
        // comparing.
        Button compare = Child<Button>(popup, "_compareButton");
        Assert.True(compare.interactable);
        MainScene.Click(compare);
        Assert.True(UIData.Singleton.UpgradeRequiredWindowData.Root.activeSelf);
        Assert.Equal(0, CGameManager.instance.UiHolder.ClubPopUpManager.ClubCompareIdx);
    }

    [Fact]
    public void ClubDataShowsTheLastShotAndDeletesIt()
    {
        ClubDataView view = CGameManager.instance.UiHolder.ClubDataView;
        // The block window covers the view until a club is chosen.
        Assert.True(Child<Transform>(view, "_blockWindow").gameObject.activeSelf);
        Choose("DR");
        Assert.False(Child<Transform>(view, "_blockWindow").gameObject.activeSelf);
        TFlightData shot = Fly(67.1f, 11f, 2700f);
        MainScene.Click(Child<Button>(CGameManager.instance.UiHolder, "ClubDataButton"));
        EngineHost.RunFor(2.5f);
        Assert.Equal(Mathf.RoundToInt(shot.carry).ToString(), Child<Text>(view, "_carry").text);
        // The total adds the rounded carry and the rounded roll rather than rounding their sum.
        // 150.4 and 10.4 show 160, not 161.
        Assert.Equal((Mathf.RoundToInt(shot.carry) + Mathf.RoundToInt(shot.roll)).ToString(), Child<Text>(view, "_total").text);

        Button delete = Child<Button>(view, "_deleteShotButton");
        Assert.True(delete.gameObject.activeSelf);
        MainScene.Click(delete);
        // Deleting removes the shot from storage, and the view drops back to 0.
        Assert.Equal(0, CFlightDataStorage.instance.ShotsCount);
        Assert.Equal("0", Child<Text>(view, "_carry").text);
    }

    [Fact]
    public void ASwingFromTheSensorReachesClubDataInDegreesAndMph()
    {
        ClubDataView view = CGameManager.instance.UiHolder.ClubDataView;
        MainScene.Click(Child<Button>(view, "_skyProButton"));
        var instructions = view.GetComponentInChildren<SkyProInstructionsView>();
        EngineHost.Step();
        // Clicking the slider starts the sensor service, which must be running and ready within
        // 0.05 s.
        Child<EventTrigger>(instructions, "_skyProSlider").OnPointerClick(new PointerEventData(null));
        EngineHost.RunFor(0.05f);
        Assert.True(SkyProBLEManager.IsRunning && SkyProBLEManager.IsReady);
        Assert.True(Child<Transform>(instructions, "_conectionIndicator").gameObject.activeSelf);

        Choose("7i");
        Fly(45f, 16f, 7000f);
        MainScene.Click(Child<Button>(CGameManager.instance.UiHolder, "ClubDataButton"));
        BLEInterface.Swing(new BLEValue { guid = "609a13a2-86bc-4f0d-8ed2-a152c2b73acb", val = -0.07f },
            new BLEValue { guid = "79DF503E-4D36-4B26-A70B-6CDF51B50816", val = 35f },
            new BLEValue { guid = "725E1740-FC83-11E7-8450-FEA9AA178066", val = 0.5f });
        EngineHost.RunFor(2.5f);

        TFlightData shot = CFlightDataStorage.instance.GetMostRecentFlight();
        // Radians and m/s become degrees and mph: -0.07 rad is -4.01 deg, 35 m/s is 78.29 mph, and
        // 0.5 rad shows as 28.6 dynamic loft.
        Assert.Equal(-4.01f, shot.attackAngle3p.Value, 2);
        Assert.Equal(78.29f, shot.clubHeadSpeed3p.Value, 2);
        // The angle shows as its size, with its direction in words.
        Assert.Equal("4.0", Child<Text>(view, "_angleOfAttackValue").text);
        Assert.Equal("DOWNWARD", Child<Text>(view, "_attackOfAngleStringValue").text);
        Assert.Equal("28.6", Child<Text>(view, "_dynamicLoftValue").text);
        Assert.Equal("78", Child<Text>(view, "_clubSpeed").text);
        Club.OptimalShotRanges ranges = Club.GetClubOptimalShotRanges(shot.ClubInfo.ClubId, shot.totalSpeedMPH);
        // The optimal range depends on the club and the ball speed and shows as whole numbers.
        Assert.Equal($"{ranges.MinLaunch:F0}-{ranges.MaxLaunch:F0}", Child<Text>(view, "_launchAngleOptimalRange").text);
        Assert.Equal((Color)new Color32(130, 183, 2, 255), Child<Image>(view, "_launchAngleBg").color);
        Assert.Equal((Color)new Color32(184, 45, 45, 255), Child<Image>(view, "_descentAngleBg").color);
        // Stopped so that the sensor does not run into the next test.
        SkyProBLEManager.StopService();
    }

    [Fact]
    public void TheEditPopupAppliesTheEditedClubAndKeepsABagClub()
    {
        // Both clubs are named 7i, but only the first is put in the bag.
        UserClub club = DataEntry.GetInstance<UserClub>(1), spare = DataEntry.GetInstance<UserClub>(2);
        club.ClubName = spare.ClubName = "7i";
        club.Brand = "Ping";
        club.Model = "i230";
        UserBag bag = DataEntry.GetInstance<UserBag>(1);
        bag.Clubs.Add(new UserClubInBag { Club = club, cellNum = 1 });
        MainScene.Click(Child<Button>(CGameManager.instance.UiHolder, "BagButton"));
        var popup = CGameManager.instance.UiHolder.GetComponentInChildren<EditClubPopupView>(true);

        popup.Show(club, bag);
        // A club in the bag cannot be deleted; the spare can.
        Assert.False(Child<Button>(popup, "_deleteClubButton").interactable);
        Assert.Equal("Ping", Child<Dropdown>(popup, "_clubBrandDropdown").captionText.text);
        Assert.Equal("7i", Child<Dropdown>(popup, "_clubNameDropdown").captionText.text);
        // Type appends, so the model becomes "i230 Tour".
        Child<InputField>(popup, "_clubModelInput").Type(" Tour");
        Dropdown brand = Child<Dropdown>(popup, "_clubBrandDropdown");
        // The last brand option needs a typed brand, and save stays off until one is typed.
        brand.Choose(brand.options.Count - 1);
        Assert.False(Child<Button>(popup, "_saveEditsButton").interactable);
        Child<InputField>(popup, "_clubBrandInput").Type("Acme");
        MainScene.Click(Child<Button>(popup, "_saveEditsButton"));
        // Saving writes the edits to the club and marks it dirty.
        Assert.Equal(("Acme", "i230 Tour", true), (club.Brand, club.Model, club.IsDirty));
        Assert.False(popup.gameObject.activeSelf);

        popup.Show(spare, bag);
        Assert.True(Child<Button>(popup, "_deleteClubButton").interactable);
    }
}
