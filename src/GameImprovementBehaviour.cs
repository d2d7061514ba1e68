using Data;
using Security;
using UnityEngine;

/// <summary>
/// A drill played point by point (a club or a target each), maxShotsPerPoint shots at each: a popup
/// leads from a full point to the next, and the last point's last shot completes the game.
/// currentShot is the 1-based number of the shot the current point waits for, so after a delete
/// the subclass sets it back to the shots left + 1.
/// </summary>
public abstract class GameImprovementBehaviour : BaseGameBehaviour, IGameImprovementGameType
{
    private const string ExitGameButtonName = "Menu_Exit";

    protected int currentPoint;
    protected int currentShot = 1;
    protected int maxShotsPerPoint;
    protected int maxBestShotsSelected;
    protected bool setupCompleted;
    protected Activity subActivity;

    private bool _isGameCompleted;

    protected GameImprovementBehaviour(float timeWatchBall)
    {
        ktWatchBall.OverideTimerToWaitValue(timeWatchBall);
        CFlightDataStorage.instance.OnFlightWasDeleted += OnFlightWasDeleted;
    }

    public bool IsGameCompleted
    {
        get { return _isGameCompleted; }
    }

    /// <summary>
    /// 1-based number of the point after the current one.
    /// </summary>
    protected int NextPointNumber
    {
        get { return currentPoint + 2; }
    }

    /// <summary>
    /// A shot counts only between the setup and the game's end, while the setup is closed and the
    /// point is not full.
    /// </summary>
    private bool IsShotAwaited
    {
        get { return setupCompleted && !IsSetupShown && !_isGameCompleted && currentShot <= maxShotsPerPoint; }
    }

    /// <summary>
    /// The device is armed only while a shot counts.
    /// </summary>
    public override bool TakeShot()
    {
        if (!IsShotAwaited)
        {
            SecurityWrapperService.Instance?.DisarmBox();
            return CSimulationManager.instance.ballLaunched;
        }
        if (!base.TakeShot())
            return false;
        ShotStarted();
        return true;
    }

    public override bool PostShot()
    {
        if (!IsShotAwaited)
            return true;
        Vector3 ballPosition = currentBall.transform.position;
        ShotDone(ballPosition);
        if (!isReplay)
        {
            currentShot++;
            _isGameCompleted = IsCurrentTargetTheLastOne && currentShot > maxShotsPerPoint;
        }
        AddShotToCurrentTarget(ballPosition);
        if (!isReplay && !_isGameCompleted && currentShot > maxShotsPerPoint)
            ShowNextTargetPopup();
        return true;
    }

    public override void ShutDownCleanUp()
    {
        CFlightDataStorage.instance.OnFlightWasDeleted -= OnFlightWasDeleted;
        base.ShutDownCleanUp();
    }

    public virtual void NextPoint()
    {
        CleanupPrevPoint();
        currentPoint++;
        currentShot = 1;
        SetupNextPoint();
        SetClub();
        UpdateTargetInfoPanel();
        UpdateHUDPanel();
    }

    /// <summary>
    /// Plays the current point again from its first shot.
    /// </summary>
    public virtual void RedoPoint()
    {
        currentShot = 1;
        UpdateTargetInfoPanel();
        UpdateHUDPanel();
    }

    /// <summary>
    /// Deletes the point's last shot, so that it is played again.
    /// </summary>
    public virtual void RedoShot()
    {
        OnDeleteShotButtonClick();
    }

    /// <summary>
    /// The pause menu's main menu opens the drill's exit pop-up.
    /// </summary>
    public override void RequestExitGame()
    {
        ShowExitPopup();
    }

    public virtual void ShowExitPopup()
    {
        _gameExitPanel.Show(NewGameButtonName, RestartGameButtonName, ExitGameButtonName, NewGame, RepeatGame, ExitGame);
    }

    public abstract void ShowSettings();

    public abstract int GetClubColorIndex(ClubInfo club);

    protected void OnDeleteShotButtonClick()
    {
        CGameManager.instance.DeleteShot(CFlightDataStorage.instance.GetMostRecentFlight());
    }

    protected void OnReplayShotButtonClick()
    {
        CGameManager.instance.RequestShotReplay();
    }

    /// <summary>
    /// Where the ball lies from the tee, in yards: x to the right, y down the range.
    /// </summary>
    protected Vector2 GetRelativeBallPos(Vector3 ballPosition, Vector3 teePosition)
    {
        return new Vector2(ballPosition.x - teePosition.x, ballPosition.z - teePosition.z) * 1.0936133f;
    }

    /// <summary>
    /// The last shot's tracer takes its club's colour.
    /// </summary>
    protected void ShowBallHitResult()
    {
        TFlightData flight = CFlightDataStorage.instance.GetMostRecentFlight();
        flight.flightColor = Club.GetClubColorByIndex(GetClubColorIndex(flight.ClubInfo));
    }

    /// <summary>
    /// After the setup: saves it, opens the sub-activity and waits for the first point's first shot.
    /// </summary>
    protected virtual void StartGameplay()
    {
        currentPoint = 0;
        currentShot = 1;
        _isGameCompleted = false;
        SaveCurrentSetups();
        StartSubActivity();
        StartActivity();
        SetClub();
        UpdateTargetInfoPanel();
        UpdateHUDPanel();
    }

    protected virtual void OnFlightWasDeleted(TFlightData flightData)
    {
        UpdateTargetInfoPanel();
        UpdateHUDPanel();
    }

    protected virtual void NewGame()
    {
        _gameExitPanel.Hide();
        FinishSubActivity();
        setupCompleted = false;
        _isGameCompleted = false;
        ShowSettings();
    }

    protected virtual void RepeatGame()
    {
        _gameExitPanel.Hide();
        FinishSubActivity();
        StartGameplay();
    }

    protected virtual void ExitGame()
    {
        _gameExitPanel.Hide();
        FinishSubActivity();
        ShutDownRequest();
    }

    protected abstract bool IsCurrentTargetTheLastOne { get; }
    protected abstract bool IsSetupShown { get; }
    protected abstract string NewGameButtonName { get; }
    protected abstract string RestartGameButtonName { get; }
    protected abstract void ShotStarted();
    protected abstract void ShotDone(Vector3 ballPosition);
    protected abstract void AddShotToCurrentTarget(Vector3 ballPosition);
    protected abstract void ShowNextTargetPopup();
    protected abstract void ShowFinalResult();
    protected abstract void CleanupPrevPoint();
    protected abstract void SetupNextPoint();
    protected abstract void SetClub();
    protected abstract void UpdateHUDPanel();
    protected abstract void UpdateTargetInfoPanel();
    protected abstract void SaveCurrentSetups();
    protected abstract void StartSubActivity();
    protected abstract void FinishSubActivity();
}
