using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Writes the Bag Mapping results into one PDF under Export/: a template page per results page
/// (title, game date, page number), each holding the picture of that page's graph.
/// </summary>
public class BmPdfExportController : ExportController
{
    private const string TemplateName = "BagMapping_Export_Template.pdf";
    private const string HeaderField = "Header";
    private const string DateField = "Date";
    private const string PageField = "Page";

    private readonly IGameExport _service = new iTextSharpPdfService();

    /// <summary>
    /// One page for each results page: the two overviews, then one a club.
    /// </summary>
    public IEnumerator ExportGameData(BagMappingGameData gameData)
    {
        var pagesCount = gameData.Points.Count + 2;
        for (var page = 1; page <= pagesCount; page++)
        {
            yield return _service.AddAndFillTemplate(TemplateName, new Dictionary<string, string>
            {
                { HeaderField, LocalizationManager.GetLocalizedString("BagMapping_Results") },
                { DateField, gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo) },
                { PageField, string.Format(LocalizationManager.GetLocalizedString("BagMapping_PageOf"), page, pagesCount) }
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
        var path = GenerateDocumentPath("BagMapping", "pdf");
        _service.SaveFinalDocument(path);
        FinalizeExport(path);
    }
}
