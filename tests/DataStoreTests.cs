using System;
using System.IO;
using Data;
using DalviRelWrapper;
using Security;
using UnityEngine;
using Xunit;

public class DataStoreTests : AccountTest
{
    /// <summary>Makes and stores a user the way UserLoginProcess does from the server's GetInfo reply.</summary>
    protected static User LogInUser(string reply)
    {
        User user = DataEntry.DeserializeUserFromData(new JSONObject(reply), 0);
        user.DalviRelId = "dr-1";
        user.CustomerId = 0;
        // A reply without a status leaves Status at 0, which is turned into Guest before the user
        // is stored.
        if (user.Status == 0)
            user.SetUserStatus(User.UserStatus.Guest);
        user.Settings.IsLefty = user.Dexterity == "L";
        DatabaseManager.InsertOrUpdate(user);
        return user;
    }

    [Fact]
    public void GetInstanceGivesOneObjectPerTypeAndId()
    {
        // The same type and id give the same object within a run; another id gives another object.
        var user = DataEntry.GetInstance<User>(3);
        Assert.Same(user, DataEntry.GetInstance<User>(3));
        Assert.NotSame(user, DataEntry.GetInstance<User>(4));
        Assert.NotSame(DataEntry.GetInstance<Friend>(3), DataEntry.GetInstance<Friend>(4));
    }

    [Fact]
    public void UserFromTheServerIsStoredAndReadBackWithQuotesAndSemicolons()
    {
        // The nickname carries a quote, semicolons and a comment marker, and it must come back
        // from the store unchanged.
        var user = LogInUser("{\"customerid\":\"7\",\"username\":\"ann\",\"nickname\":\"Ann 'O; DROP TABLE User;--\",\"email\":\"a@b.c\",\"dexterity\":\"L\"}");
        user.Settings.IngameSettings.SelectedBag = 2;
        DatabaseManager.Update(user);
        // The next free id is one past the user's, so the insert took the user's id.
        Assert.Equal(user.Id + 1, DatabaseManager.GetAvailableId<User>());

        ReopenStore();
        var stored = DataEntry.GetInstance<User>(user.Id);
        // A different object after reopening shows that the values below are read from the store,
        // not from memory.
        Assert.NotSame(user, stored);
        Assert.Equal("Ann 'O; DROP TABLE User;--", stored.NickName);
        Assert.Equal(("ann", "a@b.c", "dr-1", (int)User.UserStatus.Guest), (stored.UserName, stored.Email, stored.DalviRelId, stored.Status));
        Assert.True(stored.Settings.IsLefty);
        Assert.Equal(2, stored.Settings.IngameSettings.SelectedBag);
    }

    [Fact]
    public void SettingsSentToTheServerComeBackAtTheNextLogin()
    {
        var user = LogInUser("{\"username\":\"bob\",\"nickname\":\"bob\",\"dexterity\":\"R\"}");
        user.Settings.IngameSettings.SelectedBag = 1;
        user.Action = "update";
        var record = DataEntry.SerializeToJson(user).ToString();

        // Another device: an empty store, and the reply carries the record as UserLoginProcess leaves it.
        Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", Path.Combine(DataDir, "other-device"));
        // The reply's nickname wins over the record's, while dexterity and the bag come from the
        // record.
        var reply = new JSONObject("{\"username\":\"bob\",\"nickname\":\"Bobby\"}");
        reply.SetField("dalvirel_app_settings", JSONObject.StringObject(record));
        var again = DataEntry.DeserializeUserFromData(reply, 0);

        Assert.Equal(("Bobby", "R", 1), (again.NickName, again.Dexterity, again.Settings.IngameSettings.SelectedBag));
        // An empty reply gives null rather than an empty user.
        Assert.Null(DataEntry.DeserializeUserFromData(new JSONObject("{}"), 0));
    }

    [Fact]
    public void ShotsOfTheSessionAreSavedToTheCurrentActivityAndADeleteIsKeptWhileAUserIsLoggedIn()
    {
        MainScene.Build();
        CreateAccount("cyril1", "cy@example.com");
        LoginManager.AuthenticateUser("cyril1", Password, false);
        Until(() => LoginManager.MasterUser != null && SessionAndActivityManager.Instance.CurrentActivity?.User == LoginManager.MasterUser);
        var session = SessionAndActivityManager.Instance.CurrentActivity;
        int deletes = 0;
        SessionAndActivityManager.Instance.OnShotWasDeleted += () => deletes++;

        TFlightData driver = Fly(67.1f, 11f, 2700f, 300f);
        // Shots go to the open sub-activity while it exists, and to its parent once it is closed.
        Activity sub = SessionAndActivityManager.Instance.CreateSubActivity();
        TFlightData wedge = Fly(40.2f, 28f, 9000f, -200f);
        Assert.Equal(wedge.esnShotId, SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity().Id);
        SessionAndActivityManager.Instance.CloseSubActivity();
        Assert.Equal(driver.esnShotId, SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity().Id);
        // Deleting raises OnShotWasDeleted once and keeps the shot, marked as deleted.
        CGameManager.instance.DeleteShot(driver);
        Assert.Equal(1, deletes);
        LoginManager.LogOut();
        // Once logged out, a shot takes no shot id, so nothing is stored for it.
        int nextShot = DatabaseManager.GetAvailableId<Shot>();
        Fly(50f, 20f, 5000f, 0f);
        Assert.Equal(nextShot, DatabaseManager.GetAvailableId<Shot>());

        ReopenStore();
        Activity stored = DataEntry.GetInstance<Activity>(session.Id);
        // The session activity has an end date later than its start once the user has logged out.
        Assert.True(stored.EndDate > stored.StartDate);
        Shot[] shots = stored.Shots;
        Shot wedgeShot = Assert.Single(DataEntry.GetInstance<Activity>(sub.Id).Shots);
        Assert.True(Assert.Single(shots).IsDeleted);
        Assert.False(wedgeShot.IsDeleted);
        // Device fields map to stored ones: carry to CarryDistance, totalSpeedMPH to BallSpeed and
        // launchAngle to VerticalLaunchAngle.
        foreach (var (flight, shot) in new[] { (driver, shots[0]), (wedge, wedgeShot) })
            Assert.Equal((flight.carry, flight.roll, flight.totalSpeedMPH, flight.launchAngle, flight.backSpin, flight.sideSpin),
                (shot.CarryDistance, shot.RollDistance, shot.BallSpeed, shot.VerticalLaunchAngle, shot.BackSpin, shot.SideSpin));
    }
}
