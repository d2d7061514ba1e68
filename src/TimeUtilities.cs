using System;

public static class TimeUtilities
{
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Seconds from the Unix epoch to the time.
    /// </summary>
    public static int GetEposhTimeFor(DateTime time)
    {
        return (int)(time.ToUniversalTime() - Epoch).TotalSeconds;
    }

    public static DateTime GetDateTimeFromEposh(int seconds)
    {
        return Epoch.AddSeconds(seconds);
    }
}
