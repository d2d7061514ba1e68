/*
 * Shows wedge matrix results over pages: page 1 holds the overall results and each further page
 * holds one club's point setup. The clubs are ordered by carry or total according to the toggles.
 * Data comes from a game controller when one was given to Init, otherwise from stored game data.
 * The sorted club lists are fetched on the first UpdateView and dropped in Deinit. PDF export
 * blocks input, exports the table data, steps through every club page taking a screenshot of its
 * graph, then returns to page 1 and saves the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class WedgeMatrixResultsView : MonoBehaviour
{
    public const string PathToPrefab = "Prefabs/WedgeMatrix/WedgeMatrixResultsView";

    [SerializeField]
    private Text _dateLabel;
    [SerializeField]
    private Text _pageLabel;
    [SerializeField]
    private Text _titleLabel;
    [SerializeField]
    private Button _prevButton;
    [SerializeField]
    private Button _nextButton;
    [SerializeField]
    private Toggle _carryToggle;
    [SerializeField]
    private Toggle _totalToggle;
    [SerializeField]
    private Button _exportButton;
    [SerializeField]
    private Slider _exportProgress;

    [SerializeField]
    private WedgeMatrixOverallResultsView _overallResults;
    [SerializeField]
    private WedgeMatrixIndividualResultsView _individualResults;

    [SerializeField]
    private GameObject _blockPanel;

    private IWedgeMatrixGameType _controller;
    private WedgeMatrixGameData _gameData;

    /// <summary>
    /// Page 1 is the overall view; pages 2 to MaxPageNumber are the clubs.
    /// </summary>
    private int _currentPage = 1;

    private readonly WaitForSeconds _waitHalfSecond = new WaitForSeconds(0.5f);
    private readonly WaitForSeconds _waitOneSecond = new WaitForSeconds(1f);

    /// <summary>
    /// The controller takes precedence whenever it is set, even if stored data was also given.
    /// </summary>
    private WedgeMatrixGameData GameData { get { return _controller != null ? _controller.GameData : _gameData; } }

    private IList<WedgeMatrixPointSetup> _sortedPointsCarry;
    private IList<WedgeMatrixPointSetup> _sortedPointsTotal;

    /// <summary>
    /// One overall page plus one page per point: 4 clubs give 5 pages.
    /// </summary>
    private int MaxPageNumber { get { return GameData.Points.Count + 1; } }

    #region Unity Lifecycle

    public static WedgeMatrixResultsView Create()
    {
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            throw new Exception("There is no prefab for path: " + PathToPrefab);
        }
        // Needs an object tagged MainCanvas; the view is instantiated as its child.
        var canvasGO = GameObject.FindGameObjectWithTag("MainCanvas");

        GameObject resultsView = Instantiate(prefab, canvasGO.transform);
        WedgeMatrixResultsView result = resultsView.GetComponent<WedgeMatrixResultsView>();
        if (result == null)
        {
            throw new Exception("BagMappingSetupView not attached to created GameObject");
        }
        return result;
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    private void Start()
    {
        // Only the carry toggle triggers a redraw, and that redraw reads the total toggle's state.
        _exportButton.onClick.AddListener(OnPdfExportClicked);
        _carryToggle.onValueChanged.AddListener(OnCarryChanged);
        _prevButton.onClick.AddListener(OnPrevButtonClick);
        _nextButton.onClick.AddListener(OnNextButtonClick);
    }

    public void Show(bool show)
    {
        if (show)
        {
            // The content is refreshed before activation, so the view appears already filled.
            UpdateView();
        }
        gameObject.SetActive(show);
    }

    #endregion

    public void Init(IWedgeMatrixGameType controller)
    {
        _controller = controller;
        _overallResults.Init(controller);
        // Setting isOn raises onValueChanged when the value changes, so once Start has attached
        // the listener this can redraw the view.
        _totalToggle.isOn = controller.GameData.IsTotalSelected;
        _carryToggle.isOn = !_totalToggle.isOn;
    }

    /// <summary>
    /// Unlike the controller overload, this one resets the page and leaves the toggles as they are.
    /// </summary>
    public void Init(WedgeMatrixGameData gameData)
    {
        _gameData = gameData;
        _overallResults.Init(gameData);
        ResetPageNumber();
    }

    public void Deinit()
    {
        ResetPageNumber();

        _totalToggle.isOn = false;
        _carryToggle.isOn = true;

        _individualResults.CleanUp();

        // Both lists are null until UpdateView fills them, so a view not shown since the last
        // Deinit has none to clear.
        _sortedPointsCarry?.Clear();
        _sortedPointsCarry = null;

        _sortedPointsTotal?.Clear();
        _sortedPointsTotal = null;
    }

    #region Button handlers

    private void ResetPageNumber()
    {
        _currentPage = 1;
    }

    private void OnCarryChanged(bool val)
    {
        UpdateView();
    }

    /// <summary>
    /// Cleared on navigation and set once a page has been drawn; export polls it through
    /// WaitUntilPageIsDone.
    /// </summary>
    private bool _pageIsDone;
    private void OnNextButtonClick()
    {
        if (_currentPage < MaxPageNumber)
        {
            _currentPage++;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void OnPrevButtonClick()
    {
        if (_currentPage > 1)
        {
            _currentPage--;
            _pageIsDone = false;
            UpdateView();
        }
    }
    #endregion

    private void UpdateView()
    {
        // The lists are fetched once and reused, so later changes to the points show only after
        // Deinit clears them.
        if(_sortedPointsCarry == null || _sortedPointsTotal == null)
        {
            _sortedPointsCarry = GameData.GetSortedPoints(false);
            _sortedPointsTotal = GameData.GetSortedPoints(true);
        }
        // navigation
        var isNextActive = _currentPage < MaxPageNumber;
        var isPrevActive = _currentPage > 1;
        _nextButton.interactable = isNextActive;
        // The first child's graphic is dimmed to grey when the button is disabled.
        _nextButton.transform.GetChild(0).GetComponent<Graphic>().color = isNextActive ? Color.white : new Color(0.4f, 0.4f, 0.4f, 1);
        _prevButton.interactable = isPrevActive;
        _prevButton.transform.GetChild(0).GetComponent<Graphic>().color = isPrevActive ? Color.white : new Color(0.4f, 0.4f, 0.4f, 1);

        // Long date pattern of the current localization culture, upper-cased.
        _dateLabel.text = GameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper();
        _pageLabel.SetLocalizedTextFormat("WedgeMatrix_PageOf", _currentPage, MaxPageNumber);

        switch (_currentPage)
        {
            case 1:
                ShowOverallResults();
                break;
            default:
                ShowIndividualResults();
                break;
        }
    }

    private void ShowOverallResults()
    {
        ShowHideTotalCarryToggles(true);
        _titleLabel.SetLocalizedText("WedgeMatrix_OverallResults");
        _overallResults.UpdateView(_totalToggle.isOn);
        _individualResults.gameObject.SetActive(false);
        _overallResults.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowIndividualResults()
    {
        ShowHideTotalCarryToggles(false);
        // Page 2 maps to index 0, so with 4 clubs page 5 shows index 3, taken from the list that
        // matches the total toggle.
        WedgeMatrixPointSetup pointSetup = !_totalToggle.isOn ? _sortedPointsCarry[_currentPage - 2] : _sortedPointsTotal[_currentPage - 2];
        // The club counter excludes the overview page: page 3 of 5 is shown as club 2 of 4.
        _titleLabel.SetLocalizedTextFormat("WedgeMatrix_Club3", _currentPage - 1, MaxPageNumber - 1, Club.GetLocalizedClubName(pointSetup.ClubInfo.ClubName));
        _individualResults.UpdateView(pointSetup, _totalToggle.isOn);
        _overallResults.gameObject.SetActive(false);
        _individualResults.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowHideTotalCarryToggles(bool show)
    {
        _carryToggle.gameObject.SetActive(show);
        _totalToggle.gameObject.SetActive(show);
    }

    public void OnCloseButtonClicked()
    {
        // With stored data only, or while the game is still running, the view just hides; a
        // completed game asks the controller for its exit popup.
        if (_controller == null || (_controller != null && !(_controller.IsGameCompleted)))
        {
            Show(false);
        }
        else
        {
            _controller.ShowExitPopup();
        }
    }

    #region PDF export

    private void OnPdfExportClicked()
    {
        _exportProgress.gameObject.SetActive(true);
        StartCoroutine(PdfExportProcess());
    }

    private IEnumerator PdfExportProcess()
    {
        _blockPanel.SetActive(true);

        // The progress steps are the start, one per club page and the end: 4 clubs give 7, so
        // progress goes 1/7, then 3/7 to 6/7 for the clubs, then 1.
        int stepsCount = GameData.Points.Count + 3;

        UpdateExportProgress(1f / stepsCount);

        // Export table data to PDF
        var exportController = new WmPdfExportController();
        // The table export finishes before any page is screenshotted.
        yield return StartCoroutine(exportController.ExportGameData(GameData, _totalToggle.isOn));

        Texture2D screenshot = null;
        WidgetScreenshotUGUI screenshotTool = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>().worldCamera.GetComponent<WidgetScreenshotUGUI>();

        // Image pages are numbered from 2, one per club in display order.
        var pageNumber = 2;
        // Hands the image to the export controller, whose callback drops the references and
        // unloads unused assets to free texture memory.
        Action<Texture2D, int, float> exportImageAction = (image, page, progress) =>
        {
            exportController.ExportPageImage(image, page, () =>
            {
                // unload image
                image = null;
                screenshot = null; //just in case
                Resources.UnloadUnusedAssets();
            });

            UpdateExportProgress(progress);
        };

        // Navigate to first page and export views
        if (_currentPage != 1)
        {
            _currentPage = 1;
            UpdateView();
            yield return _waitOneSecond;
        }

        for (int i = 0; i < GameData.Points.Count; i++)
        {
            // The click clears _pageIsDone and UpdateView sets it again synchronously, so the wait
            // ends after its first half-second step.
            OnNextButtonClick();
            // wait while page is building
            yield return StartCoroutine(WaitUntilPageIsDone());

            // make screenshot and export to PDF
            yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _individualResults.GraphTransform, (tex) =>
            {
                screenshot = tex;
            }));

            exportImageAction(screenshot, pageNumber++, (i + 3f) / stepsCount);
        }

        // Returns the view to the overview page that was shown when the export began.
        ResetPageNumber();
        UpdateView();
        yield return _waitHalfSecond;

        // Save final PDF doc to file. This may take some time.
        exportController.SaveFinalDocument();

        UpdateExportProgress(1);
        FinishExport();
        _blockPanel.SetActive(false);
    }

    private IEnumerator WaitUntilPageIsDone()
    {
        // The do-while yields at least once, so each page waits at least half a second even if it
        // is already drawn.
        do
        {
            yield return _waitHalfSecond;
        }
        while (!_pageIsDone);
    }

    private IEnumerator MakeScreenshotOf(WidgetScreenshotUGUI screenshotComponent, RectTransform sourceTransform, Action<Texture2D> resultAction)
    {
        bool isComplete = false;
        Texture2D texture = null;

        screenshotComponent.MakeScreenshotOf(sourceTransform, (tex) =>
        {
            texture = tex;
            isComplete = true;
        });

        // Checks once per frame, after rendering, until the screenshot callback has run.
        while (!isComplete)
        {
            yield return new WaitForEndOfFrame();
        }
        resultAction.Invoke(texture);
    }

    private void UpdateExportProgress(float progress)
    {
        _exportProgress.value = progress;
    }
    private void FinishExport()
    {
        _exportProgress.gameObject.SetActive(false);
    }
    #endregion
}
