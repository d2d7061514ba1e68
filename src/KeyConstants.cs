/// <summary>
/// Named string keys for state such as offline mode, session and activity ids, database creation
/// and restore, server sync, the user bag, and network name, security and password. Sharing these
/// constants keeps every use of a key spelled the same way.
/// </summary>
public static class KeyConstants
{
    public const string KeyOfflineMode = "OfflineMode";
    public const string KeySessionEnded = "SessionEnded";
    public const string KeyDatabaseFullyCreated = "DatabaseFullyCreated";
    public const string KeyOfflineModeIsLefty = "OfflineModeIsLefty";
    public const string KeyCurrentSessionId = "CurrentSessionID";
    public const string KeyDalviRelAccountCreated = "DalviRelAccountCreated";
    public const string KeyDataSyncedFromServer = "DataSyncedFromServer";
    public const string KeySessionEsnActivityId = "Session_esnActivityId";
    public const string KeyUserBag = "user_bag";
    public const string KeyCurentLoggedPlayerSessionId = "CurentLoggedPlayerSessionID";
    public const string KeyDatabaseRestoredE = "DatabaseRestored_E";
    public const string KeyNetworkName = "NetworkName";
    public const string KeySecurity = "Security";
    public const string KeyPassword = "Password";
}
