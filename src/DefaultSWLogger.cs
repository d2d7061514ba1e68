/*
 * Implements the wrapper's ILogger by writing each message to the Unity console with an "SW" level
 * prefix, using LogError and LogWarning for errors and warnings; LogFilePath is empty because no
 * file is written.
 */
using DalviRelWrapper.Interfaces;
using UnityEngine;

public class DefaultSWLogger : DalviRelWrapper.Interfaces.ILogger
{
    public string LogFilePath { get { return string.Empty; } }

    public void Debug(string value)
    {
        UnityEngine.Debug.Log("SW DEBUG: " + value);
    }

    public void Error(string value)
    {
        UnityEngine.Debug.LogError("SW ERROR: " + value);
    }

    public void Info(string value)
    {
        UnityEngine.Debug.Log("SW INFO: " + value);
    }

    public void Warning(string value)
    {
        UnityEngine.Debug.LogWarning("SW WARNING: " + value);
    }
}
