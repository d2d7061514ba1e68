/*
 * Login contract. A login is started from credentials or built from a token, and afterwards
 * success, the master flag, nickname, user and token can be read. Results arrive through a
 * callback.
 */
using System;
using Data;

public interface ILoginProcess
{
    bool IsMaster { get; }
    bool IsSuccess { get; }
    string AuthNickName { get; }
    User User { get; }
    string Token { get; }

    void StartLoginProcess(string username, string password, bool isHashed, bool rememberUser, Action<AuthenticateCallback> authenticateCallback);
    void BuildUserOnline(string token, string username, Action<AuthenticateCallback> authenticateCallback);
}
