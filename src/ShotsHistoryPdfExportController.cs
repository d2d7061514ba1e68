using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Exports an activity's shots history as one PDF under Export/.
/// </summary>
public class ShotsHistoryPdfExportController : ExportController
{
    public IEnumerator ExportShotsHistory(string activityType, string activityDate, string playerName, string notes,
        List<SessionDataSort> sessionDataSort)
    {
        var path = GenerateDocumentPath("ShotsHistory", "pdf");
        yield return ShotsHistoryPdfExportGenerator.GenerateShotsHistoryPdf(new iTextSharpPdfService(), path, activityType,
            activityDate, playerName, notes, sessionDataSort);
        FinalizeExport(path);
    }
}
