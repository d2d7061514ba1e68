/*
 * Drives the practice readout of shot numbers: spin, launch and side angles, ball and club speed,
 * carry and total distance, offline, average distance and a line graph of the shots. Awake sets
 * each dial's range and title, wires the buttons and subscribes to the game manager's shot start
 * and end events, which Clean removes. FixedUpdate polls the most recent flight on every physics
 * step to show or hide the delete button, and it refreshes the distance dials while a shot is in
 * flight or once after AnimateData. AnimateData pushes the latest flight into every dial and the
 * graph, and ResetDials returns them to rest. NewSession resets the dials and then makes the
 * distance dials show zero until the next reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumericDisplayStatic : MonoBehaviour, IShowable
{
    [SerializeField] private GameObject _bgObj;
    [SerializeField] private Button _closeButton;

    [SerializeField] private NumericData backSpin;
    [SerializeField] private NumericData launchAngle;
    [SerializeField] private NumericData ballSpeed;
    [SerializeField] private NumericData clubSpeed;
    [SerializeField] private NumericData sideAngle;
    [SerializeField] private NumericData sideSpin;
    [SerializeField] private NumericData mainDistanceDisplay;
    [SerializeField] private NumericData secondaryDistanceDisplay;
    [SerializeField] private NumericData avgTotal;
    [SerializeField] private NumericData avgCarry;
    [SerializeField] private NumericData offline;
    [SerializeField] private NumericData spinAxis;
    [SerializeField] private NumericData totalSpin;

    public Button deleteShotButton;

    /// <summary>
    /// Refreshed from flight storage by FixedUpdate and AnimateData, so it can turn null between
    /// frames once the last shot is gone.
    /// </summary>
    private TFlightData mostRecentFlight;

    /// <summary>
    /// When true the main dial shows carry plus roll and the secondary dial shows carry; when false
    /// the two are swapped.
    /// </summary>
    private bool isMainDistanceTotalDistance = true;

    /// <summary>
    /// Upper end of the range for every distance and average dial.
    /// </summary>
    private const int maxYardage = 400;

    /// <summary>
    /// Set by AnimateData and cleared by ResetDials(); SetDisplayForAvg animates the visible
    /// average only while it is set.
    /// </summary>
    private bool animationIsRequested = false;
    public LineGraphManager lineGraphManager;
    private NumericDisplays _numericDisplays;
    private readonly Color32 defColor = Color.white;
    /// <summary>
    /// Averages cached at the last AnimateData or ResetDials(true); they fill whichever average
    /// dial is not being animated.
    /// </summary>
    private float lastKnownGoodAvgDistance;
    private float lastKnownGoodAvgCarry;
    /// <summary>
    /// True from OnShotStarted to OnShotEnded, so the distance dials follow the flight on every
    /// FixedUpdate.
    /// </summary>
    private bool _isUpdateDistancePanel;
    private bool isAvgTotalDisplay = true;
    /// <summary>
    /// One-shot request from AnimateData; FixedUpdate clears it after a single distance refresh.
    /// </summary>
    private bool _isUpdateDistancePanelOnce;
    private bool _isNewSession;
    /// <summary>
    /// Kept so a running club-speed coroutine can be stopped before a new one starts, leaving at
    /// most one.
    /// </summary>
    private Coroutine _clubDataCoroutine;


    /// <summary>
    /// Reports the background object's state in the hierarchy, not this component's.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _bgObj.activeInHierarchy;
        }
    }
    public NumericData avgTotalDisplay { get { return avgTotal; } }
    public NumericData avgCarryDisplay { get { return avgCarry; } }

    void Awake()
    {
        // Reads the game manager singleton, so that instance must exist before this object wakes.
        _numericDisplays = CGameManager.instance.UiHolder.NumericDisplays;

        backSpin.Initialize(0, 10000, LocalizationManager.GetLocalizedString("Practice_BackSpin"));
        launchAngle.Initialize(0, 90, LocalizationManager.GetLocalizedString("Practice_LaunchAngle"));
        ballSpeed.Initialize(0, 250, LocalizationManager.GetLocalizedString("Practice_BallSpeed"), UnitsConverter.CurrentSpeedUnits);
        clubSpeed.Initialize(0, 250, LocalizationManager.GetLocalizedString("Practice_ClubSpeed"), UnitsConverter.CurrentSpeedUnits);
        sideAngle.Initialize(0, 60, LocalizationManager.GetLocalizedString("Practice_SideAngle"), string.Empty, true);
        sideSpin.Initialize(0, 5000, LocalizationManager.GetLocalizedString("Practice_SideSpin"), string.Empty, true);
        mainDistanceDisplay.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString("Menu_Total") + " " + LocalizationManager.GetLocalizedString("Menu_Distance"));
        secondaryDistanceDisplay.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString("Menu_Carry"));

        avgTotal.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString("Menu_AvgTotal"));
        avgCarry.Initialize(0, maxYardage, LocalizationManager.GetLocalizedString("Menu_AvgCarry"));
        spinAxis.Initialize(0, 360, LocalizationManager.GetLocalizedString("Practice_SpinAxis"), string.Empty, true);
        totalSpin.Initialize(0, 10000, LocalizationManager.GetLocalizedString("Practice_TotalSpin"));
        // animationIsRequested is still false here, so this only writes the cached averages, which
        // are 0 at this point.
        SetDisplayForAvg(true);

        offline.Initialize(0, maxYardage, UnitsConverter.Instance.GetUnits("OFFLINE (yd)"));

        ToggleDeleteShot(false);
        ResetDials();
        OnMainDistanceSettingChanged(isMainDistanceTotalDistance);

        deleteShotButton.onClick.AddListener(DeleteCurrentShot);
        _closeButton.onClick.AddListener(OnCloseButtonClick);

        CGameManager.instance.OnShotStarted += OnShotStarted;
        CGameManager.instance.OnShotEnded += OnShotEnded;
    }

    /// <summary>
    /// Must be called before this object goes away, or the game manager keeps calling the shot
    /// handlers.
    /// </summary>
    public void Clean()
    {
        CGameManager.instance.OnShotStarted -= OnShotStarted;
        CGameManager.instance.OnShotEnded -= OnShotEnded;
    }

    private void OnCloseButtonClick()
    {
        SlideInAndOutPanel.HideAll();
    }

    public void Show()
    {
        var animComponent = GetComponent<ShowHideAnimationHelper>();
        if (animComponent != null) { animComponent.Show(); }
        ResetDials();
        // Started by method name after 0.2 seconds; renaming AnimateData breaks this call without
        // a compile error.
        Invoke("AnimateData", 0.2f);
    }
    public void Hide()
    {
        var animComponent = GetComponent<ShowHideAnimationHelper>();
        if (animComponent == null) { return; }
        animComponent.Show(false);
    }

    public void Initialize()
    {
        lineGraphManager.Initialize(false);
    }

    public void ToggleAverageDisplay()
    {
        isAvgTotalDisplay = !isAvgTotalDisplay;
        SetDisplayForAvg();
    }

    public void SetAvgTotalDisplay(bool isTotalActive)
    {
        isAvgTotalDisplay = isTotalActive;
        SetDisplayForAvg();
    }

    /// <summary>
    /// Refreshes the average dials and, when a flight exists, re-animates ball speed and restarts
    /// the club-speed coroutine.
    /// </summary>
    public void UpdateCurrentAvg()
    {
        SetDisplayForAvg();
        if (mostRecentFlight != null)
        {
            var speed = UnitsConverter.Instance.GetSpeed(mostRecentFlight.totalSpeedMPH);
            ballSpeed.AnimateData(speed, 250, defColor);
            if (_clubDataCoroutine != null) { StopCoroutine(_clubDataCoroutine); }
            _clubDataCoroutine = StartCoroutine(AnimateClubData());
        }


    }

    /// <summary>
    /// avgTotal's title follows the mode and the two average dials swap visibility. On the animated
    /// path the visible dial animates the current storage average, while the hidden one only gets
    /// its cached value.
    /// </summary>
    private void SetDisplayForAvg(bool allowRequestedAnimation = true)
    {

        avgTotal.gameObject.SetActive(isAvgTotalDisplay);
        avgCarry.gameObject.SetActive(!isAvgTotalDisplay);
        avgTotal.SetLocalizedTitle(!isAvgTotalDisplay ? "Menu_AvgCarry" : "Menu_AvgTotal");

        if (allowRequestedAnimation && animationIsRequested)
        {
            if (isAvgTotalDisplay)
            {
                avgTotal.AnimateData(CFlightDataStorage.instance.GetAVGTotalDistance(), maxYardage, defColor);
                avgCarry.UpdateData(lastKnownGoodAvgCarry, maxYardage, defColor);
            }
            else
            {
                avgTotal.UpdateData(lastKnownGoodAvgDistance, maxYardage, defColor);
                avgCarry.AnimateData(CFlightDataStorage.instance.GetAVGTotalCarry(), maxYardage, defColor);
            }
        }
        else
        {
            avgTotal.UpdateData(lastKnownGoodAvgDistance, maxYardage, defColor);
            avgCarry.UpdateData(lastKnownGoodAvgCarry, maxYardage, defColor);
        }
    }

    /// <summary>
    /// With no flight the method returns before the distance check, so the distance dials keep
    /// their last values.
    /// </summary>
    void FixedUpdate()
    {
        mostRecentFlight = CFlightDataStorage.instance.GetMostRecentFlight();

        if (mostRecentFlight != null)
        {
            if (mostRecentFlight.isValid && CGameManager.instance.isReplayReady && CFlightDataStorage.instance.IsLastFlightOk)
            {
                ToggleDeleteShot(true);
            }
            else
            {
                ToggleDeleteShot(false);
            }
        }
        else
        {
            ToggleDeleteShot(false);
            return;
        }

        if (_isUpdateDistancePanel || _isUpdateDistancePanelOnce)
        {
            // During a new session null is passed so both distance dials show 0 instead of the
            // stored flight.
            UpdateDistanceDisplay(_isNewSession ? null : mostRecentFlight);
            _isUpdateDistancePanelOnce = false;
        }
    }

    /// <summary>
    /// Carry and roll are rounded separately before summing, so the total always equals the shown
    /// parts: carry 150.6 and roll 20.6 give 151 + 21 = 172, where rounding the sum would give 171.
    /// </summary>
    private void UpdateDistanceDisplay(TFlightData data)
    {
        var carry = data == null ? 0 : UnitsConverter.Instance.GetDistance(data.carry);
        var roll = data == null ? 0 : UnitsConverter.Instance.GetDistance(data.roll);

        var carryDistance = Mathf.RoundToInt(carry);
        var rollDistance = Mathf.RoundToInt(roll);

        if (isMainDistanceTotalDistance)
        {
            mainDistanceDisplay.UpdateData(carryDistance + rollDistance, maxYardage, defColor);
            secondaryDistanceDisplay.UpdateData(carryDistance, maxYardage, defColor);
        }
        else
        {
            mainDistanceDisplay.UpdateData(carryDistance, maxYardage, defColor);
            secondaryDistanceDisplay.UpdateData(carryDistance + rollDistance, maxYardage, defColor);
        }
    }

    /// <summary>
    /// ResetDials(true) clears _isNewSession, so the flag is set after it; the next ResetDials()
    /// clears it again.
    /// </summary>
    public void NewSession()
    {
        ResetDials(true);
        lineGraphManager.DeleteLines();
        ToggleDeleteShot(false);
        _isNewSession = true;
    }

    /// <summary>
    /// Sets both request flags even when no flight exists, so later average and distance refreshes
    /// still take effect.
    /// </summary>
    public void AnimateData()
    {
        animationIsRequested = true;
        _isUpdateDistancePanelOnce = true;
        mostRecentFlight = CFlightDataStorage.instance.GetMostRecentFlight();
        if (mostRecentFlight == null) { return; }
        backSpin.AnimateData(mostRecentFlight.backSpin, 10000, defColor);
        launchAngle.AnimateData(mostRecentFlight.launchAngle, 90, defColor);
        var speed = UnitsConverter.Instance.GetSpeed(mostRecentFlight.totalSpeedMPH);
        ballSpeed.AnimateData(speed, 250, defColor);
        sideAngle.AnimateData(mostRecentFlight.side, 60, defColor, 1.5f, true);
        sideSpin.AnimateData(mostRecentFlight.sideSpin, 5000, defColor, 200, true);
        totalSpin.AnimateData(mostRecentFlight.totalSpin, 10000, defColor);
        spinAxis.AnimateData(mostRecentFlight.spinAxis, 360, defColor, 3, true);

        // Stores the averages before SetDisplayForAvg so the hidden average dial shows current
        // values.
        lastKnownGoodAvgDistance = CFlightDataStorage.instance.GetAVGTotalDistance();
        lastKnownGoodAvgCarry = CFlightDataStorage.instance.GetAVGTotalCarry();

        SetDisplayForAvg();
        var offlineYd = UnitsConverter.Instance.GetDistance(mostRecentFlight.offline);
        // Offline uses a range of 200 rather than maxYardage.
        offline.AnimateData(offlineYd, 200, defColor);

        lineGraphManager.CreateLineGraph(mostRecentFlight, CGameManager.instance.IsReplay);
        DrawLines();

        if (_clubDataCoroutine != null) { StopCoroutine(_clubDataCoroutine); }
        _clubDataCoroutine = StartCoroutine(AnimateClubData());
    }

    /// <summary>
    /// Waits in 0.1 second steps while club data comes from the SkyPro source and a BLE read is
    /// still running, so the club-speed dial shows the finished value.
    /// </summary>
    private IEnumerator AnimateClubData()
    {
        var wait = new WaitForSeconds(0.1f);
        while (CGameManager.instance.UiHolder.ClubDataView.IsSkyProSource && SkyProBLEManager.IsReadInProgress)
        {
            yield return wait;
        }

        // FixedUpdate reassigns the field meanwhile; it is null once the last shot was deleted.
        if (mostRecentFlight == null) { yield break; }

        Color32 color3p = ClubData3pSettings.GetTextColorByPartnerId(mostRecentFlight.partnerId3p);
        // A third-party club head speed is used when present, and its dial text takes the
        // partner's color; otherwise the flight's own club speed is shown in white.
        var clubSpd = UnitsConverter.Instance.GetSpeed(mostRecentFlight.clubHeadSpeed3p ?? mostRecentFlight.clubSpeed);
        clubSpeed.AnimateData(clubSpd, 250, mostRecentFlight.clubHeadSpeed3p.HasValue ? color3p : defColor);
    }

    /// <summary>
    /// Retitles the distance dials and matches the average mode to the setting without redrawing
    /// the averages. SelectedShot is one-based, and 0 means no shot is selected, so the data is
    /// looked up at SelectedShot - 1.
    /// </summary>
    public void OnMainDistanceSettingChanged(bool isTotal)
    {
        isMainDistanceTotalDistance = isTotal;
        mainDistanceDisplay.SetLocalizedTitle(isTotal ? "Menu_TotalDistance" : "Menu_CarryDistance");
        secondaryDistanceDisplay.SetLocalizedTitle(isTotal ? "Menu_Carry" : "Menu_Total");

        isAvgTotalDisplay = isTotal;
        if (CFlightDataStorage.instance != null && _numericDisplays.SelectedShot > 0)
        {
            var data = CFlightDataStorage.instance.GetFlightData(_numericDisplays.SelectedShot - 1);
            UpdateDistanceDisplay(data);
        }
    }

    public void DrawLines()
    {
        lineGraphManager.DrawLines(CFlightDataStorage.instance.ShotsCount);
    }

    /// <summary>
    /// Resets the dials, optionally reloads the cached averages without animating, then replays
    /// AnimateData for the latest flight.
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
    /// The average dials are not reset here; they keep their values until SetDisplayForAvg writes
    /// them again.
    /// </summary>
    public void ResetDials()
    {
        _isNewSession = false;
        animationIsRequested = false;
        backSpin.Reset();
        launchAngle.Reset();
        ballSpeed.Reset();
        clubSpeed.Reset();
        sideAngle.Reset();
        sideSpin.Reset();
        offline.Reset();
        spinAxis.Reset();
        totalSpin.Reset();
        mainDistanceDisplay.Reset();
        secondaryDistanceDisplay.Reset();

        lineGraphManager.DisableAllLines();
        lineGraphManager.ResetReplayCurve();
    }

    public void ReplayShot()
    {
        CGameManager.instance.RequestShotReplay();
    }

    /// <summary>
    /// Deletes the most recent flight, not the shot selected in the display.
    /// </summary>
    public void DeleteCurrentShot()
    {
        var data = CFlightDataStorage.instance.GetMostRecentFlight();
        CGameManager.instance.DeleteShot(data);
    }

    public void DeleteLineFor(TFlightData flightData)
    {
        lineGraphManager.DeleteLineFor(flightData);
    }

    public void OnBallSpinSettingChanged(bool isSpinAxis)
    {
        ToggleSpinAxis(isSpinAxis);
    }

    /// <summary>
    /// Spin-axis mode shows spin axis and total spin, and the other mode shows back spin and side
    /// spin. All four dials are re-animated from the selected shot so either pair is current when
    /// shown later.
    /// </summary>
    private void ToggleSpinAxis(bool spinAxisOn)
    {
        spinAxis.gameObject.SetActive(spinAxisOn);
        totalSpin.gameObject.SetActive(spinAxisOn);

        backSpin.gameObject.SetActive(!spinAxisOn);
        sideSpin.gameObject.SetActive(!spinAxisOn);

        var data = CFlightDataStorage.instance.GetFlightData(_numericDisplays.SelectedShot - 1);
        if (data != null)
        {
            backSpin.AnimateData(data.backSpin, 10000, defColor);
            sideSpin.AnimateData(data.sideSpin, 5000, defColor, 200, true);
            spinAxis.AnimateData(data.spinAxis, 360, defColor, 3, true);
            totalSpin.AnimateData(data.totalSpin, 10000, defColor);
        }
    }


    public void ToggleDeleteShot(bool isActive)
    {
        deleteShotButton.gameObject.SetActive(isActive);
    }

    private void OnShotEnded()
    {
        _isUpdateDistancePanel = false;
    }

    private void OnShotStarted()
    {
        _isUpdateDistancePanel = true;
    }
}
