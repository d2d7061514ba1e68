using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Data;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests against the server stand-in, started in-process and named by the GOLF_SERVER_URL setting.
/// An exception the engine logs (a handler that threw) fails the test.
/// </summary>
public abstract class AccountTest : EngineTest
{
    protected const string Password = "secret1";
    protected readonly Server.StandInServer Server = new Server.StandInServer();
    protected RegistrationView Registration;
    protected LoginScreenView Login;
    protected ProfileSelectionView Profiles;
    protected UserListView Users;
    private readonly List<string> _exceptions = new List<string>();

    protected AccountTest()
    {
        Server.Start(0);
        Environment.SetEnvironmentVariable("GOLF_SERVER_URL", Server.BaseUrl);
        Debug.logMessageReceived += OnLog;
        StartApp();
    }

    public override void Dispose()
    {
        Debug.logMessageReceived -= OnLog;
        StartApp();
        Server.Dispose();
        Environment.SetEnvironmentVariable("GOLF_SERVER_URL", null);
        base.Dispose();
        Assert.Empty(_exceptions);
    }

    private void OnLog(string message, string stack, LogType type)
    {
        // An export's missing file browser is caught and logged, not thrown.
        if (type == LogType.Exception && !message.StartsWith(typeof(System.ComponentModel.Win32Exception).FullName))
            _exceptions.Add(message);
    }

    /// <summary>A new start of the app: an empty scene, the account managers' statics as a new process has them, the store read from its file.</summary>
    protected unsafe void StartApp()
    {
        EngineHost.Reset();
        RuntimeHelpers.RunClassConstructor(typeof(LoginManager).TypeHandle);
        ((delegate*<void>)typeof(LoginManager).TypeInitializer.MethodHandle.GetFunctionPointer())();
        FriendManager.ResetFriendManager();
        typeof(LoginManager).Assembly.GetType("EquipmentSyncManager").GetMethod("Reset").Invoke(null, null);
        ReopenStore();
    }

    /// <summary>Closes the store file and opens it again, so entries are read from the file.</summary>
    protected void ReopenStore()
    {
        Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", Path.Combine(DataDir, "elsewhere"));
        DatabaseManager.GetAvailableId<User>();
        Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", DataDir);
    }

    /// <summary>The session token stored in the store's file for the nickname, as the next start reads it.</summary>
    protected string StoredSession(string nickName)
    {
        using (var db = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "database.db") + ";Pooling=False"))
        using (var command = db.CreateCommand())
        {
            db.Open();
            command.CommandText = "SELECT sessionToken FROM User WHERE nickName = $n";
            command.Parameters.AddWithValue("$n", nickName);
            return command.ExecuteScalar() as string;
        }
    }

    /// <summary>An account made on the server, as another device would have made it.</summary>
    protected void CreateAccount(string nickName, string email)
    {
        string reply = Server.Handle("CreateAccount", new Dictionary<string, string>
        {
            ["username"] = nickName, ["nickname"] = nickName, ["email"] = email,
            ["hashed_pw"] = LoginManager.CreatePasswordHash(Password), ["dexterity"] = "R"
        });
        Assert.Contains("\"success\":true", reply);
    }

    /// <summary>The main scene as the start builds it, and its account windows.</summary>
    protected void BuildScene()
    {
        MainScene.Build();
        Registration = UnityEngine.Object.FindObjectOfType<RegistrationView>();
        Login = UnityEngine.Object.FindObjectOfType<LoginScreenView>();
        Profiles = UnityEngine.Object.FindObjectOfType<ProfileSelectionView>();
        Users = UnityEngine.Object.FindObjectOfType<UserListView>();
    }

    /// <summary>A button the scene holds on the view, or on the main canvas.</summary>
    protected static Button SceneButton(string name, Component view = null) =>
        (view ?? CGameManager.instance.UiHolder).transform.Find(name).GetComponent<Button>();

    /// <summary>Types the name and password into the login panel and submits them.</summary>
    protected void Submit(string name, string password, bool remember = false)
    {
        Get<InputField>(Login, "_usernameInput").text = name;
        Get<InputField>(Login, "_passwordInput").text = password;
        Get<Toggle>(Login, "_rememberMeToggle").isOn = remember;
        Click(SceneButton("LogInButton", Login));
    }

    protected void LogIn(string name, bool remember = false)
    {
        Submit(name, Password, remember);
        Until(() => LoginManager.IsUserLoggedIn && !Get<GameObject>(Login, "_loadingScreen").activeSelf);
    }

    /// <summary>Logs the friend in from the profiles' add button, remembered.</summary>
    protected User AddFriend(string name)
    {
        Click(Get<Button>(Profiles, "_addUserButton"));
        var add = Get<AddUserDialogView>(Users, "_addUserDialog");
        EngineHost.Step();
        Get<InputField>(add, "_nameInputField").text = name;
        Get<InputField>(add, "_passwordInputField").text = Password;
        Get<Toggle>(add, "_rememberPasswordToggle").isOn = true;
        Click(Get<Button>(add, "_loginButton"));
        Until(() => FriendManager.FriendList.Count == 1);
        return FriendManager.FriendList[0];
    }

    protected static void Until(Func<bool> condition) => Assert.True(EngineHost.RunUntil(condition));

    protected static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

    protected static Color ImageColor(Component item) => Get<List<Image>>(Get<ProfileImageView>(item, "_profileImageView"), "_coloredImages")[0].color;

    protected static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    protected static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    private static FieldInfo Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
