/*
 * Acts as the static front end for sign-in, wrapping one LoginManagerSelviZo360 instance,
 * forwarding account calls to it and turning its auth callbacks into public events. A delegate
 * registered with the Scheduler repeatedly refreshes IsInternetAvailable. When a name is stored
 * under the RememberMe key and nobody is logged in, that delegate starts a session login. A master
 * login completes first; friends synced by FriendManager who are marked as remembered are then
 * logged in quietly, and the last active one is switched to. Remember-me and last-active-user
 * state live in PlayerPrefs keys built from a fixed prefix plus a nickname.
 */
using System;
using System.Collections.Generic;
using com.mordritch.SAJ;
using Data;
using UnityEngine;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public static class LoginManager
{
	/// <summary>
	/// Appended to every password before hashing in CreatePasswordHash, so changing it changes
	/// every hash, including the offline hashes stored at account creation.
	/// </summary>
	private const string Salt = "YOUR_PASSWORD_SALT";
    /// <summary>
    /// PlayerPrefs key prefix: the bare key holds the name used for automatic session login, and
    /// with a friend's nickname appended it marks that friend for quiet login; any non-empty value
    /// counts as remembered.
    /// </summary>
    public const string sES2_REMEMBER_ME = "RememberMe";
    private const int InternetCheckInterval = 30;
    /// <summary>
    /// The master's nickname is appended, so each master keeps its own last-active-user entry.
    /// </summary>
    private const string _lastActiveUserPref = "lastActiveUser";

    /// <summary>
    /// Written only by ChangeOnlineStatus from the scheduled check, so it reads false until that
    /// check first runs.
    /// </summary>
    public static bool IsInternetAvailable { get; private set; }

    public static event Action OnUserLogInComplete;
    public static event Action<AuthErrorCode, string> OnUserLogInFail;
    public static event Action<string> OnStartAuthProcess;
    public static event Action OnUserLoggedOut;
    public static event Action OnCurrentUserChanged;
    public static event Action<User> OnQuietUserReady;
    public static event Action<AuthenticateCallbackError> OnQuietUserNotReady;
    public static event Action OnUpdateNickName;
    public static event Action<String> OnErrorUpdateNickName;

    public static bool RememberUser
    {
        // DisableAutoLogin stores an empty string rather than deleting the key, so emptiness is
        // the test here.
        get { return !String.IsNullOrEmpty(PlayerPrefs.GetString(sES2_REMEMBER_ME, String.Empty)); }
    }

    public static string Username
    {
        get { return CurrentUserData?.UserName; }
    }

    public static string TokenSelviZo360 => _selviZo360LoginManager.Token;

    public static User CurrentUserData => _selviZo360LoginManager.CurrentUserData;

    public static User MasterUser => _selviZo360LoginManager.MasterUser;

    public static bool IsUserLoggedIn => _selviZo360LoginManager.IsUserLoggedIn;

    public static bool IsUserSkippedLogIn { get; set; } = false;
    
    /// <summary>
    /// Set when the stored remember-me name turns out empty; while true, CheckInternetConnection
    /// does not attempt automatic login.
    /// </summary>
    private static bool _autoLogInWasFailed;
    /// <summary>
    /// True while QuietLoginMasterFriends holds back the login-success event until the first quiet
    /// friend login completes or fails.
    /// </summary>
    private static bool _isWaitLastActiveUser;

    private static LoginManagerSelviZo360 _selviZo360LoginManager;

    /// <summary>
    /// Runs on first use of the class; the connectivity check is registered and its scheduler index
    /// is passed to SetSchedulerIndexToImmediate.
    /// </summary>
    static LoginManager()
    {
        IsUserSkippedLogIn = false;
        _selviZo360LoginManager = new LoginManagerSelviZo360(OnSelviZo360AuthCallback);
        var lastSchedulerIndex = Scheduler.instance.AddDelegate(CheckInternetConnection, InternetCheckInterval);
        Scheduler.instance.SetSchedulerIndexToImmediate(lastSchedulerIndex);
    }

    /// <summary>
    /// When offline the failure goes through FireLogInFailedEvent, which also clears the bare
    /// auto-login key; otherwise the outcome arrives later via OnSelviZo360AuthCallback.
    /// </summary>
    public static void CreateAccount(Dictionary<string, string> parameters)
    {
        if (!IsInternetAvailable)
        {
            FireLogInFailedEvent(new AuthenticateCallbackError(AuthErrorCode.UnknownError, "Internet is not available."));
            return;
        }

        _selviZo360LoginManager.CreateAccount(parameters, null);
    }

    public static void CheckEmailUniqueness(string email, Action<bool> onFinish, Action<string> onError)
    {
        _selviZo360LoginManager.CheckEmailUniqueness(email, onFinish, onError);
    }

    public static void CheckUserUniqueness(string username, Action<bool> onFinish, Action<string> onError)
    {
        _selviZo360LoginManager.CheckUserUniqueness(username, onFinish, onError);
    }

    public static void ResetPassword(string username, Action onFinish, Action<AuthErrorCode, string> onError)
    {
        _selviZo360LoginManager.ResetPassword(username, onFinish, onError);
    }

    public static void UpdateUser()
    {
        _selviZo360LoginManager.UpdateUser();
    }

    public static void UpdateUser(User user)
    {
        _selviZo360LoginManager.UpdateUser(user);
    }

    /// <summary>
    /// The name may be a nickname, user name or e-mail in any case; a name already logged in is
    /// reported through OnQuietUserNotReady with GetUserInfoError and starts nothing.
    /// </summary>
    public static void AuthenticateUser(string username, string password, bool rememberUser)
    {
        if (_selviZo360LoginManager.CheckUserLoggedIn(username))
        {
            OnQuietUserNotReady?.Invoke(new AuthenticateCallbackError(AuthErrorCode.GetUserInfoError, username + " already authentificated"));
            return;
        }
        _selviZo360LoginManager.AuthenticateUser(username, password, rememberUser);
    }

    /// <summary>
    /// Starts a password-less login from a stored session; the inner manager does nothing if a
    /// process already exists for that name.
    /// </summary>
    public static void AuthenticateUserUsingSession(string username, bool rememberUser, bool isOffline)
    {
        _selviZo360LoginManager.AuthenticateUserUsingSession(username, rememberUser);
    }

    public static string GetUserToken(string nickName)
    {
        return _selviZo360LoginManager.GetUserToken(nickName);
    }

    /// <summary>
    /// Succeeds only for a user whose login process finished successfully; MasterUser must be set
    /// because its NickName forms the last-active key. The session restart and sync resets make
    /// data follow the newly current user.
    /// </summary>
    public static bool ActivateUser(string userName)
    {
        var result = _selviZo360LoginManager.ActivateUser(userName);
        if (result)
        {
            PlayerPrefs.SetString(_lastActiveUserPref + MasterUser.NickName, userName);
            OnCurrentUserChanged?.Invoke();
            ApplicationDataManager.instance.StartSession();
            SynchronizationManager.Reset();
            EquipmentSyncManager.Reset();
            EquipmentSyncManager.StartSyncEquipment();
        }
        return result;
    }

    /// <summary>
    /// Returns empty when nothing is stored; with no master the null nickname concatenates as
    /// empty, giving the bare prefix key.
    /// </summary>
    public static string GetLastActiveUser()
    {
        return PlayerPrefs.GetString(_lastActiveUserPref + MasterUser?.NickName, String.Empty);
    }

    /// <summary>
    /// Example: three friends, two remembered, so the success event is deferred and two session
    /// logins start; whichever reports first calls CheckWaitLastActiveUser and fires success once.
    /// With no remembered friend, success fires at once.
    /// </summary>
    private static void QuietLoginMasterFriends(int masterId)
    {
        var friendsForQuietLogin = new List<User>();
        foreach (var user in FriendManager.FriendList)
        {
            if (String.IsNullOrEmpty(user.NickName))
                continue;

            var isUserRemembered = IsUserRemembered(user.NickName);
            if (isUserRemembered)
            {
                _isWaitLastActiveUser = true;
                friendsForQuietLogin.Add(user);
            }
        }
        
        if(!_isWaitLastActiveUser)
            FireLogInSuccessEvent();
        foreach (var user in friendsForQuietLogin)
        {
            AuthenticateUserUsingSession(user.NickName, true, false);
        }
    }

    /// <summary>
    /// Called after every quiet login result, but only the first call after QuietLoginMasterFriends
    /// fires the deferred event, because the flag is then cleared.
    /// </summary>
    private static void CheckWaitLastActiveUser()
    {
        if (_isWaitLastActiveUser)
        {
            FireLogInSuccessEvent();
            _isWaitLastActiveUser = false;
        }
    }

    /// <summary>
    /// Only the bare RememberMe key is cleared; per-friend remember keys keep their values.
    /// </summary>
    public static void LogOut()
    {
        _selviZo360LoginManager.LogOut();
        FriendManager.ResetFriendManager();
        DisableAutoLogin();
        OnUserLoggedOut?.Invoke();
    }

    /// <summary>
    /// Deleting the current user first switches back to the master. The user is then saved with an
    /// empty session token, so a later session login has no token to use.
    /// </summary>
    public static void DeleteUser(User user)
    {
        if (CurrentUserData == user)
        {
            ActivateUser(MasterUser.NickName);
        }
        _selviZo360LoginManager.DeleteUser(user.NickName);
        DisableAutoLoginForUser(user.NickName);
        user.SessionToken = String.Empty;
        DatabaseManager.InsertOrUpdate<User>(user);
    }

    /// <summary>
    /// Needs a non-empty token from a logged-in process and internet access; either failure, and
    /// any server error, is reported through OnErrorUpdateNickName.
    /// </summary>
    public static void UpdateNickName(User user, string newNickName, string password)
    {
        var token = GetUserToken(user.NickName);
        if (string.IsNullOrWhiteSpace(token))
        {
            OnErrorUpdateNickName?.Invoke(string.Format("{0} is not logged in. Try to log in first.", user.NickName));
            return;
        }

        if (!IsInternetAvailable)
        {
            OnErrorUpdateNickName?.Invoke("Internet is not available.");
            return;
        }

        AccountApi.UpdateNickName(newNickName, token, CreatePasswordHash(password), 
            () =>
            {
                OnUpdatedNickName(user, newNickName, user.NickName);
            }, error =>
            {
                OnErrorUpdateNickName?.Invoke(error);
                return;
            });
    }

    /// <summary>
    /// Example: friend "ann" renamed "bea" with RememberMe+"ann" set writes RememberMe+"bea" =
    /// "bea". For the master, the bare key is checked and rewritten with the new nickname.
    /// </summary>
    private static void OnUpdatedNickName(User user, string newNickName, string oldNickName)
    {
        _selviZo360LoginManager.UpdateUserNickName(newNickName, oldNickName);

        // Checks the remember key under the old nickname, because user.NickName is only reassigned
        // below.
        if (IsUserRemembered(user != MasterUser ? oldNickName : String.Empty))
        {
            EnableAutoLogin(MasterUser != user ? newNickName : String.Empty, newNickName);
        }

        user.NickName = newNickName;

        // Keeps the last-active entry pointing at the renamed current user, so a later quiet login
        // still matches it.
        if (CurrentUserData == user)
        {
            PlayerPrefs.SetString(_lastActiveUserPref + MasterUser.NickName, newNickName);
        }

        UpdateUser(user);
        OnUpdateNickName?.Invoke();
    }

	/// <summary>
	/// The input is ASCII-encoded and hashed with SHA-512. BitConverter yields dash-separated byte
	/// pairs, and removing the dashes leaves 128 uppercase hex characters, so a given password
	/// always gives the same string.
	/// </summary>
	public static string CreatePasswordHash(string password)
	{
		var value = password + Salt;
		System.Security.Cryptography.SHA512 sha512 = new System.Security.Cryptography.SHA512Managed();
		string hashedPass = BitConverter.ToString(sha512.ComputeHash(System.Text.Encoding.ASCII.GetBytes(value)));
		hashedPass = hashedPass.Replace("-", String.Empty);
		return hashedPass;
	}

    /// <summary>
    /// Each run records online status and last online date or offline use, then, unless a login is
    /// already running, may start automatic session login with the stored name.
    /// </summary>
    private static void CheckInternetConnection()
    {
        ChangeOnlineStatus(NetworkInternetVerification.instance.VerifyInternetAvailability() == NetworkInternetVerification.NET_STATES.VERIFIED_ONLINE);
        AppLog.Log($"*** LoginManager: check internet connection - available = {IsInternetAvailable} ***");
        if (IsInternetAvailable)
            OfflineUseController.UpdateLastOnlineDate();
        else
            OfflineUseController.CheckOfflineUse();

        if (_selviZo360LoginManager.IsLoggingIn)
        {
            return;
        }
        
        if (RememberUser && !_autoLogInWasFailed && !IsUserLoggedIn)
        {
            var userName = PlayerPrefs.GetString(sES2_REMEMBER_ME, String.Empty);

            if (String.IsNullOrEmpty(userName))
            {
                _autoLogInWasFailed = true;
                return;
            }
            AuthenticateUserUsingSession(userName, true, false);
        }
    }

    /// <summary>
    /// Acts only on a real change; going offline while logged in is logged.
    /// </summary>
    private static void ChangeOnlineStatus(bool isInternetAvailable)
    {
        if (isInternetAvailable == IsInternetAvailable)
        {
            return;
        }

        IsInternetAvailable = isInternetAvailable;

        if (!IsInternetAvailable && IsUserLoggedIn)
        {
            AppLog.Log("*** LoginManager: switched to offline mode ***");
        }
    }

    /// <summary>
    /// CurrentUserData must be set because its Settings pick the language; by this point the master
    /// has completed or a user has been activated.
    /// </summary>
    private static void FireLogInSuccessEvent()
    {
        OnUserLogInComplete?.Invoke();
        LocalizationManager.SetLanguage((int)CurrentUserData.Settings.Localization);
        ApplicationDataManager.instance.StartSession();
    }

    /// <summary>
    /// Listeners are told first; the listed error codes also clear the bare remember-me key, so the
    /// scheduled check stops auto-login with it, while other codes leave it.
    /// </summary>
    private static void FireLogInFailedEvent(AuthenticateCallbackError authCallback)
    {
        OnUserLogInFail?.Invoke(authCallback.ErrorCode, authCallback.ErrorMessage);
        switch (authCallback.ErrorCode)
        {
            case AuthErrorCode.UnknownError:
            case AuthErrorCode.AuthError:
            case AuthErrorCode.GetUserInfoError:
            case AuthErrorCode.GetCustomerEsnsError:
            case AuthErrorCode.UserNotInDBError:
                DisableAutoLogin();
                break;
        }
    }
    
    public static void DisableAutoLogin()
    {
        PlayerPrefs.SetString(sES2_REMEMBER_ME, String.Empty);
    }

    /// <summary>
    /// An empty keySuffix targets the bare startup auto-login key; a nickname targets that friend's
    /// quiet-login marker.
    /// </summary>
    public static void EnableAutoLogin(string keySuffix, string nickName)
    {
        PlayerPrefs.SetString(sES2_REMEMBER_ME + keySuffix, nickName);
    }

    public static void DisableAutoLoginForUser(string keySuffix)
    {
        PlayerPrefs.SetString(sES2_REMEMBER_ME + keySuffix, String.Empty);
    }

    public static bool IsUserRemembered(string username)
    {
        var name = PlayerPrefs.GetString(sES2_REMEMBER_ME + username, String.Empty);
        return !String.IsNullOrEmpty(name);
    }

    /// <summary>
    /// A master's start is announced and a friend's start is silent. Non-master completions
    /// arriving with no master, such as after logout, are dropped. A failure without a process, as
    /// from CreateAccount, counts as a master failure only while no master exists.
    /// </summary>
    private static void OnSelviZo360AuthCallback(AuthenticateCallback authCallback)
    {
        switch (authCallback.AuthType)
        {
            case AuthenticateCallback.CallbackType.StartAuth:
                if (authCallback.UserLoginProcess.IsMaster)
                {
                    OnStartAuthProcess?.Invoke(authCallback.UserLoginProcess.AuthNickName);
                }
                break;
            case AuthenticateCallback.CallbackType.Complete:
                if (MasterUser == null && !authCallback.UserLoginProcess.IsMaster)
                    return;

                if (authCallback.UserLoginProcess.IsMaster)
                {
                    EquipmentSyncManager.StartSyncEquipment();
                    // Quiet friend logins wait until friend synchronization finishes, because they
                    // iterate FriendManager.FriendList.
                    FriendManager.StartFriendSynchronization(() => { QuietLoginMasterFriends(MasterUser.Id); });
                }
                else
                {
                    var lastActiveUser = GetLastActiveUser();
                    // Only the remembered last active user becomes current; other quiet users are
                    // announced but not activated.
                    if (authCallback.UserLoginProcess.User.NickName == lastActiveUser)
                    {
                        ActivateUser(lastActiveUser);
                    }
                    OnQuietUserReady?.Invoke(authCallback.UserLoginProcess.User);
                    CheckWaitLastActiveUser();
                }
                break;
            case AuthenticateCallback.CallbackType.Fail:
                if (authCallback.UserLoginProcess == null)
                {
                    if (MasterUser == null)
                    {
                        FireLogInFailedEvent(authCallback.AuthenticateCallbackError);
                    }
                    else
                    {
                        OnQuietUserNotReady?.Invoke(authCallback.AuthenticateCallbackError);
                        CheckWaitLastActiveUser();
                    }
                }
                else if (authCallback.UserLoginProcess.IsMaster)
                {
                    FireLogInFailedEvent(authCallback.AuthenticateCallbackError);
                }
                else
                {
                    OnQuietUserNotReady?.Invoke(authCallback.AuthenticateCallbackError);
                    CheckWaitLastActiveUser();
                }
                break;
        }
    }
}
