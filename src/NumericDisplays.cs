/*
 * Shows the measured values of one selected shot on dials and labels, and keeps a sibling static
 * display in step with it. Start wires settings callbacks, shot start and end events and button
 * listeners. While a shot is in flight, FixedUpdate polls storage for the newest flight and
 * refreshes the distance pair. AnimateData, ResetDials and the prev/next handlers read the shot at
 * _selectedShot, a 1-based index where 0 means none. SetPanels must run before any dial is reset
 * or animated, because it assigns offline and may swap mainDistanceDisplay for the current game
 * type.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NumericDisplays : MonoBehaviour
{
    /// <summary>
    /// When true the main display shows carry plus roll and the secondary shows carry; when false
    /// the two are swapped.
    /// </summary>
    private bool isMainDistanceTotalDistance = true;
    //~=========Panel Data=========~//
    private Coroutine _clubDataCoroutine;
    /// <summary>
    /// Text color for every dial except club speed, which uses a partner color when a third-party
    /// club head speed is present.
    /// </summary>
    private readonly Color32 defColor = Color.white;

    [SerializeField] public NumericData backSpin;
    [SerializeField] public NumericData launchAngle;
    [SerializeField] public NumericData ballSpeed;
    [SerializeField] public NumericData clubSpeed;
    [SerializeField] public NumericData sideAngle;
    [SerializeField] public NumericData sideSpin;
    /// <summary>
    /// Reassigned by SetPanels to a practice or leaderboard widget, so the serialized reference may
    /// not be the one in use.
    /// </summary>
    [SerializeField] public NumericData mainDistanceDisplay;
    [SerializeField] public NumericData secondaryDistanceDisplay;
    [SerializeField] public NumericData avgTotal;
    [SerializeField] public NumericData avgCarry;
    [SerializeField] public NumericData totalSpin;
    [SerializeField] public NumericData spinAxis;

    /// <summary>
    /// Chooses whether the single avgTotal widget shows the total or the carry average; avgCarry
    /// itself stays hidden.
    /// </summary>
    private bool isAvgTotalDisplay = true;
    public NumericData avgTotalDisplay => avgTotal;
    public NumericData avgCarryDisplay => avgCarry;

    /// <summary>
    /// 1-based shot position; 0 while no shot is selected.
    /// </summary>
    public int SelectedShot => _selectedShot;

    /// <summary>
    /// Set only in SetPanels, from the practice widget or the leaderboard view; stays null until a
    /// listed game type is set up, and the line-graph steps check it for null.
    /// </summary>
    private NumericData offline;

    public const string sTotal = "Menu_Total";
    public const string sCarry = "Menu_Carry";
    public const string sDistance = "Menu_Distance";
    public const string sTotalDistance = "Menu_TotalDistance";
    public const string sCarryDistance = "Menu_CarryDistance";
    public const string sAvgTotal = "Menu_AvgTotal";
    public const string sAvgCarry = "Menu_AvgCarry";
    
    /// <summary>
    /// Selected shot over shot count, for example shot 3 of 7 gives "3 / 7".
    /// </summary>
    private const string ShotNumberTemplate = "{0} / {1}";
    [SerializeField] private NumericData practiceOffline;
    [SerializeField] private NumericData practiceTotalYds;
    [SerializeField] private NumericData _shotHeight;
    [SerializeField] private NumericData _shotDescentAngle;
    [SerializeField] private Text _shotNumber;
    [SerializeField] private Button _nextShotButton;
    [SerializeField] private Button _prevShotButton;
    [SerializeField] private Button _spinAxisToggleButton;

    
    //Panels
    public GameObject [] practicePanels;

    private NumericDisplayStatic siblingNumericDisplay;

    //~=========Managers/Views=========~//
    private ClubDataView _clubDataView;
    [SerializeField] private LineGraphManager lineGraphManager;

    //MostRecentData
    private TFlightData mostRecentFlight;
    
    public const int maxYardage = 400; // this is the number that represnts the full position around the dial. starting from zero.
    /// <summary>
    /// Dial range for side angle; launchAngleEuler below is the range for launch and descent angle.
    /// </summary>
    public const int sideAngleEuler = 60;
    public const int launchAngleEuler = 90;
    
    //Caps
    public const int SpinMaxCap = 10000;
    /// <summary>
    /// The speed, offline and height caps are the dial ranges passed with each value.
    /// </summary>
    public const int SpeedMaxCap = 250;
    public const int OfflineMaxCap = 200;
    public const int HeightMaxCap = 200;

    //~=========Text=Overlay=Animation=========~//
    private float lastKnownGoodAvgDistance, lastKnownGoodAvgCarry;
    /// <summary>
    /// Set by AnimateData and cleared by ResetDials; decides whether SetDisplayForAvg animates
    /// fresh averages from storage or writes the cached last-known values.
    /// </summary>
    private bool animationIsRequested;
    /// <summary>
    /// While true, FixedUpdate writes zeros to the distance pair instead of the newest flight.
    /// </summary>
    private bool totalDistanceVisualReset;

    //~=========Leaderboard=========~//
    private LeaderboardMenuView _leaderboardMenuView;
    /// <summary>
    /// True from OnShotStarted until OnShotEnded; only then does FixedUpdate touch the distance
    /// displays.
    /// </summary>
    private bool _isUpdateDistancePanel;

    /// <summary>
    /// Storage index is _selectedShot - 1, so 0 asks storage for index -1.
    /// </summary>
    private int _selectedShot;
    /// <summary>
    /// Set by NewSession and cleared by ResetDials, so distances read zero until the next reset.
    /// </summary>
    private bool _isNewSession;

    /// <summary>
    /// The sibling is initialized before anything else can call into it. The settings callbacks are
    /// assigned with =, replacing any earlier handler instead of adding one.
    /// </summary>
    private void Start()
    {
        siblingNumericDisplay = CGameManager.instance.UiHolder.NumericDisplaysStatic;
        siblingNumericDisplay.Initialize();
        lineGraphManager.Initialize(true);

        _leaderboardMenuView = CGameManager.instance.UiHolder.ChallengesGameView;
        _clubDataView = CGameManager.instance.UiHolder.ClubDataView;

        CGameManager.instance.UiHolder.GameSettings.OnMainDistanceSettingChanged = OnMainDistanceSettingChanged;
        CGameManager.instance.UiHolder.GameSettings.OnBallSpinSettingChanged = OnBallSpinSettingChanged;

        // Removed again in Clean.
        CGameManager.instance.OnShotStarted += OnShotStarted;
        CGameManager.instance.OnShotEnded += OnShotEnded;

        _prevShotButton.onClick.AddListener(OnPrevShotButtonClick);
        _nextShotButton.onClick.AddListener(OnNextShotButtonClick);
        _spinAxisToggleButton.onClick.AddListener(OnSpinAxisToggleButtonClick);
    }

    /// <summary>
    /// Overwrites mostRecentFlight at every fixed step, so methods reading that field later see the
    /// newest stored flight, not necessarily the selected one.
    /// </summary>
    private void FixedUpdate()
    {
        mostRecentFlight = CFlightDataStorage.instance.GetMostRecentFlight();
        if (mostRecentFlight == null)
            return;

        if (_isUpdateDistancePanel)
        {
            // Passing null makes UpdateDistanceDisplay write zero carry and zero total.
            if (totalDistanceVisualReset || _isNewSession)
            {
                UpdateDistanceDisplay(null);
            }
            else
            {
                UpdateDistanceDisplay(mostRecentFlight);
            }
        }
    }

    public void Clean()
    {
        CGameManager.instance.OnShotStarted -= OnShotStarted;
        CGameManager.instance.OnShotEnded -= OnShotEnded;
    }

    /// <summary>
    /// Animates every dial from the selected shot. animationIsRequested is set before the null
    /// check, so later average refreshes animate even when no flight was found.
    /// </summary>
    public void AnimateData()
    {
        animationIsRequested = true;
        // With _selectedShot at 0 this asks for index -1 and returns on null.
        mostRecentFlight = CFlightDataStorage.instance.GetFlightData(_selectedShot - 1);
        if (mostRecentFlight == null)
            return;

        backSpin.AnimateData(mostRecentFlight.backSpin, SpinMaxCap, defColor);
        totalSpin.AnimateData(mostRecentFlight.totalSpin, SpinMaxCap, defColor);
        launchAngle.AnimateData(mostRecentFlight.launchAngle, launchAngleEuler, defColor);

        float speed = UnitsConverter.Instance.GetSpeed(mostRecentFlight.totalSpeedMPH);
        ballSpeed.AnimateData(speed, SpeedMaxCap, defColor);

        // The same extra arguments for side angle, side spin and spin axis appear in
        // UpdateShotDials and ToggleSpinAxis; keep all three sets matching so animated and stepped
        // values agree.
        sideAngle.AnimateData(mostRecentFlight.side, sideAngleEuler, defColor, 1.5f, true);
        sideSpin.AnimateData(mostRecentFlight.sideSpin, 5000, defColor, 200f, true);
        spinAxis.AnimateData(mostRecentFlight.spinAxis, 360, defColor, 3, true);
        
        // The averages are cached before SetDisplayForAvg so its non-animated path has current
        // numbers after a reset.
        lastKnownGoodAvgDistance = CFlightDataStorage.instance.GetAVGTotalDistance();
        lastKnownGoodAvgCarry = CFlightDataStorage.instance.GetAVGTotalCarry();
        SetDisplayForAvg();

        float offlineDistance = UnitsConverter.Instance.GetDistance(mostRecentFlight.offline);
        offline.AnimateData(offlineDistance, OfflineMaxCap, defColor);

        float distanceHeight = UnitsConverter.Instance.GetDistance(mostRecentFlight.maxHeight);
        _shotHeight.AnimateData(distanceHeight, HeightMaxCap, defColor);
        _shotDescentAngle.AnimateData(mostRecentFlight.descentAngle, launchAngleEuler, defColor);

        siblingNumericDisplay.AnimateData();

        // offline is non-null only after SetPanels, so this also keeps graph drawing out until
        // panels are set up.
        if (offline != null)
        {
            lineGraphManager.CreateLineGraph(mostRecentFlight, CGameManager.instance.IsReplay);
            DrawLines();
        }

        // Only one club-speed coroutine may run; a restart drops the older wait loop and its stale
        // flight.
        if (_clubDataCoroutine != null)
            StopCoroutine(_clubDataCoroutine);

        _clubDataCoroutine = StartCoroutine(AnimateClubData());

        UpdateShotNumber();
    }

    /// <summary>
    /// While the club data comes from a SkyPro source and a read is in progress, it waits in 0.1 s
    /// steps, then shows club speed. A third-party club head speed of 95 is converted and shown in
    /// the partner color; when it is null, clubSpeed is used in the default color.
    /// </summary>
    private IEnumerator AnimateClubData()
    {
        var wait = new WaitForSeconds(0.1f);
        // The shot being shown now; FixedUpdate moves the field to the newest flight meanwhile.
        TFlightData flight = mostRecentFlight;

        while (_clubDataView.IsSkyProSource && SkyProBLEManager.IsReadInProgress)
        {
            yield return wait;
        }

        var color3p = ClubData3pSettings.GetTextColorByPartnerId(flight.partnerId3p);
        float clubSpd = UnitsConverter.Instance.GetSpeed(flight.clubHeadSpeed3p ?? flight.clubSpeed);
        clubSpeed.AnimateData(clubSpd, SpeedMaxCap, flight.clubHeadSpeed3p != null ? color3p : defColor);
    }

    /// <summary>
    /// Null data gives zeros. Carry and roll are rounded separately before summing, so the total
    /// equals the shown carry plus roll: carry 150.6 and roll 10.6 give 151 + 11 = 162, not
    /// round(161.2) = 161.
    /// </summary>
    private void UpdateDistanceDisplay(TFlightData data)
    {
        float carry = data == null ? 0 : UnitsConverter.Instance.GetDistance(data.carry);
        float roll = data == null ? 0 : UnitsConverter.Instance.GetDistance(data.roll);
        float roundedCarry = Mathf.RoundToInt(carry);
        float roundedRoll = Mathf.RoundToInt(roll);
        
        if (isMainDistanceTotalDistance)
        {
            mainDistanceDisplay.UpdateData(roundedCarry + roundedRoll, maxYardage, defColor);
            secondaryDistanceDisplay.UpdateData(roundedCarry, maxYardage, defColor);
        }
        else
        {
            mainDistanceDisplay.UpdateData(roundedCarry, maxYardage, defColor);
            secondaryDistanceDisplay.UpdateData(roundedCarry + roundedRoll, maxYardage, defColor);
        }
    }
    /// <summary>
    /// Swaps the titles, redraws the selected shot's distances in the new order, forwards the
    /// change to the sibling, and ties the average mode to the same choice.
    /// </summary>
    private void OnMainDistanceSettingChanged(bool isTotal)
    {

        isMainDistanceTotalDistance = isTotal;
        mainDistanceDisplay.SetLocalizedTitle(isTotal ? sTotalDistance : sCarryDistance);
        secondaryDistanceDisplay.SetLocalizedTitle(isTotal ? sCarry : sTotal);
        
        // Skipped when nothing is selected, so no lookup is made at index -1.
        if(CFlightDataStorage.instance != null && _selectedShot > 0)
        {
            TFlightData selectedFlight =  CFlightDataStorage.instance.GetFlightData(_selectedShot - 1);
            UpdateDistanceDisplay(selectedFlight);
        }

        siblingNumericDisplay.OnMainDistanceSettingChanged(isTotal);
        UpdateAvg(isTotal);
    }

    private void UpdateAvg(bool switchToTotal)
    {
        isAvgTotalDisplay = switchToTotal;
        SetDisplayForAvg();
    }

    /// <summary>
    /// Re-renders the averages, ball speed and club speed from mostRecentFlight, which FixedUpdate
    /// may have moved to the newest flight.
    /// </summary>
    public void UpdateCurrentAvg()
    {
        SetDisplayForAvg()  ;

        if (mostRecentFlight != null)
        {
            float speed = UnitsConverter.Instance.GetSpeed(mostRecentFlight.totalSpeedMPH);
            ballSpeed.AnimateData(speed, SpeedMaxCap, defColor);

            if (_clubDataCoroutine != null)
                StopCoroutine(_clubDataCoroutine);

            _clubDataCoroutine = StartCoroutine(AnimateClubData());
        }

        siblingNumericDisplay.UpdateCurrentAvg();
    }

    /// <summary>
    /// Shows the offline distance without sign on a wider range, OfflineMaxCap + 300 = 500; an
    /// offline of -12.4 shows as 12.4.
    /// </summary>
    public void SetOfflineLabel()
    {
        if (offline != null && mostRecentFlight != null)
        {
            float offlineDistance = UnitsConverter.Instance.GetDistance(mostRecentFlight.offline);
            offline.UpdateData(Mathf.Abs(offlineDistance), OfflineMaxCap + 300, defColor);
        }
    }

    public void DrawLines()
    {
        lineGraphManager.DrawLines(_selectedShot);
    }

    /// <summary>
    /// With resetAvgDisplays, freshly cached averages are written without animation, because
    /// ResetDials just cleared animationIsRequested; AnimateData then re-animates the selected
    /// shot.
    /// </summary>
    public void ResetDials(bool resetAvgDisplays)
    {
        ResetDials();
        if (resetAvgDisplays)
        {
            lastKnownGoodAvgDistance = CFlightDataStorage.instance.GetAVGTotalDistance();
            lastKnownGoodAvgCarry = CFlightDataStorage.instance.GetAVGTotalCarry();
            SetDisplayForAvg(false);
        }
            
        AnimateData();
    }

    /// <summary>
    /// The distance pair is redrawn from the selected shot after the replay, since FixedUpdate
    /// wrote the newest flight to it while the replay ran.
    /// </summary>
    public void ResetDialsAfterReplay()
    {
        ResetDials();
        AnimateData();
        UpdateDistanceDisplay(CFlightDataStorage.instance.GetFlightData(_selectedShot - 1));
    }

    /// <summary>
    /// Clears the new-session and animation flags and returns every dial to its reset state;
    /// avgCarry is not reset because SetDisplayForAvg keeps it hidden.
    /// </summary>
    public void ResetDials()
    {
        _isNewSession = false;
        
        animationIsRequested = false;
        backSpin.Reset();
        totalSpin.Reset();
        launchAngle.Reset();
        ballSpeed.Reset();
        clubSpeed.Reset();
        sideAngle.Reset();
        sideSpin.Reset();
        spinAxis.Reset();
        // Reset is called on offline here without a null check, so SetPanels must have assigned it
        // first.
        offline.Reset();
        _shotHeight.Reset();
        _shotDescentAngle.Reset();
        mainDistanceDisplay.Reset();
        secondaryDistanceDisplay.Reset();
        avgTotalDisplay.Reset();

        if (offline != null)
        {
            lineGraphManager.DisableAllLines();
            lineGraphManager.ResetReplayCurve();
        }

        UpdateShotNumber();
    }

    /// <summary>
    /// ResetDials(true) clears _isNewSession, so the flag is set again afterwards. Selecting shot 0
    /// makes the label read "0 / n" and stops lookups until a shot starts.
    /// </summary>
    public void NewSession()
    {
        siblingNumericDisplay.NewSession();
        ResetDials(true);
        lineGraphManager.DeleteLines();
        _clubDataView.UpdateView();

        _isNewSession = true;
        _selectedShot = 0;

        UpdateShotNumber();
    }

    public void ForceDistanceDisplayZero(bool force)
    {
        totalDistanceVisualReset = force;
    }

    /// <summary>
    /// Picks which widgets act as the offline and main distance displays for the game type, then
    /// initializes every dial to zero with localized titles. Other game types fall to default and
    /// keep the earlier assignment.
    /// </summary>
    public void SetPanels()
    {
        var game = CGameManager.instance.currentGameType;

        switch (game)
        {
            case CGameManager.GAME_RULES_TYPE.Practice:
            case CGameManager.GAME_RULES_TYPE.SkillsAssessment:
            case CGameManager.GAME_RULES_TYPE.BagMapping:
            case CGameManager.GAME_RULES_TYPE.WedgeMatrix:
                _leaderboardMenuView.SetAllActive(false);
                foreach (var panel in practicePanels)
                {
                    panel.SetActive(true);
                }
                offline = practiceOffline;
                mainDistanceDisplay = practiceTotalYds;
                break;
            case CGameManager.GAME_RULES_TYPE.LongDrive:
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                foreach (var panel in practicePanels)
                {
                    panel.SetActive(false);
                }
                _leaderboardMenuView.SetButtonsActive(true);
                _leaderboardMenuView.SetDistancePanelsActive(false);
                offline = _leaderboardMenuView.GetOfflineDistanceNumericData();
                mainDistanceDisplay = _leaderboardMenuView.GetTotalDistanceNumericData();
                break;
            default:
                break;
        }

        //Data
        mostRecentFlight = CFlightDataStorage.instance.GetMostRecentFlight(); // new game

        
        
        
        backSpin.Initialize(0, SpinMaxCap, LocalizationManager.GetLocalizedString("Practice_BackSpin"),
            LocalizationManager.GetLocalizedString("Practice_Rpm2"));
        launchAngle.Initialize(0, launchAngleEuler, LocalizationManager.GetLocalizedString("Practice_LaunchAngle"),
            LocalizationManager.GetLocalizedString("Practice_Deg2"));
        ballSpeed.Initialize(0, SpeedMaxCap, LocalizationManager.GetLocalizedString("Practice_BallSpeed"),
            UnitsConverter.CurrentSpeedUnits);
        clubSpeed.Initialize(0, SpeedMaxCap, LocalizationManager.GetLocalizedString("Practice_ClubSpeed"),
            UnitsConverter.CurrentSpeedUnits);
        sideAngle.Initialize(0, sideAngleEuler, LocalizationManager.GetLocalizedString("Practice_SideAngle"),
            LocalizationManager.GetLocalizedString("Practice_Deg2"), true);
        sideSpin.Initialize(0, SpinMaxCap, LocalizationManager.GetLocalizedString("Practice_SideSpin"),
            LocalizationManager.GetLocalizedString("Practice_Rpm2"), true);
        spinAxis.Initialize(0, 360, LocalizationManager.GetLocalizedString("Practice_SpinAxis"),
            LocalizationManager.GetLocalizedString("Practice_Deg2"), true);
        totalSpin.Initialize(0, SpinMaxCap, LocalizationManager.GetLocalizedString("Practice_TotalSpin"),
            LocalizationManager.GetLocalizedString("Practice_Rpm2"));
        
        // The main title joins two localized strings, such as the total label and the distance
        // label, around a space.
        mainDistanceDisplay.Initialize(0, maxYardage,  LocalizationManager.GetLocalizedString(isMainDistanceTotalDistance ? sTotal : sCarry)+ " " +LocalizationManager.GetLocalizedString(sDistance));
        secondaryDistanceDisplay.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString(isMainDistanceTotalDistance ? sCarry : sTotal));
        avgTotal.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString(sAvgTotal), string.Empty);
        avgCarry.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString(sAvgCarry), string.Empty);
        // Applies the current average mode to the freshly initialized average widgets.
        SetDisplayForAvg();

        offline.Initialize(0, OfflineMaxCap, UnitsConverter.Instance.GetUnits("OFFLINE (yd)"));
        _shotHeight.Initialize(0, HeightMaxCap);
        _shotDescentAngle.Initialize(0, launchAngleEuler);
        // The count is written as 0 here, not read from storage.
        _shotNumber.text = string.Format(ShotNumberTemplate, 0, 0);
    }

    /// <summary>
    /// Flips between total and carry average and redraws at once.
    /// </summary>
    public void ToggleAverageDisplay()
    {
        isAvgTotalDisplay = !isAvgTotalDisplay;
        SetDisplayForAvg();
    }

    /// <summary>
    /// Stores the flag only; it takes effect at the next SetDisplayForAvg.
    /// </summary>
    public void SetAvgTotalDisplay(bool isTotalActive)
    {
        isAvgTotalDisplay = isTotalActive;
    }
    
    /// <summary>
    /// The average is shown in the avgTotal widget on both displays, with the carry widgets hidden;
    /// the mode changes only the title and the value source. Passing false forces the cached
    /// values, with no animation.
    /// </summary>
    private void SetDisplayForAvg(bool allowRequestedAnimation = true)
    {
        avgTotal.gameObject.SetActive(true);
        siblingNumericDisplay.avgTotalDisplay.gameObject.SetActive(true);
        avgCarry.gameObject.SetActive(false);
        siblingNumericDisplay.avgCarryDisplay.gameObject.SetActive(false);
        siblingNumericDisplay.SetAvgTotalDisplay(isAvgTotalDisplay);
        avgTotal.SetLocalizedTitle(isAvgTotalDisplay ? sAvgTotal : sAvgCarry);

        if (allowRequestedAnimation && animationIsRequested)
        {
            avgTotal.AnimateData(isAvgTotalDisplay
                ? CFlightDataStorage.instance.GetAVGTotalDistance()
                : CFlightDataStorage.instance.GetAVGTotalCarry(), maxYardage, defColor);
        }
        else
        {
            avgTotal.UpdateData(isAvgTotalDisplay
                ? lastKnownGoodAvgDistance
                : lastKnownGoodAvgCarry, maxYardage, defColor);
        }
    }

    public void ReplayShot()
    {
        CGameManager.instance.RequestShotReplay();
    }

    /// <summary>
    /// Passes the selected flight, null when nothing is selected, to the game manager; the display
    /// is rebuilt afterwards through ResetDisplayAfterDeleteShot.
    /// </summary>
    public void DeleteSelectedShot()
    {
        TFlightData selectedFlight = CFlightDataStorage.instance.GetFlightData(_selectedShot-1);
        CGameManager.instance.DeleteShot(selectedFlight);
    }

    /// <summary>
    /// Resets both displays, then clamps the selection into the shorter list: with shot 5 of 5
    /// selected and one deleted, the count is 4 and the selection becomes 4.
    /// </summary>
    public void ResetDisplayAfterDeleteShot()
    {

        ResetDials(true);
        siblingNumericDisplay.ResetDials(true);
        _clubDataView.UpdateView();
        DrawLines();
        siblingNumericDisplay.DrawLines();
        siblingNumericDisplay.ToggleDeleteShot(false);
        _clubDataView.ToggleDeleteShotButton(false);

        _selectedShot = Mathf.Clamp(_selectedShot, 1, CFlightDataStorage.instance.ShotsCount);
        UpdateShotNumber();
        UpdateShotDials();
        CGameManager.instance.UiHolder.TracerManager.UpdateSelection(_selectedShot);
        DrawLines();
    }

    /// <summary>
    /// Both shot-stepping buttons share one interactable state.
    /// </summary>
    public void BlockButtonsDuringShot(bool block)
    {
        _prevShotButton.interactable = _nextShotButton.interactable = !block;
    }

    /// <summary>
    /// Applies the spin-axis choice here and on the sibling display.
    /// </summary>
    private void OnBallSpinSettingChanged(bool isSpinAxis)
    {
        ToggleSpinAxis(isSpinAxis);
        siblingNumericDisplay.OnBallSpinSettingChanged(isSpinAxis);
    }

    /// <summary>
    /// Spin-axis mode shows spin axis and total spin and hides back spin and side spin; otherwise
    /// the reverse. All four dials are animated either way, so hidden ones are current when shown
    /// again.
    /// </summary>
    private void ToggleSpinAxis(bool spinAxisOn)
    {
        spinAxis.gameObject.SetActive(spinAxisOn);
        totalSpin.gameObject.SetActive(spinAxisOn);
        backSpin.gameObject.SetActive(!spinAxisOn);
        sideSpin.gameObject.SetActive(!spinAxisOn);
        TFlightData selectedFlight = CFlightDataStorage.instance.GetFlightData(_selectedShot - 1);
        if (selectedFlight != null)
        {
            backSpin.AnimateData(selectedFlight.backSpin, SpinMaxCap, defColor);
            sideSpin.AnimateData(selectedFlight.sideSpin, 5000, defColor, 200f, true);
            spinAxis.AnimateData(selectedFlight.spinAxis, 360, defColor, 3, true);
            totalSpin.AnimateData(selectedFlight.totalSpin, SpinMaxCap, defColor);
        }
    }

    /// <summary>
    /// Stops FixedUpdate from writing distances once the shot is over.
    /// </summary>
    private void OnShotEnded()
    {
        _isUpdateDistancePanel = false;
    }
    
    /// <summary>
    /// A new live shot becomes the selection at the current storage count. A replay keeps the
    /// existing selection but still turns on distance polling.
    /// </summary>
    private void OnShotStarted()
    {
        _isUpdateDistancePanel = true;

        if (CGameManager.instance.IsReplay)
            return;

        _selectedShot = CFlightDataStorage.instance.ShotsCount;
        UpdateShotNumber();
        CGameManager.instance.UiHolder.TracerManager.UpdateSelection(_selectedShot);
    }
    
    private void UpdateShotNumber()
    {
        _shotNumber.text = string.Format(ShotNumberTemplate, _selectedShot, CFlightDataStorage.instance.ShotsCount);
    }
    
    /// <summary>
    /// The lower bound is 1 when shots exist and 0 otherwise. With 3 shots and shot 3 selected, the
    /// step gives 4 and the clamp brings it back to 3.
    /// </summary>
    private void OnNextShotButtonClick()
    {
        int minClamp = CFlightDataStorage.instance.ShotsCount <= 0 ? 0 : 1;
        _selectedShot = Mathf.Clamp(++_selectedShot, minClamp, CFlightDataStorage.instance.ShotsCount);
        UpdateShotNumber();
        UpdateShotDials();
        CGameManager.instance.UiHolder.TracerManager.UpdateSelection(_selectedShot);
        DrawLines();
    }

    /// <summary>
    /// With shot 1 selected the step gives 0 and the clamp returns 1, so stepping back stops at the
    /// first shot.
    /// </summary>
    private void OnPrevShotButtonClick()
    {
        int minClamp = CFlightDataStorage.instance.ShotsCount <= 0 ? 0 : 1;
        _selectedShot = Mathf.Clamp(--_selectedShot, minClamp, CFlightDataStorage.instance.ShotsCount);
        UpdateShotNumber();
        UpdateShotDials();
        CGameManager.instance.UiHolder.TracerManager.UpdateSelection(_selectedShot);
        DrawLines();
    }

    /// <summary>
    /// Sets every dial straight from the selected shot with UpdateData, without animation; club
    /// speed is set at once, without waiting for a SkyPro read as AnimateClubData does.
    /// </summary>
    private void UpdateShotDials()
    {
        TFlightData selectedFlight = CFlightDataStorage.instance.GetFlightData(_selectedShot - 1);
        if (selectedFlight != null)
        {
            backSpin.UpdateData(selectedFlight.backSpin, SpinMaxCap, defColor);
            launchAngle.UpdateData(selectedFlight.launchAngle, launchAngleEuler, defColor);
            ballSpeed.UpdateData(UnitsConverter.Instance.GetSpeed(selectedFlight.totalSpeedMPH), SpeedMaxCap, defColor);
            sideAngle.UpdateData(selectedFlight.side, sideAngleEuler, defColor, 1.5f, true);
            sideSpin.UpdateData(selectedFlight.sideSpin, 5000, defColor, 200f, true);
            spinAxis.UpdateData(selectedFlight.spinAxis, 360, defColor, 3, true);
            totalSpin.UpdateData(selectedFlight.totalSpin, SpinMaxCap, defColor);

            float offlineDistance = UnitsConverter.Instance.GetDistance(selectedFlight.offline);
            offline.UpdateData(offlineDistance, OfflineMaxCap, defColor);

            float distanceHeight = UnitsConverter.Instance.GetDistance(selectedFlight.maxHeight);
            _shotHeight.UpdateData(distanceHeight, HeightMaxCap, defColor);
            _shotDescentAngle.UpdateData(selectedFlight.descentAngle, launchAngleEuler, defColor);

            Color32 color3p = ClubData3pSettings.GetTextColorByPartnerId(selectedFlight.partnerId3p);
            float clubSpd = UnitsConverter.Instance.GetSpeed(selectedFlight.clubHeadSpeed3p ?? selectedFlight.clubSpeed);
            clubSpeed.UpdateData(clubSpd, SpeedMaxCap, selectedFlight.clubHeadSpeed3p != null ? color3p : defColor);

            UpdateDistanceDisplay(selectedFlight);
        }
    }

    /// <summary>
    /// Only flips the stored option; dial visibility changes in OnBallSpinSettingChanged, which
    /// Start registers with GameSettings.
    /// </summary>
    private void OnSpinAxisToggleButtonClick()
    {
        bool isSpinAxisOn = CGameManager.instance.UiHolder.GameSettings.IsSpinAxisActive;
        CGameManager.instance.UiHolder.GameSettings.SetSpinAxisOption(!isSpinAxisOn);
    }
}
