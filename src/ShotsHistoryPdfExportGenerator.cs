using System.Collections;
using System.Collections.Generic;
using iTextSharp.text;
using UnityEngine;
using Font = iTextSharp.text.Font;

/// <summary>
/// Writes a shots history PDF through the export service: the page header with the logo, one
/// table per group (its club header, a row per shot) with the CSV export's columns, the notes.
/// </summary>
public static class ShotsHistoryPdfExportGenerator
{
    private const string LogoPath = "Textures/Logo";

    public static IEnumerator GenerateShotsHistoryPdf(IShotHistoryExport service, string path, string activityType,
        string activityDate, string playerName, string notes, List<SessionDataSort> sessionDataSort)
    {
        yield return service.CreateDocument(path, activityType, activityDate, playerName, Resources.Load<Texture2D>(LogoPath));

        var separators = ShotsHistoryCsvExport.SectionStarts;
        foreach (var group in sessionDataSort)
        {
            service.CreateTable(ShotsHistoryCsvExport.Sections, ShotsHistoryCsvExport.Headers, separators);
            var dispersion = group.HistoryDispersionData.FullDispersionData;
            service.AddClubHeader(ShotsHistoryCsvExport.Title(group), dispersion.IsDispersionAvailable
                ? string.Format("{0} {1:0.#} {2}", LocalizationManager.GetLocalizedString("ProfileHistory_Dispersion"),
                    UnitsConverter.Instance.GetDistance(dispersion.ShotTotalDispersion), UnitsConverter.CurrentDistanceUnitsShort)
                : string.Empty);
            for (var i = 0; i < group.shots.Count; i++)
                service.AddRow(ShotsHistoryCsvExport.Row(i + 1, group.shots[i]), BaseColor.BLACK, Font.NORMAL, BaseColor.WHITE, separators);
            service.CloseCurrentTable();
        }

        service.AddNotes(notes);
        service.CloseDocument();
    }
}
