/*
 * Runs the practice area by coordinating a practice-greens controller and a fairways controller,
 * and feeds shot statistics to the HUD. Practice greens takes priority: whenever it is on, its
 * field type and distances are used, otherwise the fairways values are. Applying changed settings
 * opens a new sub-activity through SessionAndActivityManager, after closing any open one. Shots
 * saved while a mode is on are grouped by activity, and the newest activity's shots are turned
 * into the HUD performance. Setup must run before any other member, because it creates both
 * sub-controllers and fetches the views they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalviRelWrapper;
using UITD = MonoSingleton<UIData>;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PracticeAreaController : IPracticeAreaController
{
    public const string Easy1FieldName = "PracticeGreens_1Easy";
    public const string Easy2FieldName = "PracticeGreens_2Easy";
    public const string Easy3FieldName = "PracticeGreens_3Easy";

    public const string Med4FieldName = "PracticeGreens_4Medium";
    public const string Med5FieldName = "PracticeGreens_5Medium";
    public const string Med6FieldName = "PracticeGreens_6Medium";

    public const string Hard7FieldName = "PracticeGreens_7Hard";
    public const string Hard8FieldName = "PracticeGreens_8Hard";
    public const string Hard9FieldName = "PracticeGreens_9Hard";

    /// <summary>
    /// Distinct activities in the order their first shot was saved; the list is not cleared on
    /// ShutDown, so GetPerfomanceList still covers earlier sessions.
    /// </summary>
    private readonly List<Data.Activity> _activitiesList = new List<Data.Activity>();

    private PracticeAreaSettingsView _practiceAreaSettingsView;
    private PracticeAreaHudView _hudView;
    private ClubPopUpManager _clubPopUpManager;

    private PracticeGreensController _practiceGreensController;
    private FairwaysController _fairwaysController;
    private PerformanceData _generalPerfomance;

    /// <summary>
    /// Open sub-activity, or null when none is open or the user was not logged in when one would
    /// have been created.
    /// </summary>
    private Data.Activity _subActivity;

    /// <summary>
    /// Most recently added activity, or null when no shot has been saved yet.
    /// </summary>
    private Data.Activity lastActivity
    {
        get
        {
            if (_activitiesList.Count > 0)
            {
                return _activitiesList[_activitiesList.Count - 1];
            }

            return null;
        }
    }

    #region IPracticeAreaController implementation

    PracticeAreaFieldType IPracticeAreaController.FieldType
    {
        // Falls back to the fairways value even when neither mode is on.
        get { return _practiceGreensController.IsTurnedOn ? _practiceGreensController.FieldType : _fairwaysController.FieldType; }
    }

    float IPracticeAreaController.Distance
    {
        get { return _practiceGreensController.IsTurnedOn ? _practiceGreensController.Distance : _fairwaysController.Distance; }
    }

    private event Action _onNewSubActivityStartedEvent;

    /// <summary>
    /// The interface events wrap private events so that only this class can raise them.
    /// </summary>
    event Action IPracticeAreaController.OnNewSubActivityStartedEvent
    {
        add { _onNewSubActivityStartedEvent += value; }
        remove { _onNewSubActivityStartedEvent -= value; }
    }

    private event Action _onSubActivityFinishedEvent;

    event Action IPracticeAreaController.OnSubActivityFinishedEvent
    {
        add { _onSubActivityFinishedEvent += value; }
        remove { _onSubActivityFinishedEvent -= value; }
    }

    /// <summary>
    /// The HUD Setup must come before ShowLite, because Setup fetches the Animator that ShowLite
    /// plays.
    /// </summary>
    void IPracticeAreaController.Setup()
    {
        _hudView = CGameManager.instance.UiHolder.PracticeAreaHudView;
        _practiceAreaSettingsView = CGameManager.instance.UiHolder.PracticeAreaSettingsView;
        _practiceAreaSettingsView.Setup(this);
        _clubPopUpManager = CGameManager.instance.UiHolder.ClubPopUpManager;

        _hudView.Setup();
        if (CGameSelectManager.GameSelected == CGameManager.GAME_RULES_TYPE.Practice)
        {
            _hudView.ShowLite();
        }

        _practiceGreensController = new PracticeGreensController();
        _practiceGreensController.Setup(this);

        _fairwaysController = new FairwaysController();
        _fairwaysController.Setup(this);
    }

    /// <summary>
    /// Only practice greens reacts to ball-ready and flight-start; fairways handles only the end of
    /// flight.
    /// </summary>
    void IPracticeAreaController.BallReadyToHit()
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallReadyToHit();
        }
    }

    void IPracticeAreaController.BallStartedFlight()
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallStartedFlight();
        }
    }

    void IPracticeAreaController.BallEndedFlight(Transform ballTrans)
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallEndedFlight(ballTrans);
        }
        else if (_fairwaysController.IsTurnedOn)
        {
            _fairwaysController.BallEndedFlight(ballTrans);
        }
    }

    /// <summary>
    /// Nothing is recorded for guests, and the HUD is not refreshed either. Outside an active mode
    /// the HUD gets whatever performance was last computed.
    /// </summary>
    void IPracticeAreaController.SaveShotData(Data.Shot shotdata)
    {
        if (!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        if (_practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn)
        {
            // Several shots share one Activity object, so Contains keeps each activity in the list
            // once.
            if (!_activitiesList.Contains(shotdata.Activity))
            {
                _activitiesList.Add(shotdata.Activity);
            }

            UpdateGeneralPerfomance();
        }

        _hudView.UpdateStatistics(_generalPerfomance);
    }

    void IPracticeAreaController.UpdateTargetInfo(PracticeAreaFieldType fieldType, float distance)
    {
        var fieldName = GetFieldName(fieldType);
        _hudView.UpdateTargetInfo(fieldName, distance);
    }

    bool IPracticeAreaController.IsTurnedOn
    {
        get { return _practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn; }
    }

    bool IPracticeAreaController.IsPracticeGreensTurnedOn
    {
        get { return _practiceGreensController.IsTurnedOn; }
    }

    bool IPracticeAreaController.IsFairwaysTurnedOn
    {
        get { return _fairwaysController.IsTurnedOn; }
    }

    /// <summary>
    /// The button is only switched to active here; if no mode is on, its colours are left as they
    /// were.
    /// </summary>
    void IPracticeAreaController.OnHideSettings()
    {
        if (_practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn)
        {
            _hudView.ChangeButtonColorToActive();
            return;
        }
    }

    void IPracticeAreaController.ApplyPracticeGreensSettings(PracticeGreenSettings settings)
    {
        // Settings are ignored unless the game is running and waiting for a shot, so a mode cannot
        // change mid-flight.
        if (CGameManager.instance.gameState != CGameManager.GAMESTATE.RUNNING ||
            CGameManager.instance.gameSubState != CGameManager.GAME_SUBSTATE.TAKE_SHOT)
        {
            return;
        }

        // ApplySettings reports whether anything changed; unchanged settings keep the current
        // sub-activity open.
        var isSettingsChanged = _practiceGreensController.ApplySettings(settings);

        if (!isSettingsChanged)
        {
            return;
        }

        // Removed first so that re-applying cannot stack handlers, and so a range that is no
        // longer a single distance stops reacting to club changes.
        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;
        _hudView.SetHeader("Practice_PracticeGreens");

        // Removed before it is added, so repeated applies keep one handler and ShutDown removes it.
        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        SessionAndActivityManager.Instance.OnShotWasDeleted += UpdateGeneralPerfomance;

        // When NearEquals treats the minimum and maximum as equal, a club change also restarts the
        // sub-activity; a wider range ignores club changes.
        if (ExtensionsMethods.NearEquals(settings.MinDistance, settings.MaxDistance, 4))
        {
            _clubPopUpManager.OnClubWasChanged += OnSettingsWasChanged;
        }

        OnSettingsWasChanged();
    }

    void IPracticeAreaController.ApplyFairwaysSettings(FairwaysSettings settings)
    {
        if (CGameManager.instance.gameState != CGameManager.GAMESTATE.RUNNING ||
            CGameManager.instance.gameSubState != CGameManager.GAME_SUBSTATE.TAKE_SHOT)
        {
            return;
        }

        bool isSettingsChanged = _fairwaysController.ApplySettings(settings);

        if (!isSettingsChanged)
        {
            return;
        }

        // Unlike practice greens, fairways always restarts the sub-activity on a club change.
        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;
        _hudView.SetHeader("Practice_Fairways");

        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        SessionAndActivityManager.Instance.OnShotWasDeleted += UpdateGeneralPerfomance;
        _clubPopUpManager.OnClubWasChanged += OnSettingsWasChanged;

        OnSettingsWasChanged();
    }

    List<PerformanceData> IPracticeAreaController.GetPerfomanceList()
    {
        return PraciceAreaTools.GetPerformanceDatas(_activitiesList);
    }

    void IPracticeAreaController.ShutDown()
    {
        // Handlers are removed before the controllers shut down, so a late shot deletion or club
        // change cannot start new work.
        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;
        _hudView.ShowLite();

        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.ShutDown();
        }

        if (_fairwaysController.IsTurnedOn)
        {
            _fairwaysController.ShutDown();
        }

        // Called last, so the sub-activity finished event fires after both modes are off.
        CloseSubActivity();
    }

    #endregion

    /// <summary>
    /// Rebuilds the HUD performance from the newest activity. With no activity, no shots, or only
    /// deleted shots, it produces an empty record that carries only the current target settings.
    /// Fairways has a single distance, so it is used as both minimum and maximum.
    /// </summary>
    private void UpdateGeneralPerfomance()
    {
        var currentFieldType = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.FieldType
            : _fairwaysController.FieldType;

        var currentMinDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MinDistance
            : _fairwaysController.Distance;

        var currentMaxDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MaxDistance
            : _fairwaysController.Distance;

        if (lastActivity == null || lastActivity.Shots.Length == 0)
        {
            _generalPerfomance = new PerformanceData
            {
                MinDistance = currentMinDistance,
                MaxDistance = currentMaxDistance,
                FieldType = currentFieldType
            };
        }
        else
        {
            var shots = PraciceAreaTools.WithoutDeletedShots(lastActivity.Shots);
            if (shots.Count == 0)
            {
                _generalPerfomance = new PerformanceData
                {
                    MinDistance = currentMinDistance,
                    MaxDistance = currentMaxDistance,
                    FieldType = currentFieldType
                };
            }
            else
            {
                var firstShot = shots[0];
                // Reads back the field type that CreateSubActivity stored as an int in SubTypeId,
                // so the statistics follow the shot's own activity rather than the current
                // settings.
                var fieldType = (PracticeAreaFieldType)firstShot.Activity.SubTypeId;
                var fieldIndex = fieldType.ToIndex();
                var firstTargetInfo = firstShot.Activity.AdditionalData;

                _generalPerfomance = PraciceAreaTools.GetPerformance(shots, fieldIndex, firstTargetInfo);
            }
        }

        _hudView.UpdateStatistics(_generalPerfomance);
        Debug.Log("GENERAL PERFOMANCE: " + _generalPerfomance.ToString());
    }

    /// <summary>
    /// Skipped for guests, which leaves _subActivity null so that a later CloseSubActivity does
    /// nothing.
    /// </summary>
    private void CreateSubActivity(PracticeAreaGameType gameType)
    {
        if (!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        _subActivity = SessionAndActivityManager.Instance.CreateSubActivity();
        // The same type id is used for both game types; they are told apart by AdditionalData.
        _subActivity.TypeId = 101;

        _subActivity.SubTypeId = (int)(_practiceGreensController.IsTurnedOn
            ? _practiceGreensController.FieldType
            : _fairwaysController.FieldType);

        _subActivity.DistanceToTarget = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.Distance
            : _fairwaysController.Distance;

        // For fairways, minimum, maximum and target distance all hold the single fairway distance,
        // e.g. 150 gives 150/150/150.
        _subActivity.MinTargetDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MinDistance
            : _fairwaysController.Distance;

        _subActivity.MaxTargetDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MaxDistance
            : _fairwaysController.Distance;

        var additionalData = new JSONObject();
        additionalData.AddField("GameType", gameType.ToString());
        // Escapes every double quote with a backslash, so {"GameType":"Fairways"} is stored as
        // {\"GameType\":\"Fairways\"}.
        _subActivity.AdditionalData = additionalData.ToString().Replace("\"", "\\\"");
        // Raised only after every field is filled, so listeners see the complete sub-activity.
        _onNewSubActivityStartedEvent?.Invoke();

        AppLog.Log(string.Format("Added new {0} activity. ID = {1}", gameType, _subActivity.Id));
    }

    private void CloseSubActivity()
    {
        // The null guard turns a second close, or a close without an open sub-activity, into a
        // no-op.
        if (_subActivity == null)
        {
            return;
        }

        SessionAndActivityManager.Instance.CloseSubActivity();

        AppLog.Log(string.Format("Closed {0} activity. ID = {1}", _subActivity.AdditionalData, _subActivity.Id));
        // Cleared before the event fires, so listeners see no open sub-activity.
        _subActivity = null;

        _onSubActivityFinishedEvent?.Invoke();
    }

    /// <summary>
    /// The enum restarts at 1 for each tier while the keys number the fields 1 to 9, e.g. Med1 maps
    /// to the "4Medium" key. Any unlisted value returns a fixed text that is not localized.
    /// </summary>
    private static string GetFieldName(PracticeAreaFieldType targetGreenField)
    {
        const string noSuchFieldString = "No such field";
        switch (targetGreenField)
        {
            case PracticeAreaFieldType.Easy1:
                return LocalizationManager.GetLocalizedString(Easy1FieldName);

            case PracticeAreaFieldType.Easy2:
                return LocalizationManager.GetLocalizedString(Easy2FieldName);

            case PracticeAreaFieldType.Easy3:
                return LocalizationManager.GetLocalizedString(Easy3FieldName);

            case PracticeAreaFieldType.Med1:
                return LocalizationManager.GetLocalizedString(Med4FieldName);

            case PracticeAreaFieldType.Med2:
                return LocalizationManager.GetLocalizedString(Med5FieldName);

            case PracticeAreaFieldType.Med3:
                return LocalizationManager.GetLocalizedString(Med6FieldName);

            case PracticeAreaFieldType.Hard1:
                return LocalizationManager.GetLocalizedString(Hard7FieldName);

            case PracticeAreaFieldType.Hard2:
                return LocalizationManager.GetLocalizedString(Hard8FieldName);

            case PracticeAreaFieldType.Hard3:
                return LocalizationManager.GetLocalizedString(Hard9FieldName);
        }

        return noSuchFieldString;
    }

    private void OnSettingsWasChanged()
    {
        // The old sub-activity must close before the new one is created, because both go through
        // the session manager's single current sub-activity.
        CloseSubActivity();

        // ShowExtended resets the statistics labels to "-" until the first shot of the new
        // sub-activity arrives.
        _hudView.ShowExtended();

        var gameType = _practiceGreensController.IsTurnedOn ? PracticeAreaGameType.PracticeGreens : PracticeAreaGameType.Fairways;
        CreateSubActivity(gameType);
    }
}
