/*
 * Fills a stats window. When it is shown with a user logged in, it loads practice, challenge and
 * combined activity reports from DatabaseManager and writes count and hour totals into three label
 * sets. It then plots activity counts per period through StatsGraph. The slider picks the period:
 * at 0 or below it uses the last five weeks from Monday, at 1 or above the last eight calendar
 * months. The toggles choose which report list is counted. A date panel is shown for each period,
 * and the Y axis maximum is rounded up so the axis labels step evenly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIStatsManager : MonoBehaviour
{
    public StatsGraph graph;
    public Transform spawnParent;
    public Toggle practiceToggle;
    public Toggle challengeToggle;
    public Toggle overallToggle;

    [SerializeField]
    public List<GameObject> DateInfoPanels = new List<GameObject>();

    public Slider _sliderStatsView;

    public Text[] practiceLabel;
    public Text[] challengeLabels;
    public Text[] overallLabels;
    public Text[] YAxisLabels;

    // Points lists
    private List<DataPoint> practicePointsList = new List<DataPoint>();
    private List<DataPoint> challengePointsList = new List<DataPoint>();
    private List<DataPoint> allPointsList = new List<DataPoint>();

    private readonly List<GameObject> objectList = new List<GameObject>();

    public const int numWeeksToShow = 5;
    public const int numMonthsToDisplay = 8;

    /// <summary>
    /// Localisation keys indexed by DateTime.Month - 1.
    /// </summary>
    private readonly string[] months = new string[] { "ProfileStats_Jan", "ProfileStats_Feb", "ProfileStats_March",
                                    "ProfileStats_April", "ProfileStats_May", "ProfileStats_June", "ProfileStats_July",
                                    "ProfileStats_Aug", "ProfileStats_Sept", "ProfileStats_Oct", "ProfileStats_Nov",
                                    "ProfileStats_Dec"};

    private void GetReports()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            practicePointsList = DatabaseManager.GetReportForPractice().ToList();
            challengePointsList = DatabaseManager.GetReportForChallenge().ToList();
            allPointsList = DatabaseManager.GetReportForAll().ToList();
            SetActivityValues();
        }
        OpenStats();
    }

    private void SetActivityValues()
    {
        DataSummary practiceSummary = DatabaseManager.GetActivitiesReportForPractice();
        // Divides Time by 3600, turning seconds into hours; this is why SetToggleLabel is called
        // with wholeHours true and does not divide again.
        practiceSummary.Time = practiceSummary.Time / 3600f;

        SetToggleLabel(practiceSummary, practiceLabel, true);

        DataSummary nonPracticeSummary = DatabaseManager.GetActivitiesReportForNonPractice();
        nonPracticeSummary.Time = nonPracticeSummary.Time / 3600f;

        SetToggleLabel(nonPracticeSummary, challengeLabels, true);

        // The overall labels show the sum of the two summaries, already in hours.
        var allSummary = new DataSummary
        {
            Time = practiceSummary.Time + nonPracticeSummary.Time,
            Count = practiceSummary.Count + nonPracticeSummary.Count
        };

        SetToggleLabel(allSummary, overallLabels, true);
    }

    public void ShowWindow(bool show)
    {
        if (show)
        {
            GetReports();

            var animator = GetComponent<ShowHideAnimationHelper>();
            if (animator == null) return;
            animator.Show(true);
        }
        else
        {
            var animator = GetComponent<ShowHideAnimationHelper>();
            if (animator == null) return;
            animator.Show(false);
        }
    }

    /// <summary>
    /// labels[0] gets the count and labels[1] the rounded hours; both are reset to "0" first, so a
    /// null summary leaves zeros. The other branch converts seconds itself and clamps negatives to
    /// 0.
    /// </summary>
    private void SetToggleLabel(DataSummary data, Text[] labels, bool wholeHours)
    {
        labels[0].text = "0";
        labels[1].text = "0";

        if (data == null) return;

        if (wholeHours)
        {
            labels[0].text = data.Count.ToString();
            labels[1].text = Mathf.RoundToInt(data.Time).ToString();
        }
        else
        {
            labels[0].text = Mathf.Max(0, data.Count).ToString();
            labels[1].text = Mathf.RoundToInt(Mathf.Max(0, (data.Time / 3600f))).ToString();
        }
    }

    public void OpenStats()
    {
        DestroySpawnedObjects();
        // Only the slider's end values draw anything; a value strictly between 0 and 1 leaves the
        // graph as it was.
        if (_sliderStatsView.value <= 0)
        {
            SpawnWeeks();
        }
        else if (_sliderStatsView.value >= 1)
        {
            SpawnMonths();
        }
    }

    public void SpawnWeeks()
    {
        List<Vector2> graphPoints = new List<Vector2>();
        DateTime end = DateTime.Now;
        // The first period runs from the start of the current week up to now, so it is a partial
        // week.
        DateTime start = end.StartOfWeek(DayOfWeek.Monday);

        // Disable existing DateInfoPanels, otherwise on country presses, things double up
        DateInfoPanels.ForEach(g => g.SetActive(false));

        for (int i = 0; i < numWeeksToShow; i++)
        {
            int activityCount = GetCountOfActivitiesForPeriod(start, end);

            // If no panel exists, make one
            if (DateInfoPanels.Count <= i)
            {
                // Extra panels are clones of the first one, so DateInfoPanels must hold at least
                // one panel.
                GameObject newPanel = Instantiate(DateInfoPanels[0]);
                newPanel.transform.parent = DateInfoPanels[0].transform.parent;
                newPanel.transform.position = DateInfoPanels[0].transform.position;
                newPanel.transform.localScale = DateInfoPanels[0].transform.localScale;
                DateInfoPanels.Add(newPanel);
            }

            // Update the panel
            DateInfoPanels[i].SetActive(true);
            DateInfoPanels[i].GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedString(months[start.Month - 1]) + " " + start.Day;

            // Tell the graph comp to plot this point (x: week number, y: count)
            graphPoints.Add(new Vector2(i + 1, activityCount));

            // Steps back one week, reusing the current start as the previous end. Example: now
            // Wednesday the 10th, start Monday the 8th; the next period is the 1st to the 8th.
            end = start;
            start = start.AddDays(-7);
        }
        DrawGraphViaPoints(graphPoints);
    }

    private int GetCountOfActivitiesForPeriod(DateTime start, DateTime end)
    {
        // The interval is half-open [start, end), so an activity exactly on a boundary is counted
        // in one period only.
        Func<DataPoint, bool> isBetween = (data) => data.Start >= start && data.Start < end;

        // The practice toggle wins over the challenge toggle; with neither on, all activities are
        // counted.
        if (practiceToggle.isOn)
        {
            return practicePointsList.Count(isBetween);
        }

        if (challengeToggle.isOn)
        {
            return challengePointsList.Count(isBetween);
        }

        return allPointsList.Count(isBetween);
    }

    public void SpawnMonths()
    {
        DateInfoPanels.ForEach(g => g.SetActive(false)); // Disable existing DateInfoPanels, otherwise on country presses, things double up

        List<Vector2> graphPoints = new List<Vector2>(); // X|Y
        DateTime end = DateTime.Now;
        // The first period is the current month so far; each loop moves one whole calendar month
        // back.
        DateTime start = new DateTime(end.Year, end.Month, 1);

        for (int i = 0; i < numMonthsToDisplay; i++)
        {

            int activityCount = GetCountOfActivitiesForPeriod(start, end);

            // If no panel exists, make one
            if (DateInfoPanels.Count <= i)
            {
                GameObject newPanel = Instantiate(DateInfoPanels[0]);
                newPanel.transform.parent = DateInfoPanels[0].transform.parent;
                newPanel.transform.position = DateInfoPanels[0].transform.position;
                newPanel.transform.localScale = DateInfoPanels[0].transform.localScale;
                DateInfoPanels.Add(newPanel);
            }

            // Update the panel
            DateInfoPanels[i].SetActive(true);
            DateInfoPanels[i].GetComponentInChildren<Text>().text = LocalizationManager.GetLocalizedString(months[start.Month - 1]) + " " + start.Year;

            // Tell the graph comp to plot this point (x: month number, y: count)
            graphPoints.Add(new Vector2(i + 1, activityCount));

            end = start;
            start = start.AddMonths(-1);
        }
        DrawGraphViaPoints(graphPoints);
    }

    private int GetMaxYAxisValue(List<Vector2> points)
    {
        float maxY = points.Max(vector2 => vector2.y);
        float unitValue = maxY / 10;

        // Rounds the peak up to a multiple of 50: peak 40 gives 50, peak 73 gives unit 7.3, so
        // 5*(1+1)*10 = 100, and peak 120 gives 150.
        if (unitValue <= 5f) return 50;

        int baseValue = 5 * (((int)unitValue / 5) + 1);

        return baseValue * 10;
    }

    private void UpdateYAxisLabels(int maxValue)
    {
        // Integer step, so label i shows i*max/10, e.g. max 150 gives 0, 15, 30 and so on.
        var unitValue = maxValue / 10;

        for (var i = 0; i < YAxisLabels.Length; i++)
        {
            YAxisLabels[i].text = (unitValue * i).ToString();
        }
    }

    private void DrawGraphViaPoints(List<Vector2> points)
    {
        DateTime start;

        if(_sliderStatsView.value == 0)
        {
            start = GetStartDateWeeks();
        } else
        {
            start = GetStartDateMonths();
        }

        // The graph gets the span from an approximate start date back to today, together with the
        // points and the axis maximum.
        var timeSpan = DateTime.Today - start;

        var maxYAxisValue = GetMaxYAxisValue(points);

        UpdateYAxisLabels(maxYAxisValue);

        graph.CreateGraph(points, timeSpan, maxYAxisValue);
    }

    private void DestroySpawnedObjects()
    {
        foreach (GameObject go in objectList)
        {
            DestroyImmediate(go);
        }
        objectList.Clear();
    }

    private DateTime GetStartDateMonths() // for months
    {
        // Treats a month as 30 days, so eight months reach back 240 days.
        int daysInaMonth = 30;
        TimeSpan t = new TimeSpan(numMonthsToDisplay * daysInaMonth, 0, 0, 0);

        return DateTime.Today.Subtract(t);
    }

    private DateTime GetStartDateWeeks() // for weeks
    {
        int daysInaWeek = 7;
        // DayOfWeek counts Sunday as 0, so the span is 28 days plus 1..7; on a Wednesday it
        // reaches back 32 days.
        int todayOfTheWeek =(int)DateTime.Today.DayOfWeek + 1;

        TimeSpan t = new TimeSpan(4 * daysInaWeek + todayOfTheWeek, 0, 0, 0);
        return DateTime.Today.Subtract(t);
    }
}
