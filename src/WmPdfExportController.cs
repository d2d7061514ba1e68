using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UnityEngine;

/// <summary>
/// Writes the Wedge Matrix results into one PDF under Export/: the overall table on the first page,
/// then a template page (title, game date, page number) for each club's page, each holding the
/// picture of that page.
/// </summary>
public class WmPdfExportController : ExportController
{
    // The results-page template that Bag Mapping's export fills too.
    private const string TemplateName = "BagMapping_Export_Template.pdf";

    private readonly IGameExport _service = new iTextSharpPdfService();

    /// <summary>
    /// The clubs in the order of the results pages: by total or by carry.
    /// </summary>
    public IEnumerator ExportGameData(WedgeMatrixGameData gameData, bool isTotal)
    {
        var points = gameData.GetSortedPoints(isTotal);
        var pagesCount = points.Count + 1;
        var date = gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo);
        var tablePath = Path.Combine(Application.persistentDataPath, "WedgeMatrixTable.pdf");
        using (var stream = new FileStream(tablePath, FileMode.Create))
        {
            var document = new Document(PageSize.A4.Rotate());
            PdfWriter.GetInstance(document, stream);
            document.Open();
            document.Add(new Paragraph($"{LocalizationManager.GetLocalizedString("WedgeMatrix_OverallResults")}   {date}   {PageOf(1, pagesCount)}"));
            var table = new PdfPTable(5) { SpacingBefore = 20f };
            table.AddCell(LocalizationManager.GetLocalizedString(isTotal ? "BagMapping_Total" : "BagMapping_Carry"));
            foreach (SwingTypes swing in Enum.GetValues(typeof(SwingTypes)))
            {
                table.AddCell(swing.GetSwingTypeString());
            }

            foreach (var point in points)
            {
                table.AddCell(Club.GetLocalizedClubName(point.ClubInfo.ClubName));
                foreach (SwingTypes swing in Enum.GetValues(typeof(SwingTypes)))
                {
                    table.AddCell(WedgeMatrixGameData.DistanceText(point, swing, isTotal));
                }
            }

            document.Add(table);
            document.Close();
        }

        _service.AddPdfToList(tablePath);
        for (var page = 2; page <= pagesCount; page++)
        {
            yield return _service.AddAndFillTemplate(TemplateName, new Dictionary<string, string>
            {
                { "Header", string.Format(LocalizationManager.GetLocalizedString("WedgeMatrix_Club3"), page - 1, points.Count, Club.GetLocalizedClubName(points[page - 2].ClubInfo.ClubName)) },
                { "Date", date },
                { "Page", PageOf(page, pagesCount) }
            });
        }
    }

    /// <summary>
    /// Puts the picture under the page's header, as large as the page allows.
    /// </summary>
    public void ExportPageImage(Texture2D texture, int page, Action done)
    {
        _service.AddImage(page, texture, 0.05f, 0.05f, 0.9f, 0.8f);
        done?.Invoke();
    }

    public void SaveFinalDocument()
    {
        var path = GenerateDocumentPath("WedgeMatrix", "pdf");
        _service.SaveFinalDocument(path);
        FinalizeExport(path);
    }

    private static string PageOf(int page, int pagesCount)
    {
        return string.Format(LocalizationManager.GetLocalizedString("WedgeMatrix_PageOf"), page, pagesCount);
    }
}
