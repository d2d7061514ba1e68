/*
 * Runs a bag-mapping game: the player hits shots at a list of points, each tied to one club, with
 * a cap on shots per point. The constructor wires the HUD and point info panel and opens the setup
 * view, and SetupCompleted builds the game data and starts play. WatchShot saves the carry
 * position once per shot, and ShotDone pairs it with the final position in _currentShotData.
 * AddShotToCurrentTarget must run after ShotDone, because it stores that data on the active point
 * and decides between the next-shot buttons and the final results. The inherited currentPoint
 * indexes GameData.Points throughout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using DalviRelWrapper;

public class BagMappingGameType : GameImprovementBehaviour, IBagMappingGameType, IGameImprovementGameType
{
    /// <summary>
    /// Keys of the JSON fields that StartGameplay writes into the activity's additional data.
    /// </summary>
    private const string IntendedGapDataKey = "IntendedGap";
    private const string GapToleranceDataKey = "GapTolerance";
    private const string NewGameButtonNameString = "BagMapping_NewBagMapping";
    private const string RestartGameButtonNameString = "BagMapping_RepeatBagMapping";

    private BagMappingHudView _hudView;
    private BagMappingPointInfoView _pointInfoView;

    private BagMappingSetupView _bagMappingSetupView;
    private BagMappingNextPointPopupView _nextPointView;
    private BagMappingResultsView _resultsView;

    private BagMappingGameData _gameData;

    private BagMappingShotData _currentShotData;

    /// <summary>
    /// Makes sure only the first landing of a shot is kept as the carry position. It is cleared
    /// once the shot is stored or replayed.
    /// </summary>
    private bool _carryPosWasSaved;
    private Vector2 _carryBallPos;


    #region Data & Settings
    public BagMappingGameType(float timeWatchBall) : base(timeWatchBall)
    {
        _hudView = CGameManager.instance.UiHolder.BagMappingHudView;

        _hudView.Setup(this);

        _pointInfoView = BagMappingPointInfoView.Create();
        _pointInfoView.ShowButtons(false);

        _pointInfoView.OnDeleteButtonClick.AddListener(OnDeleteShotButtonClick);
        _pointInfoView.OnReplayButtonClick.AddListener(OnReplayShotButtonClick);

        _hudView.ShowLite();

        CSimulationManager.instance.SetBallTracerHasColor(true);

        ShowSettings();
    }

    /// <summary>
    /// Gives null when there are no points or currentPoint is negative. No upper bound is checked,
    /// so currentPoint must stay below Points.Count.
    /// </summary>
    private BagMappingPointSetup ActivePoint
    {
        get
        {
            if (GameData.Points == null || GameData.Points.Count == 0 || currentPoint < 0)
            {
                return null;
            }

            return GameData.Points[currentPoint];
        }
    }
    /// <summary>
    /// Only the null and empty cases are checked, so currentPoint + 1 must be a valid index
    /// whenever this is read.
    /// </summary>
    private BagMappingPointSetup NextPointInList
    {
        get
        {
            if (GameData.Points == null || GameData.Points.Count == 0)
            {
                return null;
            }

            return GameData.Points[currentPoint + 1];
        }
    }
    #endregion

    #region Gameplay
    protected override void ShotStarted()
    {
        // Blocks the active point's target in the setup view during the shot. RedoPoint unblocks
        // it.
        _bagMappingSetupView.BlockTarget(currentPoint, true);
        _pointInfoView.ShowButtons(false);
    }

    protected override void StartGameplay()
    {
        base.StartGameplay();

            _pointInfoView.gameObject.SetActive(true);

        if (LoginManager.IsUserLoggedIn)
        {
            var additionalData = new JSONObject();
            // F0 rounds to whole numbers, so a gap of 12.6 is stored as "13".
            additionalData.AddField(IntendedGapDataKey, _gameData.IntendedGap.ToString("F0"));
            additionalData.AddField(GapToleranceDataKey, _gameData.GapTolerance.ToString("F0"));
            // Escapes every double quote, so {"IntendedGap":"13"} is stored as
            // {\"IntendedGap\":\"13\"}.
            activity.AdditionalData = additionalData.ToString().Replace("\"", "\\\"");
            activity.IsDirty = true;
            DatabaseManager.InsertOrUpdate(activity);
        }
    }

    public override bool WatchShot()
    {
        // The first frame after landing gives the carry position relative to the tee. The flag
        // keeps later frames of the same shot from overwriting it.
        if (CSimulationManager.instance.ballHasLanded && !_carryPosWasSaved)
        {
            _carryBallPos = GetRelativeBallPos(currentBall.transform.position, tee.transform.position);
            _carryPosWasSaved = true;
        }

        return base.WatchShot();
    }

    public override int GetClubColorIndex(ClubInfo club)
    {
        // The point index, not the club, picks the colour index, so each point keeps its own
        // colour.
        return currentPoint;
    }

    protected override void ShotDone(Vector3 ballPosition)
    {
        // The final resting spot, relative to the tee like the carry, gives the total position.
        Vector2 totalBallPosition = GetRelativeBallPos(ballPosition, tee.transform.position);
        _currentShotData = new BagMappingShotData(CFlightDataStorage.instance.GetMostRecentFlight(), totalBallPosition, _carryBallPos);

        ShowBallHitResult();
    }

    protected override void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // A replayed shot is not stored again. Only the buttons come back, and the carry flag is
        // reset for the next shot.
        if (isReplay)
        {
            _pointInfoView.ShowButtons(true);
            _carryPosWasSaved = false;
            return;
        }

        AddShotDataToShotList(_currentShotData);

        if (LoginManager.IsUserLoggedIn)
        {
            // The position data is written onto the activity's last shot, which is taken to be the
            // one just added.
            var shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
            shot.CarryPosX = _currentShotData.CarryBallPosition.x;
            shot.CarryPosY = _currentShotData.CarryBallPosition.y;
            shot.TotalPosX = _currentShotData.TotalBallPosition.x;
            shot.TotalPosY = _currentShotData.TotalBallPosition.y;
            shot.IsDirty = true;

            DatabaseManager.InsertOrUpdate(shot);
        }

        UpdateHUDPanel();
        UpdateTargetInfoPanel();

        if (IsGameCompleted)
        {
            ShowFinalResult();
        }
        else
        {
            // For example, with five shots per point, the buttons are hidden once the fifth shot
            // is stored.
            _pointInfoView.ShowButtons(ActivePoint.Shots.Count < maxShotsPerPoint);
        }
    }

    private void AddShotDataToShotList(BagMappingShotData shotData)
    {
        ActivePoint.AddShot(shotData);
        _carryPosWasSaved = false;
    }

    public BagMappingGameData GameData => _gameData;
    public IList<BagMappingPointSetup> PointSetups => _gameData?.Points;

    /// <summary>
    /// Called with the chosen setup. It stores the shot limits, builds the game data with the
    /// current time, and sets setupCompleted before StartGameplay runs.
    /// </summary>
    public void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, float intendedGap, float gapTolerance, bool isLefty, List<BagMappingPointSetup> pointSetups)
    {
        this.maxBestShotsSelected = maxBestShotsSelected;
        this.maxShotsPerPoint = maxShotsPerPoint;

        _gameData = new BagMappingGameData(pointSetups, intendedGap, gapTolerance, DateTime.Now.ToLocalTime());

        _bagMappingSetupView.Show(false);

        // Handedness only changes when membership grants the golfer orientation feature.
        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            gameSettings.UpdateHandnessValue(isLefty);
        }

        setupCompleted = true;
        StartGameplay();
    }

    public void SetupUpdated(List<BagMappingPointSetup> pointSetups, bool isLefty)
    {
        // Changes the clubs mid-game, then refreshes the panel, active club and HUD to match. A
        // club set to N/A drops a point: the played clubs are locked, so the unplayed points take
        // the clubs left.
        while (PointSetups.Count > pointSetups.Count)
        {
            // Drops trailing points until the counts match. With 6 points and 4 setups, indices 5
            // and then 4 are removed.
            PointSetups.RemoveAt(PointSetups.Count - 1);
        }
        GameData.UpdateSetup(pointSetups);

        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            gameSettings.UpdateHandnessValue(isLefty);
        }

        UpdateTargetInfoPanel();
        SetClub();

        UpdateHUDPanel();

        _bagMappingSetupView.Show(false);
    }

    public override void RedoPoint()
    {
        // Clears the point's shots and unblocks its target before the base class replays the
        // point.
        PointSetups[currentPoint].Reset();
        _bagMappingSetupView.BlockTarget(currentPoint, false);

        base.RedoPoint();
    }

    public override void ShowSettings()
    {
        // The setup view is created once and seeded with the saved or default setup. Later calls
        // only show it, until NewGame destroys it.
        if (_bagMappingSetupView == null)
        {
            _bagMappingSetupView = BagMappingSetupView.Create();
            _bagMappingSetupView.Init(this, GetSavedSetup());
        }

        _bagMappingSetupView.Show(true);
    }

    private BagMappingSetupPreset GetSavedSetup()
    {
        // Logged-in users get their last saved settings, and everyone else gets the defaults.
        if (LoginManager.IsUserLoggedIn)
        {
            return LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings;
        }
        else
        {
            return BagMappingSetupPreset.GetDefault();
        }
    }

    protected override void UpdateHUDPanel()
    {

    }

    protected override void UpdateTargetInfoPanel()
    {
        // The point number is shown 1-based, so currentPoint 0 of 5 points reads as point 1 of 5.
        _pointInfoView.UpdateInfo(currentPoint + 1, PointSetups.Count, currentShot, maxShotsPerPoint, ActivePoint.ClubInfo.ClubName);
    }

    protected override bool IsCurrentTargetTheLastOne
    {
        // The active point is the last one when its index is Count - 1.
        get { return currentPoint == GameData.Points.Count - 1; }
    }

    protected override bool IsSetupShown => _bagMappingSetupView != null && _bagMappingSetupView.gameObject.activeSelf;

    protected override void SaveCurrentSetups()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            // Snapshots the running configuration, with clubs kept by UniqueId in point order. The
            // setup view names it before it is saved as the user's last settings.
            var preset = new BagMappingSetupPreset()
            {
                PresetName = "CurrentSetup",
                ShotsPerPoint = maxShotsPerPoint,
                BestShotsSelected = maxBestShotsSelected,
                IntendedGap = GameData.IntendedGap,
                GapTolerance = GameData.GapTolerance,
                IsLefty = CGameManager.instance.UiHolder.GameSettings.IsHandnessLefty,
                Clubs = PointSetups.Select(pointSetup => pointSetup.ClubInfo.UniqueId).ToList()
            };

            _bagMappingSetupView.SetNameForPreset(preset);

            LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings = preset;
            LoginManager.UpdateUser();
        }
    }
    #endregion

    protected override void ShowFinalResult()
    {
        _pointInfoView.ShowButtons(false);
        // Trims the last point down to its best shots before the results are built.
        CleanupPrevPoint();

        SerializeGameToXml();

        if (_resultsView == null)
        {
            // The results view is created once and reused until NewGame destroys it.
            _resultsView = BagMappingResultsView.Create();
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
        // NextPointInList is read here, so this popup must only appear when a further point
        // exists.
        _nextPointView.Show(this, NextPointInList, NextPointNumber, PointSetups.Count);
    }

    private void SerializeGameToXml()
    {
    }

    protected override void StartSubActivity()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            subActivity = SessionAndActivityManager.Instance.CreateSubActivity();
            // When creation fails, subActivity stays null, and FinishSubActivity then does
            // nothing.
            if (subActivity == null)
            {
                return;
            }
            subActivity.TypeId = 103;
            subActivity.SubTypeId = 202;
            AppLog.Log("Added new Bag Mapping subactivity. ID = " + subActivity.Id);
        }
    }

    protected override void FinishSubActivity()
    {
        if (subActivity == null)
        {
            return;
        }
        // Returns early when there is nothing open, such as for a logged-out user. Clearing
        // subActivity afterwards makes a second call do nothing.
        SessionAndActivityManager.Instance.CloseSubActivity();
        AppLog.Log("Closed Bag Mapping subactivity. ID = " + subActivity.Id);
        subActivity = null;
    }

    protected override void CleanupPrevPoint()
    {
        if (ActivePoint == null)
        {
            return;
        }

        // Removes the shot that GetRemotenessShot picks and deletes its flight, until only the
        // best count remains. With 5 shots and 3 best, two are removed. The loop only ends if
        // GetRemotenessShot takes the shot out of Shots.
        while (ActivePoint.Shots.Count > maxBestShotsSelected)
        {
            BagMappingShotData shotData = ActivePoint.GetRemotenessShot();
            CFlightDataStorage.instance.DeleteFlight(shotData.ShotFlightData.timeOfHit);
        }
    }

    protected override void SetupNextPoint()
    {

    }

    #region Settings
    protected override void SetClub()
    {
        // The club always follows the active point's setup.
        clubPopUpManager.SetClub(ActivePoint.ClubInfo);
    }

    protected override void ExitGame()
    {
        // The views are hidden rather than destroyed, so the setup view can be shown again.
        if (_bagMappingSetupView != null)
        {
            _bagMappingSetupView.Deinit();
            _bagMappingSetupView.Show(false);
        }

        if (_resultsView != null)
        {
            _resultsView.Show(false);
        }

        _pointInfoView.gameObject.SetActive(false);

        base.ExitGame();
    }

    protected override void NewGame()
    {
        // Destroys both views and clears the data, so the next ShowSettings rebuilds the setup
        // view from the saved setup.
        if (_bagMappingSetupView != null)
        {
            _bagMappingSetupView.Deinit();
            _bagMappingSetupView.DestroyView();
        }

        _bagMappingSetupView = null;

        if (_resultsView != null)
        {
            _resultsView.Show(false);
            _resultsView.DestroyView();
        }

        _resultsView = null;

        _gameData = null;

        _pointInfoView.ShowButtons(false);

        base.NewGame();
    }

    protected override void RepeatGame()
    {
        if (_bagMappingSetupView == null || GameData.Points == null)
        {
            return;
        }

        // Rebuilds a preset from the running configuration so that the setup view reopens with the
        // same clubs and limits.
        var preset = new BagMappingSetupPreset()
        {
            PresetName = "CurrentSetup",
            ShotsPerPoint = maxShotsPerPoint,
            BestShotsSelected = maxBestShotsSelected,
            IntendedGap = GameData.IntendedGap,
            GapTolerance = GameData.GapTolerance,
            IsLefty = CGameManager.instance.UiHolder.GameSettings.IsHandnessLefty,
            Clubs = PointSetups.Select(pointSetup => pointSetup.ClubInfo.UniqueId).ToList()
        };

        if (_bagMappingSetupView != null)
        {
            _bagMappingSetupView.Deinit();
            _bagMappingSetupView.Show(false);
            _bagMappingSetupView.Init(this, preset);
        }

        if (_resultsView != null)
        {
            _resultsView.Show(false);
        }

        // Reset comes after the results view is hidden, since hiding puts its toggles back to
        // carry and so recalculates the data; the repeat's results are then calculated anew.
        GameData.Reset();

        _pointInfoView.ShowButtons(false);

        base.RepeatGame();
    }

    protected override string NewGameButtonName { get { return NewGameButtonNameString; } }
    protected override string RestartGameButtonName { get { return RestartGameButtonNameString; } }

    #endregion

    protected override void OnFlightWasDeleted(TFlightData flightData)
    {
        _pointInfoView.ShowButtons(false);

        // Finds the deleted shot by esnShotId. A flight that does not belong to the active point
        // leaves the shots as they are.
        var shotToRemove = ActivePoint.Shots.FirstOrDefault(shot => shot.ShotFlightData.esnShotId == flightData.esnShotId);
        if (shotToRemove != null)
        {
            ActivePoint.RemoveShot(shotToRemove);
        }

        // The next shot number follows the remaining shots. With 3 shots and one deleted, 2 remain
        // and currentShot becomes 3.
        currentShot = ActivePoint.Shots.Count + 1;

        base.OnFlightWasDeleted(flightData);
    }
}
