using System;
using UnityEngine;

/// <summary>
/// The app's log, written to the engine's console.
/// </summary>
public static class AppLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
    }
}
