/*
 * Shows the club and ball numbers of the most recent shot in a panel, and lets the user turn on a
 * SkyPro sensor as an extra source of club data. UpdateView drives two halves separately.
 * UpdateClubData and UpdateFlightData each read the latest flight from CFlightDataStorage, clear
 * their own area or the other half when data is missing, and start a coroutine that counts the
 * values up from zero over AnimateTime seconds. Third-party (3p) values take precedence over the
 * monitor's own and are tinted by partner. SkyPro readings arrive through SkyProBLEManager events,
 * are written onto the latest flight, and then start a fresh club-data animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClubDataView : MonoBehaviour, IShowable
{
    [SerializeField] private CanvasGroup _dataContent;
    [SerializeField] private GameObject _spinnerObject;
    /// <summary>
    /// Covers the panel whenever no club is selected; OnClubWasChanged switches it on and off.
    /// </summary>
    [SerializeField] private GameObject _blockWindow;
    /// <summary>
    /// Both count-up coroutines check this object after their initial delay and stop if it is
    /// inactive, so a hidden panel is not animated.
    /// </summary>
    [SerializeField] private GameObject _contentObject;
    [SerializeField] private Button _deleteShotButton;
    [SerializeField] private Button _closeButton;
    
    [Header("Top Data")]
    [SerializeField] private Text _angleOfAttackValue;
    [SerializeField] private ArrowAnimation _angleOfAttackArrow;
    [SerializeField] private Text _dynamicLoftValue;
    [SerializeField] private Text _swingPathValue;
    [SerializeField] private Text _faceToPathValue;
    [SerializeField] private Text _attackOfAngleStringValue;
    [SerializeField] private Text _swingPathStringValue;
    [SerializeField] private Text _faceToPathStringValue;
    [SerializeField] private ClubDataLeftGraphicView _leftGraphView;
    [SerializeField] private ClubDataRightGraphicView _rightGraphView;
    
    [Header("Launch Angle")]
    [SerializeField] private Text _launchAngle;
    [SerializeField] private Image _launchAngleBg;
    [SerializeField] private Text _launchAngleOptimalRange;
    
    [Header("Back Spin")]
    [SerializeField] private Text _backSpin;
    [SerializeField] private Image _backSpinBg;
    [SerializeField] private Text _backSpinOptimalRange;
    
    [Header("Descent Angle")]
    [SerializeField] private Text _descentAngle;
    [SerializeField] private Image _descentAngleBg;
    [SerializeField] private Text _descentAngleOptimalRange;
    
    [Header("Bottom Data")]
    [SerializeField] private Text _clubSpeed;
    [SerializeField] private Text _ballSpeed;
    [SerializeField] private Text _sideSpinHeader;
    [SerializeField] private Text _sideSpinUnits;
    [SerializeField] private Text _sideSpin;
    [SerializeField] private ArrowAnimation _sideSpinArrow;
    [SerializeField] private Text _sideAngle;
    [SerializeField] private ArrowAnimation _sideAngleArrow;
    [SerializeField] private Text _offline;
    [SerializeField] private ArrowAnimation _offlineArrow;
    [SerializeField] private Text _carry;
    [SerializeField] private Text _roll;
    [SerializeField] private Text _total;
    
    [Header("GraphView")]
    [SerializeField] private ClubDataGraphView _graphView;

    [Header("Settings")] 
    [SerializeField] private Dropdown _dataSourceDropdown;
    [SerializeField] private GameObject _readyStatus;
    [SerializeField] private SkyProInstructionsView _instructionsView;
    [SerializeField] private Button _skyProButton;
    [SerializeField] private Text _skyProButtonText; 
    
    public GameObject ContentGO { get { return _contentObject; } }
    public Action OnDataSourceWasChanged;

    /// <summary>
    /// Uses activeSelf, so this is true while the instructions object itself is switched on, even
    /// if a parent is hidden.
    /// </summary>
    public bool IsSkyProInstructionsActive { get { return _instructionsView.gameObject.activeSelf; } }
    /// <summary>
    /// Follows the running state of the SkyPro service, not the dropdown selection.
    /// </summary>
    public bool IsSkyProSource { get { return SkyProBLEManager.IsRunning; } }
    /// <summary>
    /// Compares the caption of the currently selected dropdown option with IgorsSource.
    /// </summary>
    public bool IsIgorSource { get { return _dataSourceDropdown.options[_dataSourceDropdown.value].text.Equals(IgorsSource); } }

    private bool IsClubSelected
    {
        // A club counts as selected only when it is neither the default struct nor the undefined
        // club; OnClubWasChanged uses this to show the blocking window.
        get { return !CGameManager.instance.GetCurrentClub().Equals(default(ClubInfo)) && !CGameManager.instance.GetCurrentClub().Equals(Club.UndefinedClubInfo); }
    }

    private const string DataSourceKey = "ClubDataSourceKey";

    private const string DalviRelSource = "DALVIREL";
    private const string SkyProSource = "SKYPRO";
    private const string IgorsSource = "CLUB INSIGHTS";
    private const string RMotionSource = "R-MOTION";

    /// <summary>
    /// Grey marks the range backgrounds after a reset; UpdateOptimalRanges picks green, yellow or
    /// red.
    /// </summary>
    private readonly Color32 _defaultTextColor = new Color32(50, 50, 50, 255);
    private readonly Color32 _greyColor = new Color32(169, 169, 169, 255);
    private readonly Color32 _greenColor = new Color32(130, 183, 2, 255);
    private readonly Color32 _redColor = new Color32(184, 45, 45, 255);
    private readonly Color32 _yellowColor = new Color32(220, 196, 0, 255);

    /// <summary>
    /// Duration in seconds of every count-up loop and of the CrossFadeAlpha fade-ins of the
    /// descriptive labels.
    /// </summary>
    public const float AnimateTime = 1.5f;
    
    /// <summary>
    /// Set by Init on the first UpdateClubData or UpdateFlightData call, so the view is zeroed once
    /// before the first data is drawn.
    /// </summary>
    private bool _inited;
    /// <summary>
    /// _updateFrequency and _lastUpdateTime throttle LateUpdate to one delete-button check per half
    /// second.
    /// </summary>
    private float _updateFrequency = 0.5f;
    private float _lastUpdateTime;
    
    /// <summary>
    /// Handles of the running count-up coroutines. A new update stops the old run before starting
    /// another, so two runs never write the same texts. Each run sets its handle back to null when
    /// it ends.
    /// </summary>
    private Coroutine _animateFlightDataCoroutine;
    private Coroutine _animateClubDataCoroutine;
    
    private void Awake()
    {
        // Both third-party flags start off each time the panel wakes; SkyPro is switched on again
        // only through OnSkyProEnableStatusChanged.
        ClubData3pSettings.IsSkyProActive = false;
        ClubData3pSettings.IsIgorsActive = false;

        _deleteShotButton.onClick.AddListener(OnDeleteShotButtonClick);
        // Hidden until the LateUpdate poll finds a deletable shot.
        ToggleDeleteShotButton(false);

        _closeButton.onClick.AddListener(OnCloseButtonClick);
        
        _skyProButton.onClick.AddListener(OnSkyProButtonClick);
        // Removed again in OnDestroy, so the pop-up manager keeps no handler of a destroyed view.
        CGameManager.instance.UiHolder.ClubPopUpManager.OnClubWasChanged += OnClubWasChanged;

        _instructionsView.RegisterSkyProEnablingCallback(OnSkyProEnableStatusChanged);
        // Sets the ready indicator and the button caption from the current service state before
        // the user acts.
        UpdateReadyStatus();
        _skyProButton.interactable = true;
    }

    private void OnCloseButtonClick()
    {
        // Delegates to SlideInAndOutPanel.HideAll rather than calling this view's own Hide.
        SlideInAndOutPanel.HideAll();
    }

    private void OnDestroy()
    {
        CGameManager.instance.UiHolder.ClubPopUpManager.OnClubWasChanged -= OnClubWasChanged;
        // The SkyPro handlers are attached only while the service runs, so they are detached, and
        // the service stopped, only in that case.
        if (SkyProBLEManager.IsRunning)
        {
            SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
            SkyProBLEManager.OnSkyProDataReady -= OnSkyProDataReady;
            SkyProBLEManager.StopService();
        }
    }

    private void LateUpdate()
    {
        // With _updateFrequency at 0.5, a check at time 10.2 is followed by the next check on the
        // first frame after 10.7.
        if (Time.time - _lastUpdateTime > _updateFrequency)
        {
            TFlightData lastFlight = CFlightDataStorage.instance.GetMostRecentFlight();
            // The button shows only for a valid last flight that the storage reports as OK, and
            // only once the replay is ready.
            ToggleDeleteShotButton(lastFlight != null && lastFlight.isValid && CGameManager.instance.isReplayReady && CFlightDataStorage.instance.IsLastFlightOk);
            _lastUpdateTime = Time.time;
        }
    }

    /// <summary>
    /// The object is activated first, because Unity cannot start a coroutine on an inactive object
    /// and UpdateView starts two. The show animation then plays if a ShowHideAnimationHelper is
    /// attached.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        UpdateView();

        ShowHideAnimationHelper anim = GetComponent<ShowHideAnimationHelper>();
        if (anim == null)
            return;

        anim.Show(true);
    }

    /// <summary>
    /// Hiding relies entirely on ShowHideAnimationHelper; without that component the object stays
    /// active.
    /// </summary>
    public void Hide()
    {
        ShowHideAnimationHelper anim = GetComponent<ShowHideAnimationHelper>();
        if (anim == null)
            return;

        anim.Show(false);
    }

    private void Init()
    {
        // Zeroes both halves; ResetTopData also reruns OnClubWasChanged, which sets the block
        // window.
        ResetView();
        
        _inited = true;
    }

    public void UpdateView()
    {
        // Content alpha is forced back to fully visible on each refresh.
        _dataContent.alpha = 1f;

        // Club data is started before flight data. Each half runs its own coroutine, so both count
        // up in parallel.
        UpdateClubData();
        UpdateFlightData();
    }

    public void ToggleDeleteShotButton(bool isActive)
    {
        _deleteShotButton.gameObject.SetActive(isActive);
    }

    public void UpdateClubData()
    {
        if (!_inited)
        {
            Init();
        }
        
        GameSettings gameSettings = CGameManager.instance.UiHolder.GameSettings;
        
        // The spin header and units are set before any early return, so a changed spin-axis
        // setting shows even when there is no shot.
        _sideSpinHeader.SetLocalizedText(gameSettings.IsSpinAxisActive ? "ClubSelection_Axis" : "ClubSelection_Side");
        _sideSpinUnits.SetLocalizedText(gameSettings.IsSpinAxisActive ? "ClubSelection_DEG" : "ClubSelection_RPM");
        _sideSpinArrow.Arrow.gameObject.SetActive(!gameSettings.IsSpinAxisActive);
        
        TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();

        // With no shot at all, the top half is zeroed and the graphs fall back to the current club
        // through OnClubWasChanged.
        if (flightData == null)
        {
            ResetTopData();
            return;
        }
        
        // Without a selected club the old numbers stay put, since the block window covers them.
        if (!IsClubSelected)
        {
            return;
        }
        
        // Nothing is drawn until the club data is complete; OnSkyProDataReady can complete it
        // later and call this method again.
        if (!flightData.IsClubDataComplete)
        {
            return;
        }

        // Clears the distances so that numbers from an earlier shot do not sit beside the new club
        // data.
        if (!flightData.IsFlightDataComplete)
        {
            ResetBottomData();
        }

        // Stopping the previous run keeps an older count-up from overwriting the new one.
        if (_animateClubDataCoroutine != null)
        {
            StopCoroutine(_animateClubDataCoroutine);
            _animateClubDataCoroutine = null;
        }

        _animateClubDataCoroutine = StartCoroutine(AnimateClubData());
    }

    /// <summary>
    /// Mirrors UpdateClubData for the bottom half. It needs complete flight data, and it zeroes the
    /// top half when club data is missing.
    /// </summary>
    public void UpdateFlightData()
    {
        if (!_inited)
        {
            Init();
        }
        
        TFlightData flightData =  CFlightDataStorage.instance.GetMostRecentFlight();

        if (flightData == null)
        {
            ResetBottomData();
            return;
        }

        if (!IsClubSelected)
        {
            return;
        }
        
        if (!flightData.IsFlightDataComplete)
        {
            return;
        }

        if (!flightData.IsClubDataComplete)
        {
            ResetTopData();
        }
        
        if (_animateFlightDataCoroutine != null)
        {
            StopCoroutine(_animateFlightDataCoroutine);
            _animateFlightDataCoroutine = null;
        }

        _animateFlightDataCoroutine = StartCoroutine(AnimateFlightData());
    }

    /// <summary>
    /// Waits half a second, then re-reads the latest flight, so a shot stored during the pause is
    /// the one shown.
    /// </summary>
    private IEnumerator AnimateFlightData()
    {
        yield return new WaitForSeconds(0.5f);
        
        // Returns early without clearing _animateFlightDataCoroutine.
        if (!_contentObject.activeSelf)
        {
            yield break;
        }
        
        TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();

        if (flightData == null)
        {
            _animateFlightDataCoroutine = null;
            yield break;
        }

        // The trajectory graph is set up once with the full flight; only the text fields count up.
        _graphView.Setup(flightData);
        
        // The offline value is rounded, then made absolute: -7.6 becomes -8, shown as 8. The arrow
        // receives the signed value, so direction is shown only by the arrow.
        float offline = Math.Abs(Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.offline)));
        float carry = UnitsConverter.Instance.GetDistance(flightData.carry);
        float roll = UnitsConverter.Instance.GetDistance(flightData.roll);
        
        Color darkGrey = new Color32(50, 50, 50, 255);
        _offlineArrow.AnimateArrow(flightData.offline, darkGrey, 0.01f, true);
        
        // The coefficient is elapsed time over 1.5 s, clamped to 1. At 0.75 s it is 0.5, so a 200
        // carry reads 100. The loop runs one more frame once time passes 1.5, so the final frame
        // always shows the full values.
        float animateTime = 0f;
        do
        {
            animateTime += Time.deltaTime;
            float evaluatedCoef = animateTime / AnimateTime;

            if (evaluatedCoef > 1f)
                evaluatedCoef = 1f;

            _offline.text = (offline * evaluatedCoef).ToString("F0");
            _carry.text = Mathf.RoundToInt(carry * evaluatedCoef).ToString();
            _roll.text = Mathf.RoundToInt(roll * evaluatedCoef).ToString();
            // Total is the sum of the two rounded parts, so it matches what is shown. For example,
            // carry 150.4 gives 150 and roll 12.6 gives 13, so total reads 163 rather than a
            // rounded 163.0 computed separately.
            _total.text = (Mathf.RoundToInt(carry * evaluatedCoef) + Mathf.RoundToInt(roll * evaluatedCoef)).ToString();
            
            yield return null;
        } while (animateTime <= AnimateTime);

        _animateFlightDataCoroutine = null;
    }
    
    /// <summary>
    /// Fills the top half after the same half-second delay and re-read of the latest flight as
    /// AnimateFlightData. Labels and range colours are set at once; the numbers count up over
    /// AnimateTime.
    /// </summary>
    private IEnumerator AnimateClubData()
    {
        yield return new WaitForSeconds(0.5f);
        
        if (!_contentObject.activeSelf)
        {
            yield break;
        }
        
        TFlightData data = CFlightDataStorage.instance.GetMostRecentFlight();

        if (data == null)
        {
            _animateClubDataCoroutine = null;
            yield break;
        }

        // The null-coalescing operator picks the third-party reading whenever it has a value and
        // falls back to the launch monitor's own field otherwise.
        float clubSpeedVal = data.clubHeadSpeed3p ?? data.clubSpeed;
        float dynamicLoft = data.dynamicLoft3p ?? data.dynamicLoft;
        float angleOfAttack = data.attackAngle3p ?? data.attackAngle;
        float swingPath = data.swingPath3p ?? data.swingPath;
        // Without a third-party value, face-to-path is the monitor's face angle less its swing path.
        float faceToPath = data.faceToPath3p ?? data.faceAngle - data.swingPath;
         
        // Only fields that actually came from a partner get the partner colour; the rest keep the
        // default dark text.
        var textColor3p = ClubData3pSettings.GetTextColorByPartnerId(data.partnerId3p);
        _clubSpeed.color = data.clubHeadSpeed3p.HasValue ? textColor3p : _defaultTextColor;
        _dynamicLoftValue.color = data.dynamicLoft3p.HasValue ? textColor3p : _defaultTextColor;
        _angleOfAttackValue.color = data.attackAngle3p.HasValue ? textColor3p : _defaultTextColor;
        _swingPathValue.color = data.swingPath3p.HasValue ? textColor3p : _defaultTextColor;
        _faceToPathValue.color = data.faceToPath3p.HasValue ? textColor3p : _defaultTextColor;
        
        _leftGraphView.SetClub(data.ClubInfo, data.isLefty);
        _rightGraphView.SetClub(data.ClubInfo, data.isLefty);

        // Setting alpha to zero over zero seconds hides the labels instantly, so the fades below
        // always start from invisible.
        _attackOfAngleStringValue.CrossFadeAlpha(0f, 0f, true);
        _swingPathStringValue.CrossFadeAlpha(0f, 0f, true);
        _faceToPathStringValue.CrossFadeAlpha(0f, 0f, true);
        _launchAngleOptimalRange.CrossFadeAlpha(0f, 0f, true);
        _backSpinOptimalRange.CrossFadeAlpha(0f, 0f, true);
        _descentAngleOptimalRange.CrossFadeAlpha(0f, 0f, true);

        // The word comes from the sign: -2.3 gives Downward, while 0 or more gives Upward. The
        // number itself is shown as an absolute value.
        _attackOfAngleStringValue.SetLocalizedText(angleOfAttack < 0f ? "ClubSelection_Downward" : "ClubSelection_Upward");
        _attackOfAngleStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        
        _swingPathStringValue.SetLocalizedText(swingPath < 0f ? "ClubSelection_OutsideIn" : "ClubSelection_InsideOut");
        _swingPathStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        
        // If faceToPath3p is absent, face angle 2 and swing path -3 give 5, so the label reads
        // Open.
        _faceToPathStringValue.SetLocalizedText(faceToPath < 0f ? "ClubSelection_Closed" : "ClubSelection_Open");
        _faceToPathStringValue.CrossFadeAlpha(1f, AnimateTime, true);
        
        AppLog.Log(string.Format("Start getting optimal ranges for club {0}", data.ClubInfo.ClubName));
        AppLog.Log(string.Format("Club ID for club {0} - {1}", data.ClubInfo.ClubName, data.ClubInfo.ClubId));

        // Ranges depend on both the club and the ball speed. If no ranges come back, the
        // null-conditional calls below fall back to 0-0.
        Club.OptimalShotRanges optimalRanges = Club.GetClubOptimalShotRanges(data.ClubInfo.ClubId, data.totalSpeedMPH);
        AppLog.Log(string.Format("Optimal ranges for clubID {0} and totalSpeed {1}:\n {2}", data.ClubInfo.ClubId, data.totalSpeedMPH, optimalRanges));
        
        // The last argument is the near-miss tolerance: 2 degrees for the launch and descent
        // angles, and 500 rpm for backspin.
        UpdateOptimalRanges(_launchAngleOptimalRange, _launchAngleBg, data.launchAngle, optimalRanges?.MinLaunch ?? 0, optimalRanges?.MaxLaunch ?? 0, 2f);
        UpdateOptimalRanges(_backSpinOptimalRange, _backSpinBg, data.backSpin, optimalRanges?.MinBackspin ?? 0, optimalRanges?.MaxBackspin ?? 0, 500f);
        UpdateOptimalRanges(_descentAngleOptimalRange, _descentAngleBg, data.descentAngle, optimalRanges?.MinLanding ?? 0, optimalRanges?.MaxLanding ?? 0, 2f);

        Color darkGrey = new Color32(50, 50, 50, 255);
        _angleOfAttackArrow.AnimateArrow(angleOfAttack, darkGrey, 0.01f, true);
        _sideSpinArrow.AnimateArrow(data.sideSpin, darkGrey, 0.01f, true);
        _sideAngleArrow.AnimateArrow(data.side, darkGrey, 0.01f, true);

        GameSettings settings = CGameManager.instance.UiHolder.GameSettings;
        
        // Matches the header and units chosen in UpdateClubData: spin axis in degrees, or side
        // spin in rpm.
        float spinValue = settings.IsSpinAxisActive ? data.spinAxis : data.sideSpin;

        float animateTime = 0f;
        do
        {
            animateTime += Time.deltaTime;
            float evaluatedCoef = animateTime / AnimateTime;

            if (evaluatedCoef > 1f)
                evaluatedCoef = 1f;

            _dynamicLoftValue.text = (dynamicLoft * evaluatedCoef).ToString("F1");
            _angleOfAttackValue.text = (Mathf.Abs(angleOfAttack) * evaluatedCoef).ToString("F1");
            _swingPathValue.text = (swingPath * evaluatedCoef).ToString("F1");
            _faceToPathValue.text = (faceToPath * evaluatedCoef).ToString("F1");
            
            // Launch angle, backspin and descent angle always come from the monitor; no
            // third-party value replaces them.
            _launchAngle.text = string.Format("{0:F0}°", data.launchAngle * evaluatedCoef);
            _backSpin.text = (data.backSpin * evaluatedCoef).ToString("F0");
            _descentAngle.text = string.Format("{0:F0}°", data.descentAngle * evaluatedCoef);
            
            // The graphs get signed, scaled values each frame, so the drawings move in step with
            // the numbers.
            _leftGraphView.UpdateView(dynamicLoft * evaluatedCoef, angleOfAttack * evaluatedCoef, data.isLefty);
            _rightGraphView.UpdateView(swingPath * evaluatedCoef, faceToPath * evaluatedCoef, data.isLefty);

            _clubSpeed.text = UnitsConverter.Instance.GetSpeed(clubSpeedVal * evaluatedCoef).ToString("F0");
            _ballSpeed.text = UnitsConverter.Instance.GetSpeed(data.totalSpeedMPH * evaluatedCoef).ToString("F0");
            // Shown as an absolute value; the arrow, which UpdateClubData hides in spin-axis mode,
            // carries the direction.
            _sideSpin.text = Mathf.Abs(spinValue * evaluatedCoef).ToString("F0");
            _sideAngle.text = Mathf.Abs(data.side * evaluatedCoef).ToString("F0");
            
            yield return null;
        } while (animateTime <= AnimateTime);

        _animateClubDataCoroutine = null;
    }
    
    /// <summary>
    /// Writes the range text, fades it in, and colours the background from the rounded value and
    /// bounds. Red is the default, yellow means outside but within closeRange, and green means
    /// inside, both bounds included.
    /// </summary>
    private void UpdateOptimalRanges(Text range, Image bg, float val, float minVal, float maxVal, float closeRange)
    {
        range.text = string.Format("{0:F0}-{1:F0}", minVal, maxVal);
        range.CrossFadeAlpha(1f, AnimateTime, true);

        Color32 color = _redColor;

        int valInt = Mathf.RoundToInt(val);
        int minValInt = Mathf.RoundToInt(minVal);
        int maxValInt = Mathf.RoundToInt(maxVal);

        // Example with range 10-12.4 and closeRange 2: 13.4 rounds to 13, which is 1 above 12, so
        // it is yellow. 14.6 rounds to 15, which is 3 above, so it stays red. 11 is green. For
        // backspin 2300 against 2500-3500, the gap is 200 and within 500, so it is yellow.
        if ((valInt < minValInt && minValInt - valInt <= closeRange) || (valInt > maxValInt && valInt - maxValInt <= closeRange))
        {
            color = _yellowColor;
        }
        else if (Mathf.RoundToInt(val) >= Mathf.RoundToInt(minVal) && Mathf.RoundToInt(val) <= Mathf.RoundToInt(maxVal))
        {
            color = _greenColor;
        }
        
        bg.color = color;
    }

    /// <summary>
    /// Handlers are attached before the service starts and detached before it stops. The SkyPro
    /// flag and the ready indicator follow in both directions.
    /// </summary>
    private void OnSkyProEnableStatusChanged(bool enabled)
    {
        if (enabled)
        {
            SkyProBLEManager.OnSkyProDataReady += OnSkyProDataReady;
            SkyProBLEManager.OnStatusChanged += OnSkyProStatusChanged;
            SkyProBLEManager.StartService();
        }
        else
        {
            SkyProBLEManager.OnSkyProDataReady -= OnSkyProDataReady;
            SkyProBLEManager.OnStatusChanged -= OnSkyProStatusChanged;
            SkyProBLEManager.StopService();
        }
    
        ClubData3pSettings.IsSkyProActive = enabled;
        UpdateReadyStatus();
    }

    /// <summary>
    /// Copies the SkyPro angle of attack, club speed and dynamic loft onto the latest shot as
    /// third-party values, then redraws the club data.
    /// </summary>
    private void OnSkyProDataReady(SkyProClubData skyProClubData)
    {
        // Readings that arrive during a replay are dropped, so a replayed shot keeps its stored
        // values.
        if (CGameManager.instance.IsReplay)
            return;

        TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();

        if (ClubData3pSettings.IsSkyProActive && flightData != null)
        {
            if (LoginManager.IsUserLoggedIn)
            {
                // For logged-in users the stored shot of the current activity is updated too, so
                // the values persist beyond the in-memory flight.
                Data.Shot shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                
                shot.RemoteId3p = "SKYPRO_REMOTE";
                shot.PartnerId3p = SkyProSource;
                shot.AttackAngle3p = skyProClubData.AngleOfAttack;
                shot.ClubHeadSpeed3p = skyProClubData.ClubSpeed;
                shot.DynamicLoft3p = skyProClubData.DynamicLoft;

                DatabaseManager.Update(shot);
            }

            flightData.remoteId3p = "SKYPRO_REMOTE";
            flightData.partnerId3p = SkyProSource;
            flightData.attackAngle3p = skyProClubData.AngleOfAttack;
            flightData.clubHeadSpeed3p = skyProClubData.ClubSpeed;
            flightData.dynamicLoft3p = skyProClubData.DynamicLoft;
            // This flag lets UpdateClubData pass its completeness check, even if the monitor
            // supplied no club data.
            flightData.IsClubDataComplete = true;
            
            UpdateClubData();
        }

        // The readings are logged whether or not they were applied.
        AppLog.Log("+++++++ SKYPRO CLUB DATA ++++++++");
        AppLog.Log(string.Format("Angle of Attack: {0:F2}", skyProClubData.AngleOfAttack));
        AppLog.Log(string.Format("Clubhead Speed: {0:F2}", skyProClubData.ClubSpeed));
        AppLog.Log(string.Format("Dynamic Loft: {0:F2}", skyProClubData.DynamicLoft));
        AppLog.Log("+++++++ END ++++++++");
    }

    private void UpdateReadyStatus()
    {
        _instructionsView.SetReadyStatus(SkyProBLEManager.IsRunning && SkyProBLEManager.IsReady);
        // The caption offers the opposite of the current state.
        _skyProButtonText.text = SkyProBLEManager.IsRunning ? "DISABLE SKYPRO" : "ENABLE SKYPRO";
    }
    
    private void ResetView()
    {
        ResetTopData();
        ResetBottomData();
    }

    private void ResetTopData()
    {
        // The top half takes "0.0" because these values are shown with one decimal place.
        _angleOfAttackValue.text = _dynamicLoftValue.text = _swingPathValue.text = _faceToPathValue.text = "0.0";
        
        _leftGraphView.SetClub(Club.UndefinedClubInfo, false);
        _rightGraphView.SetClub(Club.UndefinedClubInfo, false);
        _leftGraphView.UpdateView(0f, 0f, false);
        _rightGraphView.UpdateView(0f, 0f, false);

        _attackOfAngleStringValue.text = _swingPathStringValue.text = _faceToPathStringValue.text = string.Empty;

        // Range captions read 0-0 and their backgrounds turn grey until a shot is scored.
        _launchAngleOptimalRange.text = _backSpinOptimalRange.text = _descentAngleOptimalRange.text = string.Format("{0:F0}-{1:F0}", 0f, 0f);
        _launchAngleBg.color = _backSpinBg.color = _descentAngleBg.color = _greyColor;
        _launchAngle.text = _descentAngle.text = string.Format("{0:F0}°", 0f);
        _backSpin.text = "0";
        
        _clubSpeed.text = _sideAngle.text = _sideSpin.text = _ballSpeed.text = "0";
        
        _sideAngleArrow.ResetArrow();
        _sideSpinArrow.ResetArrow();
        _angleOfAttackArrow.ResetArrow();

        // After the reset, the block window is refreshed, and when no shot exists the graphs show
        // the current club instead of the undefined one.
        OnClubWasChanged();
    }

    /// <summary>
    /// With hide set to true, the distance fields are blanked instead of showing 0.
    /// </summary>
    private void ResetBottomData(bool hide = false)
    {
        _offline.text = _carry.text = _roll.text = _total.text = !hide ? "0" : string.Empty;
        
        _graphView.ResetView();
        _offlineArrow.ResetArrow();
    }

    /// <summary>
    /// Deletes whatever flight is most recent at click time; the LateUpdate poll shows the button
    /// only for a deletable one.
    /// </summary>
    private void OnDeleteShotButtonClick()
    {
        TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();
        CGameManager.instance.DeleteShot(flightData);
    }

    /// <summary>
    /// Shows the spinner and polls every half second until SkyProBLEManager reports no read in
    /// progress, then hides it and refreshes both halves.
    /// </summary>
    private IEnumerator WaitForSkyProData(float windowDuration = 0f)
    {
        _spinnerObject.SetActive(true);
        while (SkyProBLEManager.IsReadInProgress)
        {
            yield return new WaitForSeconds(0.5f);
        }

        _spinnerObject.SetActive(false);
       	UpdateView();
    }

    /// <summary>
    /// Runs on club changes from the pop-up manager and at the end of ResetTopData.
    /// </summary>
    private void OnClubWasChanged()
    {
        _blockWindow.SetActive(!IsClubSelected);
        
        TFlightData flightData = CFlightDataStorage.instance.GetMostRecentFlight();

        if (flightData == null)
        {
            ClubInfo currentClub = CGameManager.instance.GetCurrentClub();
            // With no shot yet, the graphs preview the current club drawn right-handed; a
            // default-valued club leaves them unchanged.
            if (!currentClub.Equals(default(ClubInfo)))
            {
                _leftGraphView.SetClub(currentClub, false);
                _rightGraphView.SetClub(currentClub, false);
            }
        }
    }
    
    private void OnSkyProStatusChanged(bool status)
    {
        UpdateReadyStatus();
    }
    
    /// <summary>
    /// Disabling happens directly. Enabling only opens the instructions view, and the service
    /// starts solely through OnSkyProEnableStatusChanged, the callback handed to that view in
    /// Awake.
    /// </summary>
    private void OnSkyProButtonClick()
    {
        if (SkyProBLEManager.IsRunning)
        {
            OnSkyProEnableStatusChanged(false);
        }
        else
        {
            _instructionsView.gameObject.SetActive(true);
        }
    }
}
