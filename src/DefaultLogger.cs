/*
 * Implements the wrapper's ILogger by writing each message to the Unity console with a level
 * prefix, using LogError and LogWarning for errors and warnings; LogFilePath is empty because no
 * file is written.
 */
using DalviRelWrapper.Interfaces;
using UnityEngine;

public class DefaultLogger : DalviRelWrapper.Interfaces.ILogger
{
    public string LogFilePath { get { return string.Empty; } }

    public void Debug(string value)
    {
        UnityEngine.Debug.Log("DEBUG: " + value);
    }

    public void Error(string value)
    {
        UnityEngine.Debug.LogError("ERROR: " + value);
    }

    public void Info(string value)
    {
        UnityEngine.Debug.Log("INFO: " + value);
    }

    public void Warning(string value)
    {
        UnityEngine.Debug.LogWarning("WARNING: " + value);
    }
}
