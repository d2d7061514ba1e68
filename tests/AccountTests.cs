using System.Collections.Generic;
using System.Linq;
using Data;
using DalviRelWrapper.DalviRelSW;
using Security;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The account jobs, each from its view, against the server stand-in.</summary>
public class AccountTests : AccountTest
{
    [Fact]
    public void AnAccountRegisteredOnTheThreeScreensLogsInAndIsRememberedAtTheNextStart()
    {
        CreateAccount("bo", "bo@example.com");
        BuildScene();
        var (one, two, three) = (Registration._regScreen1, Registration._regScreen2, Registration._regScreen3);
        Click(SceneButton("RegisterButton", Login));
        Assert.True(one.gameObject.activeSelf);

        one.FirstName.text = "Ann";
        one.LastName.text = "Lee Smith";
        one.Email.text = "ann@example";
        one.Female.isOn = one.RightHandToggle.isOn = true;
        Click(Get<Button>(one, "_continueBtn"));
        // An address with no dot after the @ must fail the e-mail check before any request is
        // sent.
        Assert.True(Get<GameObject>(one, "_emailError").activeSelf);
        one.Email.text = "ann@example.com";
        // A first name of only spaces counts as empty, and fixing the e-mail must clear its
        // earlier error.
        one.FirstName.text = " ";
        Click(Get<Button>(one, "_continueBtn"));
        Assert.True(Get<GameObject>(one, "_fNameError").activeSelf);
        Assert.False(Get<GameObject>(one, "_emailError").activeSelf);
        one.FirstName.text = "Ann";
        one.Email.text = "bo@example.com";
        Click(Get<Button>(one, "_continueBtn"));
        Until(() => Registration.EmailIsNotUniquePopup.activeSelf);
        Click(SceneButton("CloseButton", Registration.EmailIsNotUniquePopup.transform));
        Assert.False(Registration.EmailIsNotUniquePopup.activeSelf);
        one.Email.text = "ann@example.com";
        Click(Get<Button>(one, "_continueBtn"));
        // Screen two is reached only once the country list holds more than one entry, so wait for
        // it to fill before choosing.
        Until(() => two.Country.options.Count > 1);

        two.Address1.text = "1 Tee Road";
        two.City.text = "Springfield";
        two.Country.value = two.Country.options.FindIndex(o => o.text == "United States");
        // Choosing the United States with no state or zip must stop on the zip error.
        Click(Get<Button>(two, "_continueBtn"));
        Assert.True(Get<GameObject>(two, "ZipError").activeSelf);
        two.State.value = two.State.options.FindIndex(o => o.text == "Ohio");
        two.Zip.text = "45500";
        // Switching to Canada and back must keep the state and zip already entered, or the next
        // continue would not reach screen three.
        two.Country.value = two.Country.options.FindIndex(o => o.text == "Canada");
        two.Country.value = two.Country.options.FindIndex(o => o.text == "United States");
        Click(Get<Button>(two, "_continueBtn"));
        Assert.True(three.gameObject.activeSelf);
        var pager = three.GetComponentInChildren<PageControl>();
        // Reaching screen three should light only the first page indicator.
        Assert.Equal((Color.white, Color.gray), (Get<Image>(pager, "_firstPageIndicator").color, Get<Image>(pager, "_secondPageIndicator").color));

        three.ProfileNameInput.text = "golfer1";
        three.RegistrationPassword.text = three.RegistrationPasswordRetype.text = Password;
        Click(Get<Button>(three, "_continueBtn"));
        // Continuing without accepting the terms waits for the terms toggle to become usable
        // again, then shows the terms error and logs nobody in.
        Until(() => three.TOS.interactable);
        Assert.True(Get<GameObject>(three, "_TOSError").activeSelf);
        Assert.False(LoginManager.IsUserLoggedIn);
        three.TOS.isOn = true;
        Click(Get<Button>(three, "_continueBtn"));
        Until(() => !Registration.GetComponent<ShowHideAnimationHelper>().IsShowed);
        // The nickname comes from the profile name rather than the first name, the last name keeps
        // its inner space, and the female toggle gives gender "F".
        Assert.Equal(("golfer1", "Lee Smith", "F"), (LoginManager.MasterUser.NickName, LoginManager.MasterUser.LastName, LoginManager.MasterUser.Gender));

        Click(SceneButton("LogOutButton"));
        Submit("ann@example.com", "wrong");
        var feedback = Get<Text>(Login, "_userFeedback");
        Until(() => feedback.gameObject.activeSelf);
        Assert.Equal("Username or Password was not authenticated.", feedback.text);
        Assert.False(LoginManager.IsUserLoggedIn);
        Submit("ann@example.com", Password, remember: true);
        // Remember must store the session under the profile name, equal to the live token, so the
        // restart below logs in without the form.
        Until(() => LoginManager.IsUserLoggedIn && StoredSession("golfer1") == LoginManager.TokenSelviZo360);

        StartApp();
        BuildScene();
        Until(() => LoginManager.IsUserLoggedIn);
        Assert.Equal("golfer1", LoginManager.MasterUser.NickName);
        // An automatic login keeps the login screen hidden.
        Assert.False(Login.GetComponent<ShowHideAnimationHelper>().IsShowed);
    }

    [Fact]
    public void APasswordResetFromTheAddPlayerDialogIsRecordedByTheServer()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        LogIn("golfer1");
        Click(Get<Button>(Profiles, "_addUserButton"));
        // Advance one frame so the add-player dialog is up before its forgot-password button is
        // clicked.
        EngineHost.Step();
        Click(Get<Button>(Get<AddUserDialogView>(Users, "_addUserDialog"), "_forgotPasswordButton"));
        var forgot = Registration._forgot_screen1;
        forgot.ResetPasswordEmail.text = "nobody@example.com";
        Click(SceneButton("ResetButton", forgot));
        var error = Get<Text>(forgot, "_errorLabel");
        Until(() => error.gameObject.activeSelf);
        Assert.Equal("No account is registered with this e-mail.", error.text);

        forgot.ResetPasswordEmail.text = "bo@example.com";
        Click(SceneButton("ResetButton", forgot));
        Until(() => Registration._forgot_screen2.gameObject.activeSelf);
        Assert.Equal("bo@example.com", Registration._forgot_screen2.PasswordSentLabel.text);
        Assert.Equal("golfer2", Assert.Single(Server.ResetRequests).UserName);
        Click(Registration.ExitBtn.GetComponent<Button>());
        Assert.False(Registration.GetComponent<ShowHideAnimationHelper>().IsShowed || Registration._forgot_screen2.gameObject.activeSelf);
    }

    [Fact]
    public void AFriendIsAddedMadeActiveRenamedColouredLoggedOutAndDeleted()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        CreateAccount("golfer3", "cy@example.com");
        BuildScene();
        LogIn("golfer1");
        User master = LoginManager.MasterUser;

        User friend = AddFriend("golfer2");
        var cards = Get<List<ProfileItemView>>(Profiles, "_currentProfiles");
        // The master's card comes first and the friend's card follows it.
        Assert.Equal(new[] { "golfer1", "golfer2" }, cards.Select(c => c.User.NickName));

        Click(Get<Button>(cards[1], "_profileButton"));
        Assert.Same(friend, LoginManager.CurrentUserData);
        Assert.True(Get<GameObject>(cards[1], "_activeLabel").activeSelf);
        Assert.False(Get<GameObject>(cards[0], "_activeLabel").activeSelf);
        // The active card is marked by its label and a different border colour.
        Assert.NotEqual(Get<Image>(cards[0], "_borderImage").color, Get<Image>(cards[1], "_borderImage").color);
        EngineHost.RunFor(1f);
        // One second after the friend becomes active, the master's card and the add button are
        // hidden.
        Assert.False(cards[0].gameObject.activeInHierarchy || Get<Button>(Profiles, "_addUserButton").isActiveAndEnabled);

        Click(SceneButton("PlayersButton"));
        EngineHost.Step();
        var item = Get<Dictionary<User, UserListItem>>(Users, "_userItems")[friend];
        var edit = Get<EditUserDialogView>(Users, "_editUserDialog");
        Click(Get<Button>(item, "_editButton"));
        var masterItem = Get<Dictionary<User, UserListItem>>(Users, "_userItems")[master];
        // Only the item being edited switches to its end-edit state; the master's item stays as it
        // was.
        Assert.Equal((false, true), (Get<GameObject>(item, "_beginEditObject").activeSelf, Get<GameObject>(item, "_endEditObject").activeSelf));
        Assert.Equal((true, false), (Get<GameObject>(masterItem, "_beginEditObject").activeSelf, Get<GameObject>(masterItem, "_endEditObject").activeSelf));
        Click(Get<Button>(edit, "_editButton"));
        var rename = Get<EditProfileNameView>(edit, "_editProfileNameView");
        Get<InputField>(rename, "_newProfileNameInputField").text = "golfer3";
        Get<InputField>(rename, "_passwordProfileNameInputField").text = Password;
        Click(Get<Button>(rename, "_saveChangesButton"));
        var renameError = Get<Text>(rename, "_errorText");
        // The rename answer arrives later, so wait for any error text before checking it.
        Until(() => renameError.text != "");
        // golfer3 belongs to another account, so the rename must be refused.
        Assert.Equal("This profile name is already taken.", renameError.text);
        Get<InputField>(rename, "_newProfileNameInputField").text = "golfer22";
        Click(Get<Button>(rename, "_saveChangesButton"));
        Until(() => friend.NickName == "golfer22");
        // The player list shows names in upper case.
        Assert.Equal("GOLFER22", Get<Text>(item, "_userName").text);
        Assert.False(rename.gameObject.activeSelf);

        Click(Get<Button>(edit, "_selectColorButton"));
        var picker = Get<ColorPickerView>(edit, "_colorPickerView");
        // Pick a colour that can be chosen and differs from the current one, so applying it is a
        // visible change.
        var colour = Get<List<ColorItemView>>(picker, "_colorItemList").First(c => Get<Button>(c, "_button").interactable && c.ItemColor != ImageColor(item));
        Click(Get<Button>(colour, "_button"));
        Click(Get<Button>(picker, "_applyButton"));
        Assert.Equal(colour.ItemColor, ImageColor(item));
        // The player list item and the profile card must show the same colour.
        Assert.Equal(colour.ItemColor, ImageColor(cards[1]));

        var logOut = Get<Button>(edit, "_logOutButton");
        Assert.True(logOut.gameObject.activeSelf);
        Click(logOut);
        // Logging a friend out clears both the live token and the stored session, and hands
        // control back to the master.
        Assert.Empty(LoginManager.GetUserToken("golfer22"));
        Assert.Empty(StoredSession("golfer22"));
        Assert.Same(master, LoginManager.CurrentUserData);

        Click(Get<Button>(item, "_editButton"));
        Click(Get<Button>(edit, "_deleteUserButton"));
        Click(Get<Button>(Get<DeleteUserView>(Users, "_deleteUserView"), "_yesButton"));
        Until(() => FriendManager.FriendList.Count == 0);
        // The server must no longer list the friend for the master either.
        Assert.Contains("\"friends\":[]", Server.Handle("GetFriends", new Dictionary<string, string> { ["session"] = LoginManager.GetUserToken("golfer1") }));

        Click(SceneButton("LogOutButton"));
        Assert.False(LoginManager.IsUserLoggedIn);
        Assert.Null(LoginManager.MasterUser);
        Assert.True(Login.GetComponent<ShowHideAnimationHelper>().IsShowed);
    }

    [Fact]
    public void APlayerAlreadyLoggedInByEMailIsNotLoggedInASecondTime()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        Submit("Ann@Example.com", Password);
        // A login by e-mail asks for a profile name; the sign-in address is matched regardless of
        // letter case.
        Until(() => Object.FindObjectOfType<CreateProfileNameView>() != null);
        var profileName = Object.FindObjectOfType<CreateProfileNameView>();
        var nameInput = Get<InputField>(profileName, "_profileNameInputField");
        nameInput.text = "golfer2";
        Click(Get<Button>(profileName, "_saveButton"));
        Until(() => Get<Text>(profileName, "_errorText").text != "");
        // golfer2 belongs to the other account, so the name is refused and the field turns red.
        Assert.Equal(Color.red, nameInput.colors.normalColor);
        nameInput.text = "golfer1";
        Click(Get<Button>(profileName, "_saveButton"));

        Click(Get<Button>(Profiles, "_addUserButton"));
        var add = Get<AddUserDialogView>(Users, "_addUserDialog");
        EngineHost.Step();
        Get<InputField>(add, "_nameInputField").text = "ann@example.com";
        Click(Get<Button>(add, "_loginButton"));
        // Logging in without a password only marks the password field red.
        Assert.Equal(Color.red, Get<InputField>(add, "_passwordInputField").colors.normalColor);
        Get<InputField>(add, "_passwordInputField").text = Password;
        Click(Get<Button>(add, "_loginButton"));
        EngineHost.RunFor(1f);
        // The e-mail already logged in as master cannot be added again as a player.
        Assert.Equal("GetUserInfoError ann@example.com already authentificated", Get<Text>(add, "_errorText").text);
        Assert.Empty(FriendManager.FriendList);
    }

    [Fact]
    public void TheDeviceIsRegisteredFromTheEvaluationPeriodWindow()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        var window = UIData.Singleton.EvaluationPeriodWindowData;
        var license = new MMSLicense { Header = "EVALUATION PERIOD", Body = "Not validated", ValidationResult = MMSLicenseValidationResult.NotValid };
        window.Show(license, 0f);
        Click(window.Ui.RegisterDeviceButton);
        // Registering a device needs a logged-in user.
        Assert.Equal("Please, log in first", window.Ui.WarningText.text);

        LogIn("golfer1");
        Click(window.Ui.RegisterDeviceButton);
        Until(() => window.Ui.WarningText.text == "Device ESN does not match our records. Please try again.");
        // The device is accepted only once the server knows its ESN.
        Server.AddKnownEsn(SecurityWrapperService.Instance.Esn);
        Click(window.Ui.RegisterDeviceButton);
        Until(() => !window.Ui.Root.activeSelf);
        Assert.Equal((int)User.UserStatus.DeviceOwner, LoginManager.CurrentUserData.Status);

        window.Show(license, 0f);
        Click(window.Ui.RegisterDeviceButton);
        Until(() => window.Ui.WarningText.text == "This device is already registered to the user logged in.");
        Click(SceneButton("LogOutButton"));
        LogIn("golfer2");
        Click(window.Ui.RegisterDeviceButton);
        Until(() => window.Ui.WarningText.text == "This device is already registered to a different user.");
        // A failed registration leaves the other user a guest.
        Assert.Equal((int)User.UserStatus.Guest, LoginManager.CurrentUserData.Status);
    }

    [Fact]
    public void WithTheServerDownTheRememberedUserLogsInOfflineAndACallReportsTheConnectionError()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        BuildScene();
        LogIn("golfer1", remember: true);
        // Wait until the session is stored, since the offline start below depends on it.
        Until(() => StoredSession("golfer1") == LoginManager.TokenSelviZo360);
        AddFriend("golfer2");
        // Kept so the restored friend session can be compared after the server stops.
        string friendSession = StoredSession("golfer2");
        Server.Stop();

        StartApp();
        BuildScene();
        Until(() => LoginManager.IsUserLoggedIn);
        Assert.False(LoginManager.IsInternetAvailable);
        Assert.Equal("golfer1", LoginManager.MasterUser.NickName);
        // Offline, the friend and their token are restored from the stored session.
        Until(() => FriendManager.FriendList.Count == 1 && LoginManager.GetUserToken("golfer2") != "");
        Assert.Equal(friendSession, LoginManager.GetUserToken("golfer2"));
        Assert.Equal(friendSession, StoredSession("golfer2"));

        var window = UIData.Singleton.EvaluationPeriodWindowData;
        // The validation result is left at its default.
        window.Show(new MMSLicense { Header = "EVALUATION PERIOD", Body = "Not validated" }, 0f);
        Click(window.Ui.RegisterDeviceButton);
        Until(() => window.Ui.WarningText.text == "Communication error has occurred.  Please check your connection and try again.");

        Click(SceneButton("LogOutButton"));
        // Offline, only a user known on this machine may log in, and the password is still
        // checked.
        Submit("golfer9", Password);
        var feedback = Get<Text>(Login, "_userFeedback");
        Until(() => feedback.gameObject.activeSelf);
        Assert.Equal("Account Username does not Match current Machine Username.", feedback.text);
        Submit("golfer2", "wrong");
        Until(() => feedback.text == "Username or Password was not authenticated.");
        Assert.False(LoginManager.IsUserLoggedIn);
        Submit("golfer2", Password);
        Until(() => LoginManager.IsUserLoggedIn);
        Assert.Equal("golfer2", LoginManager.MasterUser.NickName);
    }

    [Fact]
    public void AFriendsPasswordSentTwiceFromTheirCardLogsTheFriendIn()
    {
        CreateAccount("golfer1", "ann@example.com");
        CreateAccount("golfer2", "bo@example.com");
        string Session(string name) => new JSONObject(Server.Handle("AuthUser", new Dictionary<string, string>
            { ["username"] = name, ["hashedpw"] = LoginManager.CreatePasswordHash(Password) }))["data"]["session-guid"].str;
        // The friendship is made on the server before the scene is built, so it arrives with the
        // login.
        Server.Handle("AddFriend", new Dictionary<string, string> { ["session"] = Session("golfer1"), ["friendsessionid"] = Session("golfer2") });
        BuildScene();
        LogIn("golfer1");
        var cards = Get<List<ProfileItemView>>(Profiles, "_currentProfiles");
        Until(() => cards.Count == 2 && cards[1].gameObject.activeInHierarchy);

        Click(Get<Button>(cards[1], "_profileButton"));
        var prompt = Get<EnterPasswordView>(Profiles, "_enterPasswordView");
        Get<InputField>(prompt, "_passwordInputField").text = Password;
        Click(Get<Button>(prompt, "_loginButton"));
        // Sending the password twice must still end with the friend logged in and holding a token.
        Click(Get<Button>(prompt, "_loginButton"));
        Until(() => LoginManager.CurrentUserData.NickName == "golfer2");
        EngineHost.RunFor(1f);
        Assert.NotEmpty(LoginManager.GetUserToken("golfer2"));
    }
}
