using System.Collections.Generic;
using iTextSharp;
using iTextSharp.text.pdf;
using UnityEngine;

/// <summary>
/// Page sizes are in PDF points at 72 per inch, so the default 612 x 792 is 8.5 x 11 inches. Check
/// the fit methods before adding a table or row, so a new page can start first.
/// </summary>
public interface PdfCreatorService
{
    void CreateNewDocument(string title, string author);

    string SaveDocument(string path, string docName);

    /// <summary>
    ///     set window width and height
    ///     <example>612 x 792</example>
    /// </summary>
    void AddPage(int width = 612, int height = 792);

    /// <summary>
    ///     Required explicitly set position and size
    /// </summary>
    void AddImage(string imagePath, float xInPercent, float yInPercent, float textureWidth, float textureHeight);

    /// <summary>
    /// Add header string to document
    /// </summary>
    void AddHeader(string header, string userName, int size);

    /// <summary>
    /// Creates table structure
    /// </summary>
    void CreateTable(string date, string clubName, List<string> headers = null);

    /// <summary>
    /// Adds prepared table to current page
    /// </summary>
    void AddTableToCurrentPage();

    /// <summary>
    /// Add data to current page
    /// </summary>
    void AddRow(List<string> data);

    /// <summary>
    /// Check, if new table can fit on current page
    /// </summary>
    bool IsTableCanFitOnCurrentPage();

    /// <summary>
    /// Check, if new row add to page size exceedes page size
    /// </summary>
    bool IsRowCanFitOnCurrentPage();
}
