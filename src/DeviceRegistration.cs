/*
 * Registers the current device to the logged-in account through one web service call, then turns
 * the reply into a success callback or a readable error message. RegisterDalvirel sends the
 * request, and ResponseRegisterDalvirel handles the asynchronous reply. On success the current
 * user is marked as device owner and saved before onFinish runs.
 */
using System;
using System.Collections.Generic;
using Data;

public static class DeviceRegistration
{
    public static void RegisterDalvirel(string esn, Action onFinish, Action<string> onError)
    {
        // With no logged-in user, no request is sent and the error is reported at once.
        if (LoginManager.IsUserLoggedIn == false)
        {
            onError?.Invoke("Please, log in first");
            return;
        }
        var request = ServerRequest.RegisterMobile;
        // The session token is taken for the master user's nickname, while the ownership check
        // below uses the current user's id.
        var reqParams = new Dictionary<string, string>()
        {
            {"dev", "YOUR_DEVICE_KEY"},
            {"esn", esn},
            {"sku", "DALVIRELACTIVATE" },
            {"session", LoginManager.GetUserToken(LoginManager.MasterUser.NickName)}
        };
        
        WebService.CallWebService(request, reqParams, response =>
        {
            ResponseRegisterDalvirel(response, onFinish, onError);
        });
    }

    private static void ResponseRegisterDalvirel(WebServiceResponse response, Action onFinish, Action<string> onError)
    {
        if (response.Success == false)
        {
            onError?.Invoke(GetErrorMessage(response.Code));
            return;
        }
        
        // Starts at 0, so a reply without customerid only passes the check for a user whose id is
        // 0.
        var customerId = 0;
        response.Data.GetField(ref customerId, "customerid");

        // A successful reply that names another customer is still treated as a failure, and both
        // ids are logged.
        if (customerId != LoginManager.CurrentUserData.Id)
        {
            AppLog.LogError($"ERROR DEVICE REGISTRATION: current customerId = {LoginManager.CurrentUserData.Id}, registered customerId = {customerId}");
            onError?.Invoke("This device is already registered to another user.");
            return;
        }
        
        LoginManager.CurrentUserData.SetUserStatus(User.UserStatus.DeviceOwner);
        LoginManager.UpdateUser();
        
        onFinish?.Invoke();
    }

    /// <summary>
    /// Maps server codes to user-facing text, and any code not listed falls to the generic message.
    /// </summary>
    static string GetErrorMessage(int errorCode)
    {
        switch (errorCode)
        {
            case -1:
                return "Communication error has occurred.  Please check your connection and try again.";
            case 1:
                return "Application Error. Device cannot be registered with this application";
            case 1023:
                return "Application Error. Customer ID is not available for registration.";
            case 1024:
                return "This device is already registered and cannot be registered again.";
            case 1060:
                return "This device is already registered to the user logged in.";
            case 1061:
                return "This device is already registered to a different user.";
            case 1019:
                return "Device ESN does not match our records. Please try again.";

            default:
                return "Unknown error. Server response not understood.  Please try again.";
        }
    }
}
