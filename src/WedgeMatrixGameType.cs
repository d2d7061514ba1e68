using System;
using System.Collections.Generic;
using System.Linq;
using DalviRelWrapper;
using UnityEngine;

/// <summary>
/// Game mode that plays one point per club and swing: each chosen wedge with each chosen swing in
/// turn, keeping the best shots of each, then shows each club's average carry, total and
/// dispersion by swing.
/// </summary>
public class WedgeMatrixGameType : GameImprovementBehaviour, IWedgeMatrixGameType
{
    private const string NewGameButtonNameString = "WedgeMatrix_NewWedgeMatrix";
    private const string RestartGameButtonNameString = "WedgeMatrix_RepeatWedgeMatrix";

    private readonly WedgeMatrixPointInfoView _pointInfoView;
    private WedgeMatrixSetupView _setupView;
    private BagMappingNextPointPopupView _nextPointView;
    private WedgeMatrixResultsView _resultsView;
    private WedgeMatrixGameData _gameData;

    public WedgeMatrixGameType(float timeWatchBall) : base(timeWatchBall)
    {
        _pointInfoView = WedgeMatrixPointInfoView.Create();
        _pointInfoView.ShowButtons(false);
        _pointInfoView.OnDeleteButtonClick.AddListener(OnDeleteShotButtonClick);
        _pointInfoView.OnReplayButtonClick.AddListener(OnReplayShotButtonClick);

        CSimulationManager.instance.SetBallTracerHasColor(true);

        ShowSettings();
    }

    public WedgeMatrixGameData GameData => _gameData;
    public IList<WedgeMatrixPointSetup> PointSetups => _gameData?.Points;

    /// <summary>
    /// The club played now; its current swing is the point.
    /// </summary>
    private WedgeMatrixPointSetup ActivePoint => PointSetups == null || PointSetups.Count == 0 ? null : PointSetups[currentPoint];

    public void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, bool isLefty, bool isTotal, List<WedgeMatrixPointSetup> pointSetups)
    {
        this.maxShotsPerPoint = maxShotsPerPoint;
        this.maxBestShotsSelected = maxBestShotsSelected;
        _gameData = new WedgeMatrixGameData(pointSetups, DateTime.Now.ToLocalTime()) { IsTotalSelected = isTotal };

        _setupView.Show(false);
        UpdateHandedness(isLefty);

        setupCompleted = true;
        StartGameplay();
    }

    /// <summary>
    /// Changes the clubs mid-game; the swings and shots stay.
    /// </summary>
    public void SetupUpdated(List<WedgeMatrixPointSetup> pointSetups, bool isLefty, bool isTotal)
    {
        for (var i = 0; i < PointSetups.Count && i < pointSetups.Count; i++)
        {
            PointSetups[i].ClubInfo = pointSetups[i].ClubInfo;
        }

        _gameData.IsTotalSelected = isTotal;

        UpdateHandedness(isLefty);
        UpdateTargetInfoPanel();
        SetClub();
        _setupView.Show(false);
    }

    private void UpdateHandedness(bool isLefty)
    {
        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            gameSettings.UpdateHandnessValue(isLefty);
        }
    }

    protected override void StartGameplay()
    {
        base.StartGameplay();
        _pointInfoView.gameObject.SetActive(true);
    }

    protected override void ShotStarted()
    {
        _pointInfoView.ShowButtons(false);
    }

    protected override void ShotDone(Vector3 ballPosition)
    {
        ShowBallHitResult();
    }

    public override int GetClubColorIndex(ClubInfo club)
    {
        return currentPoint;
    }

    protected override void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // A replayed shot is already in the point.
        if (isReplay)
        {
            _pointInfoView.ShowButtons(true);
            return;
        }

        ActivePoint.AddShot(CFlightDataStorage.instance.GetMostRecentFlight());
        UpdateTargetInfoPanel();

        if (IsGameCompleted)
        {
            ShowFinalResult();
        }
        else
        {
            _pointInfoView.ShowButtons(ActivePoint.ShotsCount < maxShotsPerPoint);
        }
    }

    /// <summary>
    /// The club's next swing, or after its last swing the next club's first.
    /// </summary>
    public override void NextPoint()
    {
        if (ActivePoint.IsLastSwing)
        {
            base.NextPoint();
            return;
        }

        CleanupPrevPoint();
        ActivePoint.SetNextSwing();
        currentShot = 1;
        UpdateTargetInfoPanel();
    }

    /// <summary>
    /// The swing's shots are dropped from the point (the flights stay) and it is played again.
    /// </summary>
    public override void RedoPoint()
    {
        foreach (TFlightData shot in ActivePoint.GetShots(ActivePoint.CurrentSwing).ToList())
        {
            ActivePoint.RemoveShot(shot);
        }

        base.RedoPoint();
    }

    public override void ShowSettings()
    {
        if (_setupView == null)
        {
            _setupView = WedgeMatrixSetupView.Create();
            _setupView.Init(this, GetSavedSetup());
        }

        _setupView.Show(true);
    }

    private WedgeMatrixSetupPreset GetSavedSetup()
    {
        return (LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.Settings.WMSettings.LastGameSettings : null) ?? WedgeMatrixSetupPreset.GetDefault();
    }

    protected override void UpdateHUDPanel()
    {
    }

    protected override void UpdateTargetInfoPanel()
    {
        _pointInfoView.UpdateInfo(currentPoint + 1, PointSetups.Count, currentShot, maxShotsPerPoint, ActivePoint.ClubInfo.ClubName, ActivePoint.CurrentSwing);
    }

    protected override bool IsCurrentTargetTheLastOne
    {
        get { return currentPoint == PointSetups.Count - 1 && ActivePoint.IsLastSwing; }
    }

    protected override bool IsSetupShown => _setupView != null && _setupView.gameObject.activeSelf;

    /// <summary>
    /// A logged-in player's confirmed setup is kept with the player and offered at the next start.
    /// </summary>
    protected override void SaveCurrentSetups()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            LoginManager.CurrentUserData.Settings.WMSettings.LastGameSettings = new WedgeMatrixSetupPreset
            {
                PresetName = "CurrentSetup",
                ShotsPerPoint = maxShotsPerPoint,
                BestShotsSelected = maxBestShotsSelected,
                IsLefty = gameSettings.IsHandnessLefty,
                IsTotal = GameData.IsTotalSelected,
                Clubs = PointSetups.Select(pointSetup => pointSetup.ClubInfo.UniqueId).ToList(),
                SwingTypeList = PointSetups[0].SwingTypeList.ToList()
            };
            LoginManager.UpdateUser();
        }
    }

    protected override void ShowFinalResult()
    {
        _pointInfoView.ShowButtons(false);
        // The last swing is trimmed before the results view reads the data.
        CleanupPrevPoint();

        if (_resultsView == null)
        {
            _resultsView = WedgeMatrixResultsView.Create();
            _resultsView.Init(this);
        }

        SlideInAndOutPanel.HideAll();
        _resultsView.Show(true);
    }

    protected override void ShowNextTargetPopup()
    {
        if (_nextPointView == null)
        {
            _nextPointView = BagMappingNextPointPopupView.Create();
        }

        _pointInfoView.ShowButtons(false);
        int next = ActivePoint.IsLastSwing ? currentPoint + 1 : currentPoint;
        _nextPointView.Show(this, new BagMappingPointSetup(PointSetups[next].ClubInfo), next + 1, PointSetups.Count);
    }

    protected override void StartSubActivity()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            subActivity = SessionAndActivityManager.Instance.CreateSubActivity();
            if (subActivity == null)
            {
                return;
            }
            subActivity.TypeId = 103;
            subActivity.SubTypeId = Data.Activity.GetChallengesSubTypeForGameRulesType(CGameManager.GAME_RULES_TYPE.WedgeMatrix);
            AppLog.Log("Added new Wedge Matrix subactivity. ID = " + subActivity.Id);
        }
    }

    protected override void FinishSubActivity()
    {
        if (subActivity == null)
        {
            return;
        }
        SessionAndActivityManager.Instance.CloseSubActivity();
        AppLog.Log("Closed Wedge Matrix subactivity. ID = " + subActivity.Id);
        subActivity = null;
    }

    /// <summary>
    /// Trims the finished swing down to the best shot count: each loop deletes the flight of the
    /// shot farthest from the group, which OnFlightWasDeleted takes out of the point.
    /// </summary>
    protected override void CleanupPrevPoint()
    {
        if (ActivePoint == null)
        {
            return;
        }

        while (ActivePoint.ShotsCount > maxBestShotsSelected)
        {
            CFlightDataStorage.instance.DeleteFlight(ActivePoint.GetRemotenessShot().timeOfHit);
        }
    }

    protected override void SetupNextPoint()
    {
    }

    protected override void SetClub()
    {
        clubPopUpManager.SetClub(ActivePoint.ClubInfo);
    }

    protected override void ExitGame()
    {
        _setupView?.Show(false);
        _resultsView?.Show(false);
        _pointInfoView.gameObject.SetActive(false);
        base.ExitGame();
    }

    protected override void NewGame()
    {
        _setupView?.DestroyView();
        _setupView = null;
        DestroyResultsView();
        _gameData = null;
        _pointInfoView.ShowButtons(false);
        base.NewGame();
    }

    protected override void RepeatGame()
    {
        if (GameData == null)
        {
            return;
        }

        GameData.Reset();
        DestroyResultsView();
        _pointInfoView.ShowButtons(false);
        base.RepeatGame();
    }

    private void DestroyResultsView()
    {
        _resultsView?.DestroyView();
        _resultsView = null;
    }

    protected override string NewGameButtonName { get { return NewGameButtonNameString; } }
    protected override string RestartGameButtonName { get { return RestartGameButtonNameString; } }

    protected override void OnFlightWasDeleted(TFlightData flightData)
    {
        _pointInfoView.ShowButtons(false);
        ActivePoint.RemoveShot(flightData);
        // The next shot number follows the shots left, so after a delete the slot is played again.
        currentShot = ActivePoint.ShotsCount + 1;
        base.OnFlightWasDeleted(flightData);
    }
}
