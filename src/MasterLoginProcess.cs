/*
 * Specializes UserLoginProcess for the master user. It reports itself as master, fetches the
 * customer's ESN list once the base login has its token, and uses its own remember-me handling.
 */
using Data;
using Security;
using System.Collections.Generic;
using System.Linq;
using Utilities;

public class MasterLoginProcess : UserLoginProcess
{
    public MasterLoginProcess()
    {

    }

    protected override bool IsMaster()
    {
        return true;
    }

    protected override void GetUserESNs()
    {
        GetUserESNs(User.Id);
    }

    /// <summary>
    /// Sends the Token set by the base login before it calls GetUserESNs.
    /// </summary>
    private void GetUserESNs(int customerId)
    {
        ServerRequest requestType = ServerRequest.GetCustomerEsns;

        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"dev", "YOUR_DEV_ID" },
            {"session", Token },
        };

        WebService.CallWebService(requestType, parameters, ResponseGetCustomerEsns, false);
    }

    private void ResponseGetCustomerEsns(WebServiceResponse response)
    {
        if (!response.Success)
        {
            AppLog.LogError("ERROR: " + response.Message);
            _actionCallback(
                new AuthenticateCallback(
                        AuthenticateCallback.CallbackType.Fail,
                        this,
                        new AuthenticateCallbackError(
                            AuthErrorCode.GetCustomerEsnsError,
                            response.Message)));
            return;
        }

        JSONObject dataField = response.Data["data"]["DATA"];
        // The second element of each row holds an ESN as text. Surrounding double quotes are
        // trimmed before the list is stored in ApplicationDataManager, each ESN is cached and the
        // user is updated.
        var esnList = dataField.list.Select(e => e[1].str.Trim(new char[] { '\"' })).ToList();

        var appDataManager = ApplicationDataManager.instance;
        appDataManager.SetPreviousUsedESNList(esnList);

        foreach (string esn in esnList)
        {
            SecurityWrapperService.Instance.AddEsnToCache(esn);
        }

        LoginManager.UpdateUser(User);
    }

    /// <summary>
    /// Unlike the base version, auto-login gets an empty first argument and disabling is not
    /// limited to one nickname. DatabaseManager.Update is not called here.
    /// </summary>
    protected override void RememberUser()
    {
        if (_rememberUser)
        {
            User.SessionToken = Token;
            LoginManager.EnableAutoLogin(string.Empty, User.NickName);
        }
        else
        {
            User.SessionToken = string.Empty;
            LoginManager.DisableAutoLogin();
        }
    }
}
