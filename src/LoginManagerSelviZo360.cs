/*
 * Keeps one login process per signed-in user in a dictionary. The first process is created as a
 * MasterLoginProcess and later ones as UserLoginProcess. Processes report to OnAuthCallback, which
 * updates IsLoggingIn, IsUserLoggedIn, MasterUser and the current process, stores completed
 * processes once a master exists, and then forwards the callback to the delegate given to the
 * constructor. The class also wraps account web calls, each of which refuses to run when
 * LoginManager reports no internet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.mordritch.SAJ;
using Data;
using UnityEngine;

class LoginManagerSelviZo360
{
    /// <summary>
    /// Prefix of the PlayerPrefs key holding a password hash; the lowercased nickname is appended.
    /// </summary>
    public const string sES2HashedOfflinePass = "hashedOfflinePassword_SG360_";
    public const string sES2HashedOnlinePass = "hashedOnlinePassword_SG360_";

    private const string DeviceIdentifier = "XXXXX-XXXXX-XXXXX-XXXXX";

    /// <summary>
    /// Keyed by each process's AuthNickName and filled only when a login completes after a master
    /// exists, so a process is absent while its login is running.
    /// </summary>
    private readonly Dictionary<string, ILoginProcess> _userLoginProcessDictionary = new Dictionary<string, ILoginProcess>();

    private bool _isWaitLastActiveUser;

    /// <summary>
    /// Null until a master login completes, and again after LogOut.
    /// </summary>
    private ILoginProcess _currentUserLoginProcess;
    private Action<AuthenticateCallback> _onAuthCallback;

    public string Token => _currentUserLoginProcess != null ? _currentUserLoginProcess.Token : null;

    public User CurrentUserData => _currentUserLoginProcess != null ? _currentUserLoginProcess.User : null;

    public User MasterUser { get; set; }

    /// <summary>
    /// True from the start of a login until its Complete or Fail callback.
    /// </summary>
    public bool IsLoggingIn{ get; private set; }

    public bool IsUserLoggedIn { get; private set; }

    public LoginManagerSelviZo360(Action<AuthenticateCallback> onAuthCallback)
    {
        _onAuthCallback = onAuthCallback;
    }

    /// <summary>
    /// On success, an empty dictionary makes this a master process. The password hash is stored
    /// before the user is built from the returned token. The parameters must contain "nickname" and
    /// "password", since the dictionary indexer throws on a missing key. Server errors go straight
    /// to the outer delegate as a Fail with no process.
    /// </summary>
    public void CreateAccount(Dictionary<string, string> parameters, Action<AuthErrorCode, string> onError)
    {
        if (!LoginManager.IsInternetAvailable)
        {
            onError?.Invoke(AuthErrorCode.UnknownError, "Internet is not available.");
            return;
        }
        
        AccountApi.CreateAccount(parameters, response =>
        {
            UserLoginProcess loginProcess;

            if (_userLoginProcessDictionary.Count == 0)
            {
                loginProcess = new MasterLoginProcess();
            }
            else
            {
                loginProcess = new UserLoginProcess();
            }

            PlayerPrefs.SetString(sES2HashedOfflinePass + parameters["nickname"].ToLower(), LoginManager.CreatePasswordHash(parameters["password"]));
            loginProcess.BuildUserOnline(response.Token, response.Username, OnAuthCallback);
        }, error =>
        {
            _onAuthCallback?.Invoke(new AuthenticateCallback(AuthenticateCallback.CallbackType.Fail, null, new AuthenticateCallbackError(AuthErrorCode.AuthError, error)));
        });
    }

    public void ResetPassword(string username, Action onFinish, Action<AuthErrorCode, string> onError)
    {
        if (!LoginManager.IsInternetAvailable)
        {
            onError?.Invoke(AuthErrorCode.UnknownError, "Internet is not available.");
            return;
        }

        AccountApi.ResetPassword(username, onFinish, error =>
        {
            AppLog.LogError("ResetPassword was failed. Reason: " + error);
            onError?.Invoke(AuthErrorCode.ResetPasswordError, error);
        });
    }

    /// <summary>
    /// The answer is inverted, so onFinish(true) means the e-mail is free; a failed response or a
    /// missing "exists" field goes to onError with the server message.
    /// </summary>
    public void CheckEmailUniqueness(string email, Action<bool> onFinish, Action<string> onError)
    {
        if (!LoginManager.IsInternetAvailable)
        {
            onError?.Invoke("You don't have internet access");
            return;
        }

        var serverRequest = ServerRequest.kValidateEmailExists;

        var parameters = new Dictionary<string, string>();
        parameters.Add("email", email);
        parameters.Add("platform", Application.platform.ToString());
        parameters.Add("v", SoftwareVersion.Version);
        parameters.Add("dev", DeviceIdentifier);

        WebService.CallWebService(serverRequest, parameters, (response) =>
        {
            if (!response.Success || response.Data == null || !response.Data.HasField("exists"))
            {
                onError?.Invoke(response.Message);
                return;
            }

            var emailExists = response.Data.GetField("exists").b;
            onFinish?.Invoke(!emailExists);
        }, false);
    }

    /// <summary>
    /// As with e-mail, onFinish(true) means the name is not yet taken.
    /// </summary>
    public void CheckUserUniqueness(string username, Action<bool> onFinish, Action<string> onError)
    {
        if (!LoginManager.IsInternetAvailable)
        {
            onError?.Invoke("You don't have internet access");
            return;
        }

        var serverRequest = ServerRequest.KValidateUserName;

        var parameters = new Dictionary<string, string>();
        parameters.Add("username", username);
        parameters.Add("platform", Application.platform.ToString());
        parameters.Add("v", SoftwareVersion.Version);
        parameters.Add("dev", DeviceIdentifier);
        
        WebService.CallWebService(serverRequest, parameters, (response) =>
        {
            if (!response.Success || response.Data == null || !response.Data.HasField("doesUserExist"))
            {
                onError?.Invoke(response.Message);
                return;
            }

            var userExists = response.Data.GetField("doesUserExist").b;
            onFinish?.Invoke(!userExists);
        }, false);
    }

    public void UpdateUser()
    {
        UpdateUser(CurrentUserData);
    }

    /// <summary>
    /// Always saves locally; sends to the server only when online and a process is stored under the
    /// exact nickname, whose token authorises the update.
    /// </summary>
    public void UpdateUser(User user)
    {
        if (user == null)
            return;

        DatabaseManager.InsertOrUpdate<User>(user);

        var loginProcess = !_userLoginProcessDictionary.ContainsKey(user.NickName) ? null : _userLoginProcessDictionary[user.NickName];

        if (loginProcess != null && LoginManager.IsInternetAvailable)
        {
            AccountApi.UpdateUser(user, "update", loginProcess.Token);
        }
    }

    /// <summary>
    /// KeyOf lets a user name or e-mail in any case match an existing process; a match makes the
    /// call do nothing and fire no callback.
    /// </summary>
    public void AuthenticateUser(string username, string password, bool rememberUser, bool isHashed = false)
    {
        if (!_userLoginProcessDictionary.ContainsKey(KeyOf(username)))
        {
            UserLoginProcess loginProcess;
            
            // Example: no stored processes gives a MasterLoginProcess; after the master completes,
            // the next login gets a UserLoginProcess.
            if (_userLoginProcessDictionary.Count == 0)
            {
                loginProcess = new MasterLoginProcess();
            }
            else
            {
                loginProcess = new UserLoginProcess();
            }
            IsLoggingIn = true;
            loginProcess.StartLoginProcess(username, password, isHashed, rememberUser, OnAuthCallback);
        }
    }

    /// <summary>
    /// Same lookup and master-or-user choice as AuthenticateUser, but the process logs in from a
    /// stored session instead of a password.
    /// </summary>
    public void AuthenticateUserUsingSession(string username, bool rememberUser)
    {
        if (!_userLoginProcessDictionary.ContainsKey(KeyOf(username)))
        {
            UserLoginProcess loginProcess;
            
            if (_userLoginProcessDictionary.Count == 0)
            {
                loginProcess = new MasterLoginProcess();
            }
            else
            {
                loginProcess = new UserLoginProcess();
            }
            IsLoggingIn = true;
            loginProcess.StartLoginProcessUsingSession(username, rememberUser, OnAuthCallback);
        }
    }

    /// <summary>
    /// Exact-key lookup; returns an empty string when absent, which LoginManager.UpdateNickName
    /// treats as not logged in.
    /// </summary>
    public string GetUserToken(string nickName)
    {
        var token = String.Empty;
        if (_userLoginProcessDictionary.ContainsKey(nickName))
        {
            token = _userLoginProcessDictionary[nickName].Token;
        }
        return token;
    }

    /// <summary>
    /// Nothing happens when the old key is missing or the name is unchanged; Add throws if the new
    /// nickname is already a key.
    /// </summary>
    public void UpdateUserNickName(string newNickName, string oldNickName)
    {
        if (_userLoginProcessDictionary.ContainsKey(oldNickName) && newNickName != oldNickName)
        {
            _userLoginProcessDictionary.Add(newNickName, _userLoginProcessDictionary[oldNickName]);
            _userLoginProcessDictionary.Remove(oldNickName);
        }
    }

    /// <summary>
    /// Exact-key lookup; an unsuccessful process is never made current, and MasterUser is left
    /// unchanged.
    /// </summary>
    public bool ActivateUser(string userName)
    {
        if (_userLoginProcessDictionary.ContainsKey(userName) && _userLoginProcessDictionary[userName].IsSuccess)
        {
            _currentUserLoginProcess = _userLoginProcessDictionary[userName];
            return true;
        }
        return false;
    }

    public bool CheckUserLoggedIn(string username)
    {
        username = KeyOf(username);
        return _userLoginProcessDictionary.ContainsKey(username) && _userLoginProcessDictionary[username].IsSuccess;
    }

    /// <summary>
    /// Processes are kept under the user's nickname; a user typed by nickname (any case), user name
    /// or e-mail gives that key.
    /// </summary>
    private string KeyOf(string name)
    {
        foreach (var pair in _userLoginProcessDictionary)
        {
            var user = pair.Value.User;
            if (new[] { pair.Key, user?.UserName, user?.Email }.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                return pair.Key;
        }
        // With no match the name is returned as given, so a lookup misses and a new login may
        // proceed; when several entries match, the first in enumeration order wins.
        return name;
    }

    /// <summary>
    /// The process table and master are cleared only when a master exists; the master is saved with
    /// an empty session token first.
    /// </summary>
    public void LogOut()
    {
        IsUserLoggedIn = false;
        _currentUserLoginProcess = null;
        if (MasterUser != null)
        {
            MasterUser.SessionToken = String.Empty;
            DatabaseManager.InsertOrUpdate<User>(MasterUser);

            MasterUser = null;
            _userLoginProcessDictionary.Clear();
        }
    }

    /// <summary>
    /// Exact-key removal; an unknown nickname is ignored silently.
    /// </summary>
    public void DeleteUser(string nickname)
    {
        if (_userLoginProcessDictionary.ContainsKey(nickname))
        {
            _userLoginProcessDictionary.Remove(nickname);
            AppLog.Log($"User {nickname} was deleted");
        }
    }

    /// <summary>
    /// State is updated before forwarding, so handlers of the outer delegate already see the new
    /// MasterUser and current process.
    /// </summary>
    private void OnAuthCallback(AuthenticateCallback authenticateCallback)
    {
        switch (authenticateCallback.AuthType)
        {
            case AuthenticateCallback.CallbackType.StartAuth:
                break;
            case AuthenticateCallback.CallbackType.Complete:
                IsLoggingIn = false;
                if (authenticateCallback.UserLoginProcess.IsMaster)
                {
                    IsUserLoggedIn = true;
                    MasterUser = authenticateCallback.UserLoginProcess.User;
                    _currentUserLoginProcess = authenticateCallback.UserLoginProcess;
                }

                // A non-master completion with no master is not stored but still forwarded;
                // LoginManager then ignores it.
                if (MasterUser == null)
                    break;

                // Indexer assignment replaces any earlier process stored under the same
                // AuthNickName.
                _userLoginProcessDictionary[authenticateCallback.UserLoginProcess.AuthNickName] = authenticateCallback.UserLoginProcess;
                break;
            // Failures are only logged here; nothing is removed from the dictionary.
            case AuthenticateCallback.CallbackType.Fail:
                IsLoggingIn = false;
                OnError(authenticateCallback.AuthenticateCallbackError);
                break;
        }

        _onAuthCallback?.Invoke(authenticateCallback);
    }

    private void OnError(AuthenticateCallbackError error)
    {
        Debug.Log($"SelviZo360 API Error: {error.ErrorCode} {error.ErrorMessage}");
    }
}
