using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Profile colours, the hand at sign-up, the active player's shots, the bag view and the club popup, against the server stand-in.</summary>
public class AccountsAndClubsTests : AccountTest
{
    /// <summary>
    /// One session per account name for the whole test, so repeated server queries reuse a single
    /// login.
    /// </summary>
    private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

    /// <summary>
    /// Authenticates through AuthUser only the first time a name is asked for and caches the
    /// returned session guid. Later calls return the cached value.
    /// </summary>
    private string Session(string name) => _sessions.TryGetValue(name, out string session) ? session : _sessions[name] = new JSONObject(Server.Handle("AuthUser", new Dictionary<string, string>
        { ["username"] = name, ["hashedpw"] = LoginManager.CreatePasswordHash(Password) }))["data"]["session-guid"].str;

    /// <summary>
    /// The "data" object of GetInfo, read with that account's cached session.
    /// </summary>
    private JSONObject Info(string name) => new JSONObject(Server.Handle("GetInfo", new Dictionary<string, string> { ["session"] = Session(name) }))["data"];

    /// <summary>
    /// The clubs the server holds in that account's bag, read without going through the app.
    /// </summary>
    private JSONObject ServerClubs(string name) =>
        new JSONObject(Server.Handle("GetBag", new Dictionary<string, string> { ["session"] = Session(name) }))["data"]["clubs"];

    [Fact]
    public void AppliedColoursReachTheServerAndSurviveTheNextLogin()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        LogIn("golfer1");
        User friend = AddFriend("golfer2");
        Click(SceneButton("PlayersButton"));
        EngineHost.Step();
        var edit = Get<EditUserDialogView>(Users, "_editUserDialog");
        var picker = Get<ColorPickerView>(edit, "_colorPickerView");
        var chosen = new Dictionary<string, Color>();
        // The friend first, then the logged-in master user, so both profiles get a colour.
        foreach (User user in new[] { friend, LoginManager.MasterUser })
        {
            Click(Get<Button>(Get<Dictionary<User, UserListItem>>(Users, "_userItems")[user], "_editButton"));
            Click(Get<Button>(edit, "_selectColorButton"));
            // Takes the last usable swatch not already given to a user, so the two users always
            // end up with different colours.
            var colour = Get<List<ColorItemView>>(picker, "_colorItemList").Last(c => Get<Button>(c, "_button").interactable && !chosen.ContainsValue(c.ItemColor));
            Click(Get<Button>(colour, "_button"));
            Click(Get<Button>(picker, "_applyButton"));
            // Keyed by DalviRelId because the stored settings are looked up by that id.
            chosen[user.DalviRelId] = colour.ItemColor;
        }
        // The server stores each colour as its index in ProfileColors. For example, id "x" with
        // the swatch at index 5 is stored as "x":5.
        var palette = Resources.Load<ColorSettings>("Configs/ScriptableObjects/ColorSettings").ProfileColors;
        // Polled because the settings reach the server after the apply, not during the click.
        Until(() => Info("golfer1")["dalvirel_app_settings"]?.ToString() is string stored &&
                    chosen.All(c => stored.Contains($"\"{c.Key}\":{palette.IndexOf(c.Value)}")));

        Click(SceneButton("LogOutButton"));
        // A failed login with the wrong password must leave nobody logged in before golfer1 logs
        // back in.
        Submit("golfer2", "wrong");
        var feedback = Get<Text>(Login, "_userFeedback");
        Until(() => feedback.gameObject.activeSelf);
        Assert.Equal("Username or Password was not authenticated.", feedback.text);
        Assert.False(LoginManager.IsUserLoggedIn);
        LogIn("golfer1");
        // After the new login, the colours come back keyed by the same ids.
        Assert.All(chosen, c => Assert.Equal(c.Value, LoginManager.MasterUser.Settings.GetUserColor(c.Key)));
    }

    [Fact]
    public void ALeftHandedSignUpMakesALeftHandedAccount()
    {
        BuildScene();
        var (one, two, three) = (Registration._regScreen1, Registration._regScreen2, Registration._regScreen3);
        Click(SceneButton("RegisterButton", Login));
        one.FirstName.text = "Ann";
        one.LastName.text = "Lee";
        one.Email.text = "ann@example.com";
        // Both toggles are set in one assignment; the left hand is what the asserts check.
        one.Female.isOn = one.LeftHandToggle.isOn = true;
        Click(Get<Button>(one, "_continueBtn"));
        Until(() => two.gameObject.activeSelf);
        two.Address1.text = "1 Tee Road";
        two.City.text = "Springfield";
        // Options are picked by their shown text, so the test does not depend on list order.
        two.Country.value = two.Country.options.FindIndex(o => o.text == "United States");
        two.State.value = two.State.options.FindIndex(o => o.text == "Ohio");
        two.Zip.text = "45500";
        Click(Get<Button>(two, "_continueBtn"));
        three.ProfileNameInput.text = "golfer1";
        three.RegistrationPassword.text = three.RegistrationPasswordRetype.text = Password;
        three.TOS.isOn = true;
        Click(Get<Button>(three, "_continueBtn"));
        // Sign-up is finished once the registration panel has hidden itself.
        Until(() => !Registration.GetComponent<ShowHideAnimationHelper>().IsShowed);

        // The left hand must show up in three places: the server record, the local user and the
        // app's handedness.
        Assert.Equal("L", Info("golfer1")["dexterity"].str);
        Assert.Equal("L", LoginManager.MasterUser.Dexterity);
        Assert.True(ApplicationDataManager.instance.GetPlayerHandednessIsLefty());
    }

    [Fact]
    public void ShotsAfterSwitchingPlayerAreStoredUnderThatPlayersActivity()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        LogIn("golfer1");
        User friend = AddFriend("golfer2");
        // Profile item 1 is the friend's, as the next assert checks.
        Click(Get<Button>(Get<List<ProfileItemView>>(Profiles, "_currentProfiles")[1], "_profileButton"));
        Assert.Same(friend, LoginManager.CurrentUserData);

        TFlightData flight = Fly(45f, 16f, 7000f);
        // The shot found by the flight's esnShotId must belong to an activity of the friend, not
        // of the logged-in user.
        Assert.Same(friend, DataEntry.GetInstance<Shot>(flight.esnShotId).Activity.User);
    }

    [Fact]
    public void AFriendsClubWithNoBagYetIsPushedWhenTheFriendIsChosen()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        LogIn("golfer1");
        // Waits for the master user's bag first, so the only bag still missing is the friend's.
        Until(() => DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id).Any());
        User friend = AddFriend("golfer2");
        // A club of the friend's on this device, with no bag of theirs stored yet.
        UserClub wedge = DataEntry.GetInstance<UserClub>(DatabaseManager.GetAvailableId<UserClub>());
        wedge.User = friend;
        wedge.ClubName = "SW";
        wedge.ClubType = "Wedge";
        wedge.ClubTypeId = Club.GetClubInfoByName("SW").ClubId;
        wedge.Brand = "Titleist";
        wedge.Model = "SM10";
        wedge.LastModified = System.DateTime.Now;
        // Marked dirty so that choosing the friend pushes it; the test then waits for
        // IsSynchronized.
        wedge.IsDirty = true;
        DatabaseManager.InsertOrUpdate(wedge);

        Click(Get<Button>(Get<List<ProfileItemView>>(Profiles, "_currentProfiles")[1], "_profileButton"));
        Until(() => wedge.IsSynchronized);
        // Exactly one club reaches the server, and its brand and model arrive as alt_brand and
        // alt_model.
        Assert.Equal("Titleist SM10", ServerClubs("golfer2").list.Select(c => $"{c["alt_brand"].str} {c["alt_model"].str}").Single());
        // Pushing the club also leaves exactly one local bag for the friend.
        Assert.Same(friend, DatabaseManager.GetUserBags(friend.Id).Single().User);
    }

    [Fact]
    public void AClubEditedInTheBagViewStaysOneClubAndAClubOutOfTheBagIsDeleted()
    {
        CreateAccount("ann", "ann@example.com");
        string session = Session("ann");
        foreach (var (club, make, slot) in new[] { ("7i", "Ping", 1), ("PW", "Cobra", 15) })
            Server.Handle("AddClubToBag", new Dictionary<string, string> { ["session"] = session, ["type"] = Club.GetClubInfoByName(club).ClubId,
                ["slot"] = slot.ToString(), ["brand"] = make, ["model"] = "One" });
        BuildScene();
        LogIn("ann");
        int user = LoginManager.CurrentUserData.Id;
        // The wait expects two stored clubs but a bag holding only one. The slot-15 PW is the club
        // out of the bag.
        Until(() => DatabaseManager.GetUserBags(user).Any(b => b.Clubs.Count == 1) && DatabaseManager.GetUserClubs(user).Count == 2);

        GameUIHolder holder = CGameManager.instance.UiHolder;
        Click(holder.transform.Find("BagButton").GetComponent<Button>());
        var view = holder.GetComponentInChildren<ClubBagView>();
        var popup = view.GetComponentInChildren<EditClubPopupView>(true);
        // Finds the list entry by its shown name. Single makes a duplicated entry fail the test.
        Button Item(string name) => view.GetComponentsInChildren<ClubStatItemView>().Single(i => Get<Text>(i, "_clubName").text == name).GetComponent<Button>();
        Click(Item("7i"));
        Assert.True(popup.gameObject.activeSelf);
        Dropdown brand = Get<Dropdown>(popup, "_clubBrandDropdown");
        brand.value = brand.options.FindIndex(o => o.text == "Titleist");
        Get<InputField>(popup, "_clubModelInput").text = "T100";
        Click(Get<Button>(popup, "_saveEditsButton"));
        UserClub iron = DatabaseManager.GetUserClubs(user).Single(c => c.ClubName == "7i");

        // The delete comes while the edit's push awaits its reply, and survives that sync.
        Until(() => !iron.IsSynchronized);
        Click(Item("PW"));
        Click(Get<Button>(popup, "_deleteClubButton"));
        // Waits for both the delete on the server and the end of the edit's sync.
        Until(() => ServerClubs("ann").list.Count == 1 && iron.IsSynchronized);
        // Still one club, in slot 1, with the new brand and model. The edit updated the club
        // rather than adding one.
        Assert.Equal("Titleist T100 1", ServerClubs("ann").list.Select(c => $"{c["alt_brand"].str} {c["alt_model"].str} {c["slot"].intgr}").Single());
        Assert.Equal("7i Titleist T100", DatabaseManager.GetUserClubs(user).Select(c => $"{c.ClubName} {c.Brand} {c.Model}").Single());
        Assert.Single(view.GetComponentsInChildren<ClubStatItemView>());
    }

    [Fact]
    public void AfterALoginTheBagTabListsTheBagAndAClubFiresOnce()
    {
        CreateAccount("ann", "ann@example.com");
        Server.Handle("AddClubToBag", new Dictionary<string, string> { ["session"] = Session("ann"), ["type"] = Club.GetClubInfoByName("DR").ClubId,
            ["slot"] = "1", ["brand"] = "Cobra", ["model"] = "Aerojet" });
        BuildScene();
        ClubSelectionPopup popup = EquipmentTests.OpenClubs();
        var bagTab = EquipmentTests.Child<Toggle>(popup, "Tabs/_customBagToggle");
        // Before login there is no bag, so the bag tab is disabled.
        Assert.False(bagTab.interactable);
        popup.Show(false);

        LogIn("ann");
        Until(() => DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id).Any(b => b.Clubs.Count == 1));
        EquipmentTests.OpenClubs();
        popup.Show(false);
        EquipmentTests.OpenClubs();
        Assert.True(bagTab.interactable);
        bagTab.isOn = true;
        var driver = popup.GetComponentsInChildren<UserClubSelectionItem>().Single();
        Assert.Equal(("DR", "Cobra"), (driver.ClubInfo.ClubName, driver.ClubInfo.ClubBrand));
        int selected = 0;
        // Counts selection events, so a click that fires twice fails the test.
        popup.OnClubSelectedEvent += _ => selected++;
        Click(driver.ClubToggle.GetComponent<Button>());
        Assert.Equal(1, selected);
    }

    [Fact]
    public void ACompareSlotShowsTheLocalizedClubNameAndItsNumber()
    {
        BuildScene();
        ClubSelectionPopup popup = EquipmentTests.OpenClubs();
        var slot = Get<ClubSelectionToggle[]>(popup, "_clubCompareToggles")[0];
        var club = new ClubInfo(Club.GetClubInfoByName("DR")) { ClubName = "DR#2" };
        // The compare slot shows the localized name and number: "DR#2" with 2 shows as "Driver#2".
        slot.EnableCompareButton(true, club, 2);
        Assert.Equal("Driver#2", Get<Text>(slot, "_clubName").text);
    }
}
