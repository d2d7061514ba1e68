using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The user's bag, synced with the server stand-in when the user logs in.</summary>
public class BagSyncTests : AccountTest
{
    /// <summary>
    /// Session returned by AuthUser for "ann"; every server bag call in these tests goes through
    /// it.
    /// </summary>
    private readonly string _session;

    public BagSyncTests()
    {
        CreateAccount("ann", "ann@example.com");
        _session = new JSONObject(Server.Handle("AuthUser", new Dictionary<string, string>
            { ["username"] = "ann", ["hashedpw"] = LoginManager.CreatePasswordHash(Password) }))["data"]["session-guid"].str;
        // The bag as another device left it on the server.
        AddToServerBag("7i", "Ping", "i230", 1);
        AddToServerBag("DR", "Cobra", "Aerojet", 2);
        // The scene is built only after the server bag is seeded, so the first login already finds
        // two clubs to sync.
        BuildScene();
    }

    private void AddToServerBag(string club, string brand, string model, int slot)
    {
        // The server stores the club's type id, looked up from its short name, not the name
        // itself.
        Server.Handle("AddClubToBag", new Dictionary<string, string> { ["session"] = _session, ["type"] = Club.GetClubInfoByName(club).ClubId,
            ["slot"] = slot.ToString(), ["brand"] = brand, ["model"] = model });
    }

    private JSONObject ServerBag() => new JSONObject(Server.Handle("GetBag", new Dictionary<string, string> { ["session"] = _session }))["data"];

    /// <summary>Logs in from the login panel and waits for the bag synced at login.</summary>
    private UserBag LogIn()
    {
        LogIn("ann");
        // The bag arrives after login rather than during it, so poll until one exists before
        // reading index 0.
        Until(() => DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id).Any());
        return DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id)[0];
    }

    [Fact]
    public void TheServerBagReplacesTheLocalOneAtLogin()
    {
        UserBag bag = LogIn();
        Assert.Equal("My Bag", bag.BagName);
        // Clubs are ordered by cellNum here because the assertion should not depend on the order
        // the sync adds them in.
        Assert.Equal(new[] { "1 7i Ping i230", "2 DR Cobra Aerojet" },
            bag.Clubs.OrderBy(c => c.cellNum).Select(c => $"{c.cellNum} {c.Club.ClubName} {c.Club.Brand} {c.Club.Model}"));
        Assert.All(bag.Clubs, c => Assert.True(c.Club.IsSynchronized && !c.Club.IsDirty));
    }

    [Fact]
    public void ALocalChangeIsPushedAndReadBackFromTheServer()
    {
        UserBag bag = LogIn();
        UserClub wedge = DataEntry.GetInstance<UserClub>(DatabaseManager.GetAvailableId<UserClub>());
        wedge.User = bag.User;
        wedge.ClubName = "SW";
        wedge.ClubType = "Wedge";
        wedge.ClubTypeId = Club.GetClubInfoByName("SW").ClubId;
        wedge.Brand = "Titleist";
        wedge.Model = "SM10";
        wedge.LastModified = DateTime.Now;
        // Only a dirty club is pushed on the next sync, so the flag has to be set here and on the
        // bag.
        wedge.IsDirty = true;
        DatabaseManager.InsertOrUpdate(wedge);
        bag.Clubs.Add(new UserClubInBag { Club = wedge, cellNum = 3 });
        bag.IsDirty = true;
        DatabaseManager.Update(bag);

        // Logging out and in again is what starts the sync that pushes the wedge.
        Login.LogOut();
        LogIn();
        Until(() => wedge.IsSynchronized);
        // The entry keyed "2" comes after the two clubs seeded in the constructor.
        JSONObject pushed = ServerBag()["clubs"]["2"];
        Assert.Equal((wedge.ClubTypeId, "Titleist", "SM10", 3), (pushed["type"].str, pushed["alt_brand"].str, pushed["alt_model"].str, pushed["slot"].intgr));
        // The server's epoch reads four hours ahead of the local time, e.g. a club changed at
        // 10:00 here comes back as 14:00.
        Assert.Equal(TimeUtilities.GetDateTimeFromEposh(pushed["last_modified"].intgr) - TimeSpan.FromHours(4), wedge.LastModified);
        Assert.False(wedge.IsDirty);
    }

    [Fact]
    public void AClubMovedOnTheServerIntoATakenSlotIsUploadedOnce()
    {
        AddToServerBag("PW", "Cobra", "One", 15);
        UserBag bag = LogIn();
        UserClub driver = bag.Clubs.Single(c => c.cellNum == 2).Club;
        Until(() => DatabaseManager.GetUserClubs(bag.User.Id).Count == 3);
        Login.LogOut();
        // Another device moves the wedge into the iron's slot a second later; the driver is edited here.
        System.Threading.Thread.Sleep(1000);
        AddToServerBag("PW", "Cobra", "One", 1);
        driver.Model = "Aerojet LS";
        driver.LastModified = DateTime.Now;
        driver.IsDirty = true;
        DatabaseManager.Update(driver);

        LogIn();
        Until(() => !driver.IsDirty && driver.IsSynchronized);
        // The iron is moved into the wedge's old slot 15 on the server, while the local bag keeps
        // only slots 1 and 2.
        Assert.Equal(new[] { "1 PW", "2 DR", "15 7i" },
            ServerBag()["clubs"].list.Select(c => $"{c["slot"].intgr} {Club.GetClubInfoById(c["type"].str).ClubName}"));
        Assert.Equal(new[] { "1 PW", "2 DR" }, bag.Clubs.OrderBy(c => c.cellNum).Select(c => $"{c.cellNum} {c.Club.ClubName}"));
    }

    [Fact]
    public void AClubOfTheBagTabIsOnTheNextShot()
    {
        LogIn();
        // The main scene loaded anew once the user is in.
        EngineHost.Reset();
        MainScene.Build();
        ClubSelectionPopup popup = EquipmentTests.OpenClubs();
        EquipmentTests.Child<Toggle>(popup, "Tabs/_customBagToggle").OnPointerClick(null);
        Assert.True(popup.transform.Find("_customBagContent").gameObject.activeSelf);
        var driver = popup.GetComponentsInChildren<UserClubSelectionItem>().First(i => i.ClubInfo.ClubName == "DR");
        MainScene.Click(driver.ClubToggle.GetComponent<Button>());

        ClubInfo club = Fly(67.1f, 11f, 2700f).ClubInfo;
        Assert.Equal(("DR", "Cobra", "Aerojet"), (club.ClubName, club.ClubBrand, club.ClubModel));
        // A nonzero id shows the shot kept the user's own club and not a generic one.
        Assert.NotEqual(0, club.UserClubId);
    }
}
