using System;

/// <summary>
/// Enum for codes errors authentication
/// </summary>
public enum AuthErrorCode
{
    /// <summary>
    /// UnknownError is 0, so a default-initialised value reads as unknown.
    /// </summary>
    UnknownError = 0,
    AuthError,
    GetUserInfoError,
    GetCustomerEsnsError,
    UserNotInDBError,
    ResetPasswordError
}
