/// <summary>
/// SQL that creates the Version and OfflineUse tables; "if not exists" lets it rerun harmlessly.
/// </summary>
public static class DBQueries
{
    public const string CreateVersion ="CREATE TABLE if not exists [Version] ([VersionId] NVARCHAR  NULL)";

    public const string CreateOfflineUse = "CREATE TABLE if not exists [OfflineUse] ([lastOnlineDate] TEXT NULL, [offlineDaysTimeout] INTEGER DEFAULT 1)";
}
