using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Server calls for account actions. Every request carries DevGuid as "dev", and results come back
/// only through the callbacks.
/// </summary>
public static class AccountApi
{
    private const string DevGuid = "YOUR_DEV_GUID";

    /// <summary>
    /// parameters must hold username, password, email, gender, firstname, lastname, dexterity and
    /// nickname. A missing one throws KeyNotFoundException before any request is sent. Only the
    /// hashed password goes to the server.
    /// </summary>
    public static void CreateAccount(Dictionary<string, string> parameters, Action<CreateAccountResponse> onFinish = null, Action<string> onError = null)
    {
        // get hashed password
        string hashedPassword = LoginManager.CreatePasswordHash(parameters["password"]);
        string username = parameters["username"];

        // important information to add
        Dictionary<string, string> paramList = new Dictionary<string, string>()
        {
            {"username",parameters["username"]},
            {"hashed_pw",hashedPassword},
            {"email",parameters["email"]},
            {"gender",parameters["gender"]},
            {"firstname",parameters["firstname"]},
            {"lastname",parameters["lastname"]},
            {"dev",DevGuid},
            {"dexterity",parameters["dexterity"]},
            {"nickname",parameters["nickname"]},
        };

        // OPTIONAL FIELDS TO ADD IF INCLUDED IN PARAMETERS

        if (parameters.ContainsKey("country"))
        {
            paramList.Add("country", parameters["country"]);
        }
        if (parameters.ContainsKey("phone_number"))
        {
            paramList.Add("phone_number", parameters["phone_number"]);
        }
        if (parameters.ContainsKey("lead_source"))
        {
            paramList.Add("lead_source", parameters["lead_source"]);
        }
        // If any shipping field is given, all five are sent, with absent ones as empty strings.
        if (parameters.ContainsKey("shipping_address1") || parameters.ContainsKey("shipping_address2") || parameters.ContainsKey("shipping_city") || parameters.ContainsKey("shipping_state") || parameters.ContainsKey("shipping_postal_code"))
        {
            paramList.Add("shipping_address1", !parameters.ContainsKey("shipping_address1") ? string.Empty : parameters["shipping_address1"]);
            paramList.Add("shipping_address2", !parameters.ContainsKey("shipping_address2") ? string.Empty : parameters["shipping_address2"]);
            paramList.Add("shipping_city", !parameters.ContainsKey("shipping_city") ? string.Empty : parameters["shipping_city"]);
            paramList.Add("shipping_state", !parameters.ContainsKey("shipping_state") ? string.Empty : parameters["shipping_state"]);
            paramList.Add("shipping_postal_code", !parameters.ContainsKey("shipping_postal_code") ? string.Empty : parameters["shipping_postal_code"]);
        }

        WebService.CallWebService(ServerRequest.CreateAccount, paramList, (response) =>
        {
            // Success
            if (response.Success)
            {
                // Success alone is not enough. The account counts as created only when a session
                // guid comes back.
                string newToken = response.Data["session-guid"].str;

                // bail if there is no token
                if (string.IsNullOrEmpty(newToken))
                {
                    string errorString = "ERROR: Unknown error - Account was not created";
                    AppLog.LogError(errorString);
                    if (onError != null) onError(errorString);
                    return;
                }

                // The username comes from the request, not from the response.
                if (onFinish != null) onFinish(new CreateAccountResponse()
                {
                    Username = username,
                    Token = newToken
                });

            }
            // Fail
            else
            {
                if (onError != null) onError(response.Message);
            }

        }, false);
    }

    public class CreateAccountResponse
    {
        public string Username;
        public string Token;
    }

    /// <summary>
    /// onFinish runs only on success and onError only on failure. Either may be null.
    /// </summary>
    public static void ResetPassword(string username, Action onFinish = null, Action<string> onError = null)
    {
        Dictionary<string, string> paramList = new Dictionary<string, string>()
        {
            {"username",username},
            {"dev",DevGuid},
        };

        WebService.CallWebService(ServerRequest.PasswordReset, paramList, (response) =>
        {
            if (!response.Success)
            {
                onError?.Invoke(response.Message);
                return;
            }

            onFinish?.Invoke();
        }, false);
    }

    /// <summary>
    /// Takes no callbacks, so callers never learn the outcome.
    /// </summary>
    public static void UpdateUser(Data.User user, string action, string token)
    {
        // set user action
        user.Action = action;
        // Action has to be set before this serialization so it travels inside the payload.
        JSONObject userData = new JSONObject();
        userData.AddField("data", Data.DataEntry.SerializeToJson<Data.User>(user));

        Dictionary<string, string> paramList = new Dictionary<string, string>()
        {
            {"session", token},
            {"dev",DevGuid},
            {"data", userData.ToString()},
            {"status",user.Status.ToString()}
        };

        WebService.CallWebService(ServerRequest.SetAccountData, paramList, (response) =>
        {
            // Code 3001 or an empty message ends the exchange without a retry.
            if (response.Code == 3001 || string.IsNullOrEmpty(response.Message))
            {
                return;
            }

            // "already exist" resends the same user as "update", and "does not exist" resends it
            // as "add". Any other message is dropped. Each retry is a new server call.
            if (response.Message.Contains("already exist"))
            {
                UpdateUser(user, "update", token);
            }
            else if (response.Message.Contains("does not exist"))
            {
                UpdateUser(user, "add", token);
            }
        }, false);
    }

    /// <summary>
    /// Sends the platform and app version along with the new nickname.
    /// </summary>
    public static void UpdateNickName(string newNickName, string token, string hashedPassword, Action onFinish = null, Action<string> onError = null)
    {
        Dictionary<string, string> paramList = new Dictionary<string, string>()
        {
            {"session", token},
            { "dev",DevGuid},
            { "new_nickname",newNickName},
            { "platform",Application.platform.ToString()},
            { "v",SoftwareVersion.Version},
            { "hashedpw",hashedPassword},
        };

        WebService.CallWebService(ServerRequest.ChangeNickname, paramList, (response) =>
        {
            // Fail
            if (!response.Success)
            {
                string userString = string.Empty;

                // Code 1136 shows the localized name-taken text. Every other code passes the
                // server's message through unchanged.
                switch (response.Code)
                {
                    case 1136:
                        userString = LocalizationManager.GetLocalizedString("MAccounts_NameAlreadyTaken");
                        break;
                    default:
                        userString = response.Message;
                        break;
                }

                onError?.Invoke(userString);
                return;
            }

            onFinish?.Invoke();
        }, false);
    }
}
