/*
 * Runs one login attempt and reports through the callback given at start: StartAuth, then Fail or
 * Complete. It first looks the user up in the local database. Online, it authenticates with the
 * hashed password or a stored session token and builds the User from the server's info reply.
 * Offline, it accepts a password only if it matches the hash saved in PlayerPrefs after the last
 * successful online login. Subclasses adjust IsMaster, RememberUser and GetUserESNs, and each
 * start method overwrites the callback and flags.
 */
using System;
using System.Collections.Generic;
using Data;
using Security;
using UnityEngine;

using Utilities;

public class UserLoginProcess : ILoginProcess
{
    /// <summary>
    /// Only ever set to true, by the offline lookup or a successful info reply.
    /// </summary>
    public bool IsSuccess { get; private set; }
    public User User { get; private set; }
    public string AuthNickName { get; private set; }
    public string Token { get; private set; }

    protected Action<AuthenticateCallback> _actionCallback;
    /// <summary>
    /// Read by RememberUser to decide whether the session token is kept for auto-login.
    /// </summary>
    public bool _rememberUser;
    /// <summary>
    /// Set only when a password is sent online; ResponseGetUserInfo saves it as the offline hash.
    /// </summary>
    private string _hashedPassword;

    bool ILoginProcess.IsMaster { get { return IsMaster(); } }

    public UserLoginProcess()
    {

    }

    protected virtual bool IsMaster()
    {
        return false;
    }

    /// <summary>
    /// The nickname is lowercased so database lookups and PlayerPrefs keys do not depend on case.
    /// With isHashed, the caller's stored hash is used as is.
    /// </summary>
    public void StartLoginProcess(
        string username,
        string password,
        bool isHashed,
        bool rememberUser,
        Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        _rememberUser = rememberUser;
        AuthNickName = username.ToLower();
        string hashPassword = isHashed ? password : LoginManager.CreatePasswordHash(password);

        TryToLogIn(hashPassword);
    }

    /// <summary>
    /// No password here, so TryToLogIn can succeed online only through the session token stored
    /// with the local user.
    /// </summary>
    public void StartLoginProcessUsingSession(
        string username,
        bool rememberUser,
        Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        _rememberUser = rememberUser;
        AuthNickName = username.ToLower();

        TryToLogIn();
    }

    /// <summary>
    /// Starts from a token already in hand: no StartAuth callback, no offline lookup and no
    /// password check, and remember-me is forced on.
    /// </summary>
    public void BuildUserOnline(
        string token,
        string username,
        Action<AuthenticateCallback> authenticateCallback)
    {
        _actionCallback = authenticateCallback;
        _rememberUser = true;
        Token = token;
        AuthNickName = username.ToLower();

        BuildUserOnline();
    }

    /// <summary>
    /// After the offline lookup, an online attempt with a password goes to server authentication.
    /// Online with a stored session token goes straight to the info request, and online with
    /// neither fails. Offline, it fails if no local user was found or if a given password differs
    /// from the saved hash, and otherwise completes. For example, an offline session login with a
    /// stored token completes without any password check.
    /// </summary>
    private void TryToLogIn(string hashedPassword = null)
    {
        _actionCallback(new AuthenticateCallback(
            AuthenticateCallback.CallbackType.StartAuth,
            this,
            null));

        // Sets User and Token only when a stored row with a session token exists; otherwise User
        // is left as it was.
        AuthenticateUserOffline();

        if (LoginManager.IsInternetAvailable)
        {
            if (!string.IsNullOrEmpty(hashedPassword))
            {
                AuthenticateUserOnline(hashedPassword);
            }
            else if (User != null && !string.IsNullOrEmpty(User.SessionToken))
            {
                Token = User.SessionToken;
                BuildUserOnline();
            }
            else
            {
                _actionCallback(
                    new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Fail,
                        this,
                        new AuthenticateCallbackError(
                            AuthErrorCode.AuthError,
                            "Wrong username or password")));
            }
        }
        else
        {
            if (User == null)
            {
                _actionCallback(
                    new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Fail,
                        this,
                        new AuthenticateCallbackError(
                            AuthErrorCode.UserNotInDBError,
                            "User was not found in DB")));
                return;
            }
            else if (!string.IsNullOrEmpty(hashedPassword) &&
                     hashedPassword != PlayerPrefs.GetString(LoginManagerSelviZo360.sES2HashedOfflinePass + AuthNickName, string.Empty))
            {
                _actionCallback(
                    new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Fail,
                        this,
                        new AuthenticateCallbackError(
                            AuthErrorCode.AuthError,
                            "Wrong username or password")));
            }
            else
            {
                // RememberUser runs before Complete so the token choice is stored first.
                RememberUser();
                _actionCallback(
                    new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Complete,
                        this,
                        null));
            }
        }
    }

    //Online Methods
    private void AuthenticateUserOnline(string hashedPassword)
    {
        ServerRequest requestType = ServerRequest.AuthUser;
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"username", AuthNickName},
            {"hashedpw", hashedPassword},
            {"dev", "YOUR_DEV_ID" }
        };

        _hashedPassword = hashedPassword;
        WebService.CallWebService(requestType, parameters, HandleAuthResponse, false);
    }

    private void HandleAuthResponse(WebServiceResponse response)
    {
        if (response.Success)
        {
            // An empty session-guid ends the attempt as Fail instead of requesting info without a
            // token.
            Token = response.Data["session-guid"].str;

            if (string.IsNullOrEmpty(Token))
            {
                string error = "ERROR: Unknown error - Account was not created";
                AppLog.LogError(error);
                _actionCallback(
                    new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Fail,
                        this,
                        new AuthenticateCallbackError(
                            AuthErrorCode.AuthError,
                            error)));
                return;
            }

            AppLog.Log("Auth was success.");
            BuildUserOnline();
        }
        else
        {
            _actionCallback(
                    new AuthenticateCallback(
                            AuthenticateCallback.CallbackType.Fail,
                            this,
                            new AuthenticateCallbackError(
                                AuthErrorCode.AuthError,
                                response.Message)));
        }
    }

    /// <summary>
    /// Shared by the password, stored-token and given-token paths, and all three set Token before
    /// this call.
    /// </summary>
    private void BuildUserOnline()
    {
        ServerRequest requestType = ServerRequest.GetInfo;
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"session", Token},
            {"dev", "YOUR_DEV_ID" }
        };

        WebService.CallWebService(requestType, parameters, ResponseGetUserInfo, false);
    }

    private void ResponseGetUserInfo(WebServiceResponse response)
    {
        if (!response.Success)
        {
            AppLog.LogError("ERROR: " + response.Message);

            _actionCallback(
               new AuthenticateCallback(
                   AuthenticateCallback.CallbackType.Fail,
                   this,
                   new AuthenticateCallbackError(
                       AuthErrorCode.GetUserInfoError,
                       "ERROR: " + response.Message)));

            return;
        }

        string customerIdText = string.Empty;
        if (response.Data.HasField("customerid"))
        {
            response.Data.GetField(ref customerIdText, "customerid", null);
        }

        // A missing or empty customerid becomes 0, which skips the customer id lookup below.
        // int.Parse throws on non-numeric text.
        int customerId = string.IsNullOrEmpty(customerIdText) ? 0 : int.Parse(customerIdText);

        JSONObject partnerKeys = null;
        string dalviRelId = null;
        //Getting dalvirel-id after login request
        if (response.Data.HasField("partner-keys"))
        {
            partnerKeys = response.Data.GetField("partner-keys");

            if (partnerKeys.HasField("dalvirel-id"))
            {
                partnerKeys.GetField(ref dalviRelId, "dalvirel-id", null);
            }
        }

        if (response.Data.HasField("dalvirel_app_settings"))
        {
            // ToString gives the JSON text of the value. After unescaping it is stored back as one
            // string field, so {\"a\":\"b\"} becomes {"a":"b"}.
            string appSettings = response.Data.GetField("dalvirel_app_settings").ToString();
            if (!string.IsNullOrEmpty(appSettings))
            {
                //Fix the issue to parse Data and Data5 fields which can contain quotes
                if(appSettings.Contains("\\\""))
                {
                    appSettings = appSettings.Replace("\\\"", "\"");
                }

                response.Data.SetField("dalvirel_app_settings", JSONObject.StringObject(appSettings));
            }
        }

        //Find in the local DB
        UserLoginData userLoginDataByDalvirelId = null;
        // Lookup order is dalvirel-id, then nickname, then customer id only when it is positive.
        // The first hit gives localId, and no hit gives 0.
        if (!string.IsNullOrEmpty(dalviRelId))
        {
            userLoginDataByDalvirelId = DatabaseManager.GetUserLoginDataByDalvirelId(dalviRelId);
        }

        //Find the user in local DB.
        UserLoginData userLoginData = userLoginDataByDalvirelId ??
                                      DatabaseManager.GetUserLoginDataByNickName(AuthNickName);

        if(userLoginData == null && customerId > 0)
        {
            userLoginData = DatabaseManager.GetUserLoginDataByCustomerId(customerId);
        }

        //Create the user if needed
        int localId = userLoginData == null ? 0 : userLoginData.Id;

        //Get dexterity
        string dexterity = userLoginData == null
            ? null
            : DatabaseManager.GetUserDexterity(userLoginData.Id);

        //Deserialize user
        User user = DataEntry.DeserializeUserFromData(response.Data, localId);

        // A null user ends the attempt as Fail.
        if (user != null)
        {
            user.DalviRelId = dalviRelId;
            user.CustomerId = 0; //So all users receive the new ID

            if (user.Status == 0)
            {
                user.SetUserStatus(User.UserStatus.Guest);
            }

            // Dexterity stored locally wins over the server's, and with neither the default is R.
            // Only exactly "L" sets IsLefty, so local "L" with server "R" gives "L" and IsLefty
            // true.
            dexterity = string.IsNullOrEmpty(dexterity) ? user.Dexterity : dexterity;
            if (!string.IsNullOrEmpty(dexterity))
            {
                user.Dexterity = dexterity;
                user.Settings.IsLefty = dexterity.Equals("L");
            }

            if(string.IsNullOrEmpty(user.Dexterity))
            {
                user.Dexterity = "R";
                user.Settings.IsLefty = false;
            }

            User = user;
            // AuthNickName switches to the server's nickname, and the offline hash key uses its
            // lowercase form, matching the key TryToLogIn reads.
            AuthNickName = user.NickName;
            IsSuccess = true;
            // The password the server accepted, kept for the next offline login.
            if (_hashedPassword != null)
                PlayerPrefs.SetString(LoginManagerSelviZo360.sES2HashedOfflinePass + AuthNickName.ToLower(), _hashedPassword);

            // The user is inserted before RememberUser calls Update, and GetUserESNs runs before
            // Complete is reported.
            DatabaseManager.InsertOrUpdate(user);
            DatabaseManager.CheckMigration_1_8_7_IsDone(user.CustomerId, user.DalviRelId);

            RememberUser();

            GetUserESNs();

            _actionCallback(
               new AuthenticateCallback(
                   AuthenticateCallback.CallbackType.Complete,
                   this,
                   null));

        }
        else
        {
            string error = "Error during parsing User from server.";
            AppLog.LogError(error);
            _actionCallback(
              new AuthenticateCallback(
                  AuthenticateCallback.CallbackType.Fail,
                  this,
                  new AuthenticateCallbackError(
                      AuthErrorCode.GetUserInfoError,
                      error)));
        }
    }

    //Offline Methods
    private void AuthenticateUserOffline()
    {
        // Only rows with a session token count, and RememberUser keeps a token only for remembered
        // users, so the others must log in online.
        UserLoginData userLoginData = DatabaseManager.GetUserLoginDataByNickName(AuthNickName);
        if (userLoginData == null || string.IsNullOrEmpty(userLoginData?.SessionToken))
        {
            return;
        }
        BuildUserOffline(userLoginData.Id);
    }

    private void BuildUserOffline(int id)
    {
        User user = DataEntry.GetInstance<User>(id);

        string error = string.Format("User {0} was not found in DB", id);
        if (user == null)
        {
            _actionCallback(
               new AuthenticateCallback(
                   AuthenticateCallback.CallbackType.Fail,
                   this,
                   new AuthenticateCallbackError(
                       AuthErrorCode.UserNotInDBError,
                       error)));
            return;
        }

        User = user;
        // The stored nickname is replaced by the lowercased login name.
        User.NickName = AuthNickName;
        Token = user.SessionToken;

        IsSuccess = true;
    }

    /// <summary>
    /// Keeps or clears the session token on User and persists it; User must already be set.
    /// </summary>
    protected virtual void RememberUser()
    {
        if (_rememberUser)
        {
            User.SessionToken = Token;
            LoginManager.EnableAutoLogin(User.NickName, User.NickName);
        }
        else
        {
            User.SessionToken = string.Empty;
            LoginManager.DisableAutoLoginForUser(User.NickName);
        }

        DatabaseManager.Update(User);
    }

    /// <summary>
    /// Hook run after a successful info reply. It is empty here, while MasterLoginProcess fetches
    /// ESNs.
    /// </summary>
    protected virtual void GetUserESNs()
    {
    }
}
