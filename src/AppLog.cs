using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The app's log, written to the engine's console and to this session's log file; the file of the
/// session before is kept beside it.
/// </summary>
public static class AppLog
{
    private const string CurrentLogName = "log.txt";
    private const string PreviousLogName = "log_previous.txt";
    private static readonly object Lock = new object();
    private static string _folder;

    public static void Log(string message)
    {
        Debug.Log(message);
        Write(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
        Write("ERROR: " + message);
    }

    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
        Write("EXCEPTION: " + exception);
    }

    /// <summary>
    /// Mails this session's log file, or the one before, to the address of the GOLF_LOG_EMAIL setting.
    /// </summary>
    public static void SendToEmail(bool current)
    {
        string address = Environment.GetEnvironmentVariable("GOLF_LOG_EMAIL");
        string path = Path.Combine(Application.persistentDataPath, current ? CurrentLogName : PreviousLogName);
        if (string.IsNullOrEmpty(address) || !File.Exists(path))
        {
            LogError("The log can't be sent: no address set or no log file at " + path);
            return;
        }
        try
        {
            new SmtpEmailSender().SendMail(address, (current ? "Current" : "Previous") + " session log", "The app's log is attached.", path);
        }
        catch (Exception e)
        {
            LogError("The log could not be sent: " + e.Message);
        }
    }

    /// <summary>
    /// The first line written in a data folder starts its session's file; the file before is kept.
    /// </summary>
    private static void Write(string message)
    {
        string folder = Application.persistentDataPath;
        string path = Path.Combine(folder, CurrentLogName);
        lock (Lock)
        {
            try
            {
                if (folder != _folder)
                {
                    _folder = folder;
                    Directory.CreateDirectory(folder);
                    if (File.Exists(path))
                        File.Copy(path, Path.Combine(folder, PreviousLogName), true);
                    File.WriteAllText(path, string.Empty);
                }
                File.AppendAllText(path, $"{DateTime.Now:O} {message}{Environment.NewLine}");
            }
            catch (IOException)
            {
            }
        }
    }
}
