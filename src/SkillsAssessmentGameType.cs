using System.Collections.Generic;
using System.Linq;
using Data;
using DalviRelWrapper;
using UnityEngine;

/// <summary>
/// Game mode that plays the set-up targets in turn, each a green at its distance on the range
/// played with its club, a number of shots at each; a popup leads from a full target to the next,
/// and the exit popup follows the last one.
/// </summary>
public class SkillsAssessmentGameType : GameImprovementBehaviour, ISkillsAssessmentGameType, ITargetHitResultReceiver
{
    private const int TargetDiameter = 10; // yards
    private const string NewGameButtonNameString = "SkillsAssessment_NewSkillsAssessment";
    private const string RestartGameButtonNameString = "SkillsAssessment_RepeatSkillsAssessment";

    private readonly GreenTargetView _greenTargetView;
    private SkillsAssessmentSetupView _setupView;
    private SkillsAssessmentNextTargetPopupView _nextTargetView;
    private SAGameData _gameData;

    public SkillsAssessmentGameType(float timeWatchBall) : base(timeWatchBall)
    {
        // The setup view opens as soon as the mode is built. _gameData stays null until
        // SetupCompleted, so TargetSetups is null until then.
        _greenTargetView = CGameManager.instance.UiHolder.GreenTargetView;
        ShowSettings();
    }

    public SAGameData GameData => _gameData;
    public IList<SkillAssessmentTargetSetup> TargetSetups => _gameData?.Targets;

    /// <summary>
    /// ActiveTarget and ActiveShots need _gameData set and currentPoint inside Targets.
    /// </summary>
    private SkillAssessmentTargetSetup ActiveTarget => _gameData.Targets[currentPoint];
    private List<TFlightData> ActiveShots => _gameData.Shots[currentPoint];

    public void SetupCompleted(int maxShotsPerTarget, int maxBestShotsSelected, bool isLefty, List<SkillAssessmentTargetSetup> assessmentTargetSetups)
    {
        maxShotsPerPoint = maxShotsPerTarget;
        this.maxBestShotsSelected = maxBestShotsSelected;
        // The game data must exist before StartGameplay, because SetupNextPoint reads
        // ActiveTarget.
        _gameData = new SAGameData(assessmentTargetSetups);
        _setupView.Show(false);
        UpdateHandedness(isLefty);

        setupCompleted = true;
        StartGameplay();
    }

    public void SetupUpdated(List<SkillAssessmentTargetSetup> assessmentTargetSetups, bool isLefty)
    {
        _gameData.UpdateSetup(assessmentTargetSetups);
        UpdateHandedness(isLefty);
        // The old target is removed before the updated one is placed, so only one stays on the
        // range. The club follows the updated target.
        CleanupPrevPoint();
        SetupNextPoint();
        SetClub();
        _setupView.Show(false);
    }

    private void UpdateHandedness(bool isLefty)
    {
        // isLefty is applied only when membership grants golfer orientation. Otherwise it is
        // ignored.
        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            gameSettings.UpdateHandnessValue(isLefty);
        }
    }

    public override void ShowSettings()
    {
        if (_setupView == null)
        {
            _setupView = SkillsAssessmentSetupView.Create();
            // The view is built once and reused, so the saved setup is read only on the first
            // call.
            _setupView.Init(this, GetSavedSetup());
        }

        _setupView.Show(true);
    }

    private SkillsAssessmentSetupPreset GetSavedSetup()
    {
        // Falls back to the default preset when no one is logged in or nothing has been saved.
        return (LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.Settings.SASettings.LastGameSettings : null) ?? SkillsAssessmentSetupPreset.GetDefault();
    }

    protected override void StartGameplay()
    {
        base.StartGameplay();
        SetupNextPoint();
    }

    /// <summary>
    /// Places the current target on the range.
    /// </summary>
    protected override void SetupNextPoint()
    {
        // The target gets this object and reports each result back through SetBallHitResult.
        _greenTargetView.CreateSkillsAssessmentTarget(TargetDiameter, ActiveTarget.Distance, this);
    }

    protected override void CleanupPrevPoint()
    {
        _greenTargetView.RemoveTarget();
    }

    protected override void SetClub()
    {
        clubPopUpManager.SetClub(ActiveTarget.ClubInfo);
    }

    public void SetBallHitResult(bool result)
    {
        AppLog.Log(string.Format("Skills Assessment shot result: {0}", result));
        if (result)
        {
            CGameManager.instance.UiHolder.HitMissView.ShowHit();
        }
        else
        {
            CGameManager.instance.UiHolder.HitMissView.ShowMiss();
        }
    }

    public override int GetClubColorIndex(ClubInfo club)
    {
        // The colour follows the target index, so every shot at one target shares a colour,
        // whatever the club.
        return currentPoint;
    }

    protected override void ShotStarted()
    {
    }

    /// <summary>
    /// The target tells whether the ball lies on it.
    /// </summary>
    protected override void ShotDone(Vector3 ballPosition)
    {
        _greenTargetView.CheckBall(currentBall.transform);
    }

    protected override void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // A replayed shot is already in the list.
        if (isReplay)
        {
            return;
        }

        ActiveShots.Add(CFlightDataStorage.instance.GetMostRecentFlight());
        // Checked after the shot is added, so the last shot at the last target leads to the final
        // result.
        if (IsGameCompleted)
        {
            ShowFinalResult();
        }
    }

    protected override void ShowNextTargetPopup()
    {
        if (_nextTargetView == null)
        {
            _nextTargetView = SkillsAssessmentNextTargetPopupView.Create();
        }

        // Reads currentPoint + 1, so the current target must not be the last one.
        _nextTargetView.Show(this, _gameData.Targets[currentPoint + 1], NextPointNumber);
    }

    protected override void ShowFinalResult()
    {
        CleanupPrevPoint();
        ShowExitPopup();
    }

    public override void RedoPoint()
    {
        ActiveShots.Clear();
        base.RedoPoint();
    }

    protected override void OnFlightWasDeleted(TFlightData flightData)
    {
        // A deletion before any setup is ignored.
        if (_gameData == null)
        {
            return;
        }
        ActiveShots.RemoveAll(shot => shot.esnShotId == flightData.esnShotId);
        // The next shot number follows the shots that remain: with 3 shots and one deleted,
        // currentShot becomes 3.
        currentShot = ActiveShots.Count + 1;
        base.OnFlightWasDeleted(flightData);
    }

    protected override void StartSubActivity()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            subActivity = SessionAndActivityManager.Instance.CreateSubActivity();
            // When no sub-activity is created, no type is set and FinishSubActivity does nothing.
            if (subActivity == null)
            {
                return;
            }
            subActivity.TypeId = 102;
            // 200 plus the SkillsAssessment rules value.
            subActivity.SubTypeId = Activity.GetChallengesSubTypeForGameRulesType(CGameManager.GAME_RULES_TYPE.SkillsAssessment);
        }
    }

    protected override void FinishSubActivity()
    {
        if (subActivity == null)
        {
            return;
        }
        SessionAndActivityManager.Instance.CloseSubActivity();
        // Cleared so that a second call does not close the sub-activity again.
        subActivity = null;
    }

    protected override void NewGame()
    {
        // Dropping the data means the next setup starts from nothing.
        _gameData = null;
        base.NewGame();
    }

    protected override void RepeatGame()
    {
        // Keeps the same targets in a new SAGameData.
        _gameData = new SAGameData(_gameData.Targets);
        base.RepeatGame();
    }

    protected override void ExitGame()
    {
        // The constructor's ShowSettings always creates _setupView, so it is set here.
        _setupView.Show(false);
        CGameManager.instance.UiHolder.HitMissView.HideAll();
        CleanupPrevPoint();
        base.ExitGame();
    }

    /// <summary>
    /// With 4 targets, the last one has index 3.
    /// </summary>
    protected override bool IsCurrentTargetTheLastOne => currentPoint == _gameData.Targets.Count - 1;
    protected override bool IsSetupShown => _setupView != null && _setupView.gameObject.activeSelf;
    protected override string NewGameButtonName => NewGameButtonNameString;
    protected override string RestartGameButtonName => RestartGameButtonNameString;

    /// <summary>
    /// A logged-in player's confirmed setup is kept with the player and offered at the next start.
    /// </summary>
    protected override void SaveCurrentSetups()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            // Needs _gameData, because TargetSetups is null without it.
            LoginManager.CurrentUserData.Settings.SASettings.LastGameSettings = new SkillsAssessmentSetupPreset
            {
                PresetName = "CurrentSetup",
                ShotsPerTarget = maxShotsPerPoint,
                BestShotsSelected = maxBestShotsSelected,
                IsLefty = gameSettings.IsHandnessLefty,
                Distances = TargetSetups.Select(target => target.Distance).ToList(),
                Clubs = TargetSetups.Select(target => target.ClubInfo.UniqueId).ToList()
            };
            // Sends the user record with the new settings.
            LoginManager.UpdateUser();
        }
    }

    protected override void UpdateHUDPanel()
    {
    }

    protected override void UpdateTargetInfoPanel()
    {
    }
}
