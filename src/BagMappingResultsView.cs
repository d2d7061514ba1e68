  /*
   * Shows bag-mapping results as numbered pages in a Unity UI: page 1 is a side overview, page 2 a
   * top overview, and each later page shows one point from the sorted list. Data comes either from
   * a controller given to one Init or from game data given to the other, and the private
   * properties choose between them. Show subscribes to the data's total-changed event and redraws;
   * the paging buttons change the current page and redraw through UpdateView; disabling the object
   * resets page and toggles. Export walks every page, screenshots each graph and hands the images
   * to a PDF export controller before saving.
   */
  using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingResultsView : MonoBehaviour
{
    /// <summary>
    /// Resources-relative path, so Create can load the prefab only if it sits under a Resources
    /// folder.
    /// </summary>
    public const string PathToPrefab = "Prefabs/BagMapping/BagMappingResultsView";


    [SerializeField] private Button _prevPointButton;
    [SerializeField] private Button _nextPointButton;
    [SerializeField] private Button _exportButton;
    [SerializeField] private Text _pointDate;
    [SerializeField] private Text _pointNumberLabel;
    [SerializeField] private BagMappingIndividualResultsView _individualView;
    [SerializeField] private BagMappingSideFinalResultsView _sideFinalOverview;
    [SerializeField] private BagMappingTopFinalResultsView _topFinalOverview;
    [SerializeField] private Toggle _totalToggle;
    [SerializeField] private Toggle _carryToggle;
    [SerializeField] private Slider _pdfExportProgressBar;
    [SerializeField] private GameObject _blockPanel;

    private IBagMappingGameType _controller;
    private BagMappingGameData _gameData;
    /// <summary>
    /// Cleared on every page change and set again once the new page has finished drawing; the
    /// export coroutine polls it before taking a screenshot.
    /// </summary>
    private bool _pageIsDone;

    private readonly WaitForSeconds _waitHalfSecond = new WaitForSeconds(0.5f);
    private readonly WaitForSeconds _waitOneSecond = new WaitForSeconds(1f);

    /// <summary>
    /// One-based: pages 1 and 2 are the overviews, and page 3 onward maps to sorted points.
    /// </summary>
    private int _currentPage = 1;

    /// <summary>
    /// Falls back to the directly set data when there is no controller or the controller has no
    /// game data.
    /// </summary>
    private IList<BagMappingPointSetup> Points =>
        _controller?.GameData == null ? _gameData.Points : _controller.GameData.Points;

    private IList<BagMappingPointSetup> SortedPoints =>
        _controller?.GameData == null ? _gameData.SortedPoints : _controller.GameData.SortedPoints;

    private BagMappingGameData GameData => _controller != null ? _controller.GameData : _gameData;

    private bool IsGameCompleted => _controller == null || _controller.IsGameCompleted;

    /// <summary>
    /// Instantiates the prefab under the object tagged MainCanvas, and throws if the prefab cannot
    /// be loaded or lacks this component.
    /// </summary>
    public static BagMappingResultsView Create()
    {
        var prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null)
        {
            throw new Exception($"There is no prefab for path: {PathToPrefab}");
        }

        var uiCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
        var view = Instantiate(prefab, uiCanvas.transform).GetComponent<BagMappingResultsView>();
        if (view == null)
        {
            throw new Exception($"BagMappingSetupView not attached to created GameObject");
        }

        return view;
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Subscribes before redrawing, so a change of total selection while shown redraws the page;
    /// UpdateView runs before activation so content is ready when visible, and hiding triggers
    /// OnDisable, which resets page and toggles.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            GameData.OnIsTotalChanged += OnIsTotalChanged;
            UpdateView();
        }
        else
        {
            GameData.OnIsTotalChanged -= OnIsTotalChanged;
        }

        gameObject.SetActive(show);
    }

    public void Init(IBagMappingGameType controller)
    {
        _controller = controller;
    }

    /// <summary>
    /// Unlike the controller overload, this one also returns to page 1.
    /// </summary>
    public void Init(BagMappingGameData gameData)
    {
        _gameData = gameData;
        ResetPageNumber();
    }

    private void Deinit()
    {
        ResetPageNumber();
        _totalToggle.isOn = false;
        _carryToggle.isOn = true;
        _individualView.Deinit();
        _sideFinalOverview.Deinit();
        _topFinalOverview.Deinit();
    }

    public void ResetPageNumber()
    {
        _currentPage = 1;
    }

    private void OnEnable()
    {
        // Added on every enable and removed on every disable, so it is registered once per enabled
        // period; the buttons are wired only once, in Start.
        _carryToggle.onValueChanged.AddListener(OnCarryChanged);
    }

    private void Start()
    {
        _prevPointButton.onClick.AddListener(OnPrevPageClick);
        _nextPointButton.onClick.AddListener(OnNextPageClick);
        _exportButton.onClick.AddListener(OnExportButtonClick);

        if (GameData != null)
        {
            // Restores the toggle from the stored data so the view opens in the last chosen mode.
            _totalToggle.isOn = GameData.IsTotalSelected;
        }
    }

    private void OnDisable()
    {
        // Disabling also resets the page and toggles, so the next show starts on page 1 with carry
        // selected; the listener is removed after, so the data follows the toggles back to carry.
        Deinit();
        _carryToggle.onValueChanged.RemoveListener(OnCarryChanged);
    }

    /// <summary>
    /// Ignores val and reads the total toggle, so the stored value always reflects whether total is
    /// on.
    /// </summary>
    private void OnCarryChanged(bool val)
    {
        if (GameData != null)
        {
            GameData.IsTotalSelected = _totalToggle.isOn;
        }
    }

    private void OnIsTotalChanged()
    {
        UpdateView();
    }

    private void OnNextPageClick()
    {
        // Moving forward needs at least one point and a page below Count + 2; clearing _pageIsDone
        // marks the new page as not yet drawn.
        if (Points != null && Points.Count > 0 && _currentPage < GetMaxPageNumber())
        {
            _currentPage++;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void OnPrevPageClick()
    {
        if (Points != null && Points.Count > 0 && _currentPage > 1)
        {
            _currentPage--;
            _pageIsDone = false;
            UpdateView();
        }
    }

    private void UpdateView()
    {
        // With no points everything is hidden, labels are emptied and the individual view is reset
        // with no point but still gets the gap settings.
        if (Points == null)
        {
            _individualView.gameObject.SetActive(false);
            _sideFinalOverview.gameObject.SetActive(false);
            _topFinalOverview.gameObject.SetActive(false);
            _exportButton.gameObject.SetActive(false);
            _pointDate.text = string.Empty;
            _pointNumberLabel.text = string.Empty;

            _individualView.Init(null, 0, 0, false, GameData.IntendedGap, GameData.GapTolerance, null);
            return;
        }


        _exportButton.gameObject.SetActive(true);
        var pagesNum = GetMaxPageNumber();
        var nextButtonState = _currentPage < pagesNum;
        var prevButtonState = _currentPage > 1;

        _nextPointButton.interactable = nextButtonState;
        // Child 0 is the button's arrow graphic, dimmed to grey while the button cannot be used.
        _nextPointButton.transform.GetChild(0).GetComponent<Graphic>().color = nextButtonState
            ? Color.white
            : new Color(0.4f, 0.4f, 0.4f, 1);

        _prevPointButton.interactable = prevButtonState;
        _prevPointButton.transform.GetChild(0).GetComponent<Graphic>().color = prevButtonState
            ? Color.white
            : new Color(0.4f, 0.4f, 0.4f, 1);

        // "D" is the long date pattern of the current localized culture.
        _pointDate.text = GameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper();
        _pointNumberLabel.SetLocalizedTextFormat("BagMapping_PageOf", _currentPage, pagesNum);

        switch (_currentPage)
        {
            case 1:
                ShowSideFinalOverview();
                break;
            case 2:
                ShowTopFinalOverview();
                break;
            default:
                ShowIndividualResults();
                break;
        }
    }

    private void ShowSideFinalOverview()
    {
        ShowHideTotalCarryToggles(true);
        _sideFinalOverview.Init(GameData);
        _individualView.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(false);
        _sideFinalOverview.gameObject.SetActive(true);
        // Overview pages draw at once, so they mark the page done here; the individual page
        // instead waits for its view's callback.
        _pageIsDone = true;
    }

    private void ShowTopFinalOverview()
    {
        ShowHideTotalCarryToggles(true);
        _topFinalOverview.Init(GameData);
        _individualView.gameObject.SetActive(false);
        _sideFinalOverview.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(true);
        _pageIsDone = true;
    }

    private void ShowIndividualResults()
    {
        ShowHideTotalCarryToggles(false);

        // Maps page to a 1-based point number: page 3 gives 1 and SortedPoints[0]; with 6 points,
        // page 8 gives 6 and SortedPoints[5].
        var index = _currentPage - 2;
        // The callback sets _pageIsDone when the individual view finishes, which
        // WaitUntilPageIsDone watches during export.
        _individualView.Init(SortedPoints[index - 1], index, SortedPoints.Count, GameData.IsTotalSelected,
            GameData.IntendedGap, GameData.GapTolerance, () => _pageIsDone = true);

        _sideFinalOverview.gameObject.SetActive(false);
        _topFinalOverview.gameObject.SetActive(false);
        _individualView.gameObject.SetActive(true);
    }

    private int GetMaxPageNumber()
    {
        if (Points == null)
        {
            return 0;
        }

        // The two overview pages come before the clubs, so 6 points give 8 pages.
        return Points.Count + 2;
    }

    private void ShowHideTotalCarryToggles(bool show)
    {
        _carryToggle.gameObject.SetActive(show);
        _totalToggle.gameObject.SetActive(show);
    }

    public void OnCloseButtonClicked()
    {
        // Closes directly when there is no controller or the game is not completed; a completed
        // game goes through the controller's exit popup instead.
        var closesAtOnce = _controller == null || _controller != null && !_controller.IsGameCompleted;


        if (closesAtOnce)
        {
            Show(false);
        }
        else
        {
            _controller.ShowExitPopup();
        }
    }

    private void OnExportButtonClick()
    {
        _pdfExportProgressBar.gameObject.SetActive(true);
        StartCoroutine(PdfExportProcess());
    }

    private IEnumerator PdfExportProcess()
    {
        _blockPanel.SetActive(true);
        // Steps are the data export, the two overview pages and one per point: with 6 points
        // stepsCount is 10, so progress runs 0.1, 0.2, 0.3, then 0.4 to 0.9 for the points and 1
        // after saving.
        var stepsCount = GameData.Points.Count + 4;
        Texture2D screenshot = null;

        var exportController = new BmPdfExportController();
        yield return StartCoroutine(exportController.ExportGameData(GameData));
        UpdateExportProgress(1f / stepsCount);

        // Screenshots start from page 1; the one-second wait gives the redrawn side overview time
        // to render.
        if (_currentPage != 1)
        {
            ResetPageNumber();
            UpdateView();
            yield return _waitOneSecond;
        }

        // The screenshot component is taken from the world camera of the main canvas.
        var screenshotTool = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>().worldCamera
            .GetComponent<WidgetScreenshotUGUI>();
        var pageNumber = 1;

        // Once each page image is exported, its callback drops the texture references and unloads
        // unused assets before the next page.
        Action<Texture2D, int, float> exportImageAction = (image, page, progress) =>
        {
            exportController.ExportPageImage(image, page, () =>
            {
                image = null;
                screenshot = null;
                Resources.UnloadUnusedAssets();
            });
            UpdateExportProgress(progress);
        };

        yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _sideFinalOverview.GraphTransform,
            tex => screenshot = tex));

        exportImageAction(screenshot, pageNumber++, 2f / stepsCount);
        // The top overview marks itself done at once, so a fixed one-second wait is used here
        // instead of WaitUntilPageIsDone.
        OnNextPageClick();
        yield return _waitOneSecond;

        yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _topFinalOverview.GraphTransform,
            tex => screenshot = tex));

        exportImageAction(screenshot, pageNumber++, 3f / stepsCount);

        // Each step advances one page and waits for the individual view's done callback before
        // capturing its graph.
        for (var i = 0; i < GameData.Points.Count; i++)
        {
            OnNextPageClick();
            yield return StartCoroutine(WaitUntilPageIsDone());
            yield return StartCoroutine(MakeScreenshotOf(screenshotTool, _individualView.GraphTransform,
                tex => screenshot = tex));
            exportImageAction(screenshot, pageNumber++, (i + 4f) / stepsCount);
        }

        // Returns the view to page 1 and allows half a second before the document is saved.
        ResetPageNumber();
        UpdateView();
        yield return _waitHalfSecond;
        exportController.SaveFinalDocument();
        UpdateExportProgress(1f);
        FinishExport();
        _blockPanel.SetActive(false);
    }

    private IEnumerator WaitUntilPageIsDone()
    {
        while (!_pageIsDone)
        {
            yield return _waitHalfSecond;
        }
    }

    /// <summary>
    /// Turns the callback-based screenshot into a coroutine by checking at each frame end until the
    /// callback has run, then passes the texture on.
    /// </summary>
    private IEnumerator MakeScreenshotOf(WidgetScreenshotUGUI screenshotComponent, RectTransform sourceTransform,
        Action<Texture2D> resultAction)
    {
        var isComplete = false;
        Texture2D texture = null;

        screenshotComponent.MakeScreenshotOf(sourceTransform, tex =>
        {
            texture = tex;
            isComplete = true;
        });

        while (!isComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        resultAction(texture);
    }

    private void UpdateExportProgress(float progress)
    {
        _pdfExportProgressBar.value = progress;
    }

    private void FinishExport()
    {
        _pdfExportProgressBar.gameObject.SetActive(false);
    }
}
