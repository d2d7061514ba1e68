/*
 * Carries the result of one authentication step (start, completion or failure) with the login
 * process that produced it and an optional error.
 */
using Data;
using UnityEngine;

public class AuthenticateCallback
{
    public enum CallbackType
    {
        StartAuth,
        Complete,
        Fail
    }

    public AuthenticateCallback(CallbackType callbackType, ILoginProcess userLoginProcess, AuthenticateCallbackError authError = null)
    {
        AuthType = callbackType;
        UserLoginProcess = userLoginProcess;
        // Stays null unless the caller passes an error.
        AuthenticateCallbackError = authError;
    }
    
    public CallbackType AuthType { get; private set; }
    public ILoginProcess UserLoginProcess { get; private set; }
    public AuthenticateCallbackError AuthenticateCallbackError { get; private set; }
}
