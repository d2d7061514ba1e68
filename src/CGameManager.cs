using System;
using Security;
using UnityEngine;

/// <summary>
/// The main scene's shot loop. In TAKE_SHOT the device is armed; a launched ball starts WATCH_SHOT
/// (OnShotStarted); the ball at rest starts POST_SHOT (OnShotEnded), which after the watch time
/// resets the ball and returns to TAKE_SHOT. The game chosen in CGameSelectManager is created on the
/// first frame and then arms the device, watches the ball (with the watch time) and takes each shot
/// in POST_SHOT, until it asks to shut down.
/// </summary>
public class CGameManager : MonoBehaviour
{
    public enum GAMESTATE { INIT, RUNNING }
    public enum GAME_SUBSTATE { TAKE_SHOT, WATCH_SHOT, POST_SHOT }
    public enum GAME_RULES_TYPE { Practice, SkillsAssessment, BagMapping, WedgeMatrix, LongDrive, ClosestToPin, Bullseye }

    public static CGameManager instance;

    public float timeWatchBall = 2f;
    public GAMESTATE gameState;
    public GAME_SUBSTATE gameSubState;
    public GAME_RULES_TYPE currentGameType = GAME_RULES_TYPE.Practice;
    public bool isReplayReady;

    private GameUIHolder _uiHolder;
    private CKitchenTimer _watchBallTimer;
    private BaseGameBehaviour _game;

    public event Action OnShotStarted;
    public event Action OnShotEnded;

    public GAME_TYPE GameType { get; set; } = GAME_TYPE.SINGLE_PLAYER;
    public bool IsReplay { get; private set; }

    /// <summary>
    /// The holder of the scene's views: the object tagged MainCanvas.
    /// </summary>
    public GameUIHolder UiHolder
    {
        get { return _uiHolder ?? (_uiHolder = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<GameUIHolder>()); }
    }

    private void Awake()
    {
        instance = this;
        _watchBallTimer = new CKitchenTimer(timeWatchBall);
    }

    /// <summary>
    /// The first frame, after every view has started, sets up the views and takes the first shot.
    /// </summary>
    private void Update()
    {
        CSimulationManager simulation = CSimulationManager.instance;
        if (_game != null && _game.IsShutDownRequested)
        {
            _game.ShutDownCleanUp();
            _game = null;
            currentGameType = GAME_RULES_TYPE.Practice;
        }
        if (gameState == GAMESTATE.INIT)
        {
            UiHolder.NumericDisplays.SetPanels();
            currentGameType = CGameSelectManager.GameSelected;
            if (currentGameType == GAME_RULES_TYPE.BagMapping)
                _game = new BagMappingGameType(timeWatchBall);
            gameState = GAMESTATE.RUNNING;
            gameSubState = GAME_SUBSTATE.TAKE_SHOT;
        }
        switch (gameSubState)
        {
            case GAME_SUBSTATE.TAKE_SHOT:
                if (_game != null ? _game.TakeShot() : simulation.ballLaunched)
                {
                    isReplayReady = false;
                    SecurityWrapperService.Instance?.DisarmBox();
                    gameSubState = GAME_SUBSTATE.WATCH_SHOT;
                    OnShotStarted?.Invoke();
                    break;
                }
                if (_game == null)
                    SecurityWrapperService.Instance?.ArmBox();
                isReplayReady = CFlightDataStorage.instance.ShotsCount > 0;
                break;
            case GAME_SUBSTATE.WATCH_SHOT:
                if (_game != null ? _game.WatchShot() : simulation.isSimulationComplete)
                {
                    _watchBallTimer.Reset();
                    gameSubState = GAME_SUBSTATE.POST_SHOT;
                    OnShotEnded?.Invoke();
                    if (IsReplay)
                        UiHolder.NumericDisplays.ResetDialsAfterReplay();
                    else
                        UiHolder.NumericDisplays.AnimateData();
                    _game?.PostShot();
                }
                break;
            case GAME_SUBSTATE.POST_SHOT:
                _watchBallTimer.UpdateDeltaTime();
                if (_game != null || _watchBallTimer.isDone)
                {
                    simulation.ResetScene();
                    IsReplay = false;
                    gameSubState = GAME_SUBSTATE.TAKE_SHOT;
                }
                break;
        }
    }

    /// <summary>
    /// Flies the shot selected on the numeric displays again, when one is ready to be replayed.
    /// </summary>
    public void RequestShotReplay()
    {
        if (gameSubState != GAME_SUBSTATE.TAKE_SHOT || !isReplayReady)
            return;
        IsReplay = true;
        CSimulationManager.instance.ReplayFlight(CFlightDataStorage.instance.GetFlightData(UiHolder.NumericDisplays.SelectedShot - 1));
    }

    /// <summary>
    /// The club chosen in the club pop-up: the club of the next shot.
    /// </summary>
    public ClubInfo GetCurrentClub()
    {
        return UiHolder.ClubPopUpManager.CurrentClub;
    }

    public void DeleteShot(TFlightData flightData)
    {
        if (flightData == null)
            return;
        CFlightDataStorage.instance.DeleteFlight(flightData.timeOfHit);
        UiHolder.NumericDisplaysStatic.DeleteLineFor(flightData);
        UiHolder.NumericDisplays.ResetDisplayAfterDeleteShot();
    }
}
