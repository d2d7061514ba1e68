using System;
using System.IO;
using System.Diagnostics;
using UnityEngine;

public abstract class ExportController
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ExportController"/> class.
    /// </summary>
    protected ExportController()
    {
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Generates the document path and directory.
    /// </summary>
    /// <param name="prefix">The file name prefix.</param>
    protected string GenerateDocumentPath(string prefix, string extension)
    {
        // Build directory if it doesn't exist
        string dirPath = Application.persistentDataPath;
        string exportFolder = "Export";
        string fullDirPath = string.Format("{0}/{1}", dirPath, exportFolder);
        // This check lets the first export on a machine create the Export folder before anything
        // is written into it.
        if (!Directory.Exists(fullDirPath))
        {
            Directory.CreateDirectory(fullDirPath);
        }

        // Build the file name
        string fileName = string.Format("Export_{0}_{1:00}{2:00}{3:00}_{4:00}{5:00}{6:00}.{7}", prefix, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, extension);
        // Time fields are zero-padded to two digits, while the year prints in full, so "Report"
        // and "pdf" at 3 Jan 2024 09:05:07 give Export_Report_01032024_090507.pdf. Two exports
        // with the same prefix in one second get the same path.
        return string.Format("{0}/{1}", fullDirPath, fileName);
    }

    /// <summary>
    /// explorer's /select switch expects a Windows path, so the forward slashes from
    /// GenerateDocumentPath are swapped for backslashes first.
    /// </summary>
    protected void FinalizeExport(string fullPath)
    {
        // Ensuring the filepath uses backwards slashes
        fullPath = fullPath.Replace("/", "\\");

        // Opening the explorer with the directory selected, where there is one: the export is
        // written either way
        try { Process.Start("explorer.exe", "/select," + fullPath); }
        catch (System.ComponentModel.Win32Exception e) { AppLog.LogException(e); }
    }
    #endregion
}
