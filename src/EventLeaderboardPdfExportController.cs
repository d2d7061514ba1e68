/*
 * Exports an event leaderboard as a PDF. A coroutine groups the activity's flights by player and
 * club and computes dispersion for each group. It then fills one leaderboard template page per 23
 * ranking rows, generates a shots-history PDF from the groups, appends that PDF and saves the
 * combined document. One service object serves both the leaderboard pages and the shot history.
 * BuildHistory must run before the page data is built, because the page total counts the history
 * groups.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

public class EventLeaderboardPdfExportController : ExportController
{
    private const string ActivityField = "Activity";
    private const string DateField = "Date";
    private const string PlayersField = "Players";
    private const string PageField = "Page";
    private const string HeaderField = "Header";
    private const string RankHeaderField = "RankHeader";
    private const string PlayerNameHeaderField = "PlayerNameHeader";
    private const string DistanceHeaderField = "DistanceHeader";
    private const string RankFieldTemplate = "Rank.{0}";
    private const string PlayerNameFieldTemplate = "PlayerName.{0}";
    private const string DistanceFieldTemplate = "Distance.{0}";

    /// <summary>
    /// Example: 50 leaderboard items give ceil(50/23) = 3 pages, and the third page holds items 46
    /// to 49.
    /// </summary>
    private const int RowsOnPage = 23;
    /// <summary>
    /// Counts groups per history page, used only for the page total; 10 groups give 2 history
    /// pages.
    /// </summary>
    private const int ShotHistorysOnPage = 7;

    private readonly IGameExport _service;
    private readonly IShotHistoryExport _shotsHistoryService;
    /// <summary>
    /// Holds one group per player and club pair, rebuilt on each export and passed to the
    /// shot-history generator.
    /// </summary>
    private readonly List<SessionDataSort> _globalSortedData = new List<SessionDataSort>();

    public EventLeaderboardPdfExportController()
    {
        _service = new iTextSharpPdfService();
        // The same instance is used through both interfaces; the explicit cast throws
        // InvalidCastException if the object lacks IShotHistoryExport.
        _shotsHistoryService = (IShotHistoryExport)_service;
    }

    public void SaveFinalDocument()
    {
        var path = GenerateDocumentPath("EventLeaderboard", "pdf");
        _service.SaveFinalDocument(path);
        FinalizeExport(path);
    }

    public IEnumerator ExportEventLeaderboard(EventLeaderboardData eventLeaderboardData, System.Action finishAction)
    {
        // A temporary GameObject hosts the coroutine runner for the nested coroutines and is
        // destroyed at the end.
        var helper = new GameObject().AddComponent<CoroutinesTool>();

        BuildHistory(eventLeaderboardData);
        
        // Must follow BuildHistory, since the page count reads _globalSortedData.
        var exportData = GetEventLeaderboardExportData(eventLeaderboardData);
        
        foreach (var page in exportData)
        {
            // Each template fill is awaited before the next starts, so the pages keep their order.
            yield return helper.StartCoroutine(_service.AddAndFillTemplate("EventLeaderboard_Export_Template.pdf",
                page, true));
        }

        var shotsHistoryPath = GenerateDocumentPath("ShotsHistory", "pdf");

        var username = LoginManager.IsUserLoggedIn
            ? $"{LoginManager.CurrentUserData.NickName}"
            : LocalizationManager.GetLocalizedString("Profile_Unregistered");

        yield return helper.StartCoroutine(
            ShotsHistoryPdfExportGenerator.GenerateShotsHistoryPdf(_shotsHistoryService, shotsHistoryPath,
                eventLeaderboardData.Activity, $"{eventLeaderboardData.DateTime:G}", username, string.Empty,
                _globalSortedData));

        // The history PDF is added after all leaderboard pages.
        _service.AddPdfToList(shotsHistoryPath);

        SaveFinalDocument();

        UnityEngine.Object.Destroy(helper.gameObject, 1);

        finishAction?.Invoke();
    }

    private void BuildHistory(EventLeaderboardData eventLeaderboardData)
    {
        List<TFlightData> flightDataList;
        var storage = CFlightDataStorage.instance;
        // The in-memory flight storage is used when it exists; otherwise the shots come from the
        // database for the event's ActivityId.
        if (storage != null)
        {
            flightDataList = storage.GetFlights();
        }
        else
        {
            flightDataList = DatabaseManager.GetHistoryShotsAsFlightData(eventLeaderboardData.ActivityId).ToList();
        }
        
        // Sorting and coloring happen before grouping, so groups appear in order of their first
        // sorted shot and take that shot's color.
        TFlightData.SortTFlightDataListByESN(ref flightDataList);
        ApplicationDataManager.instance.AssignTracerColorsToTFlightData(ref flightDataList);
        // Groups of an earlier export on this controller are dropped, so each export starts anew.
        _globalSortedData.Clear();
        foreach (var flightData in flightDataList)
        {
            var eventPlayer = flightData.eventPlayer;
            // This is a linear search that matches both player and club with Equals; each new pair
            // starts its own group.
            var playerClubGroup = _globalSortedData.FirstOrDefault(data =>
                data.eventPlayer.Equals(eventPlayer) && data.clubInfo.Equals(flightData.ClubInfo));
            if (playerClubGroup is null)
            {
                playerClubGroup = new SessionDataSort(flightData.ClubInfo, flightData.flightColor,
                    SwingTypes.Full, eventPlayer);
                _globalSortedData.Add(playerClubGroup);
            }

            playerClubGroup.shots.Add(flightData);
        }

        CalcDispersion();
    }

    private void CalcDispersion()
    {
        foreach (var sessionDataSort in _globalSortedData)
        {
            // A fresh dispersion object drops any data from an earlier export before the group's
            // shots are added.
            sessionDataSort.HistoryDispersionData.FullDispersionData = new ShotsDispersionData();
            foreach (var flightData in sessionDataSort.shots)
            {
                sessionDataSort.HistoryDispersionData.FullDispersionData.AddShot(flightData);
            }
        }
    }

    private List<Dictionary<string, string>> GetEventLeaderboardExportData(EventLeaderboardData eventLeaderboardData)
    {
        var exportData = new List<Dictionary<string, string>>();
        // With zero items this gives zero pages and no leaderboard page is built.
        var pagesCount = Mathf.CeilToInt(eventLeaderboardData.EventItems.Count / (float)RowsOnPage);
        var shotsPages = Mathf.CeilToInt(_globalSortedData.Count / (float)ShotHistorysOnPage);
        // History page numbers start after the leaderboard pages, for example at 3 when there are
        // 3 of them.
        _shotsHistoryService.SetOffsetStartPage(pagesCount);
        for (var i = 1; i <= pagesCount; i++)
        {
            var page = new Dictionary<string, string>();

            page.Add(ActivityField,
                LocalizationManager.GetLocalizedString("ProfileHistory_Activity") + ' ' +
                eventLeaderboardData.Activity);
            page.Add(DateField,
                LocalizationManager.GetLocalizedString("ProfileHistory_Date2") + ' ' +
                $"{eventLeaderboardData.DateTime:G}");
            page.Add(PlayersField,
                LocalizationManager.GetLocalizedString("ChallengeEvent_Players") + ": " +
                eventLeaderboardData.PlayersCount);
            // The total covers both kinds of page, so 3 leaderboard and 2 history pages make page
            // 1 of 5.
            page.Add(PageField, string.Format(LocalizationManager.GetLocalizedString("SkillsAssessment_PageOf"), i,
                pagesCount + shotsPages));
            page.Add(HeaderField, LocalizationManager.GetLocalizedString("ChallengeEvent_EvLeaderboard"));
            page.Add(RankHeaderField, LocalizationManager.GetLocalizedString("ChallengesMisc_Rank"));
            page.Add(PlayerNameHeaderField, LocalizationManager.GetLocalizedString("ChallengesMisc_PlayerName"));
            page.Add(DistanceHeaderField, eventLeaderboardData.PointsName);
            page.Add(DistanceFieldTemplate,
                LocalizationManager.GetLocalizedString("ChallengesMisc_PinDistance"));

            var rowOnPage = 0;
            // Page i covers items (i-1)*23 through (i-1)*23+22, so page 2 covers items 23 to 45.
            for (var j = (i - 1) * RowsOnPage; j < (i - 1) * RowsOnPage + RowsOnPage; j++)
            {
                // Stops on the last, partial page once the items run out.
                if (j > eventLeaderboardData.EventItems.Count - 1) break;

                // Row keys restart at 0 on each page, so item 23 fills Rank.0 on page 2.
                page.Add(string.Format(RankFieldTemplate, rowOnPage), eventLeaderboardData.EventItems[j].Rank);

                page.Add(string.Format(PlayerNameFieldTemplate, rowOnPage),
                    eventLeaderboardData.EventItems[j].PlayerName.ToUpper());
                
                page.Add(string.Format(DistanceFieldTemplate, rowOnPage),
                    eventLeaderboardData.EventItems[j].PinDistance);
                rowOnPage++;
            }

            exportData.Add(page);
        }

        return exportData;
    }
}
