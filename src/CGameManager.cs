using System;
using Data;
using Security;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main scene's shot loop. In TAKE_SHOT the device is armed; a launched ball starts WATCH_SHOT
/// (OnShotStarted); the ball at rest starts POST_SHOT (OnShotEnded), which after the watch time
/// resets the ball and returns to TAKE_SHOT. The game chosen in CGameSelectManager is created on the
/// first frame and then arms the device, watches the ball (with the watch time) and takes each shot
/// in POST_SHOT, until it asks to shut down. A challenge is driven turn by turn (UpdateChallenge).
/// </summary>
public class CGameManager : MonoBehaviour
{
    public enum GAMESTATE { INIT, RUNNING }
    public enum GAME_SUBSTATE { TAKE_SHOT, WATCH_SHOT, POST_SHOT }
    public enum GAME_RULES_TYPE { Practice, SkillsAssessment, BagMapping, WedgeMatrix, LongDrive, ClosestToPin, Bullseye }

    public static CGameManager instance;

    public float timeWatchBall = 2f;
    public float timeWinnerScreen = 3f;
    public GAMESTATE gameState;
    public GAME_SUBSTATE gameSubState;
    public GAME_RULES_TYPE currentGameType = GAME_RULES_TYPE.Practice;
    public bool isReplayReady;

    private GameUIHolder _uiHolder;
    private CKitchenTimer _watchBallTimer;
    private BaseGameBehaviour _game;
    private IPracticeAreaController _practiceArea;
    private bool _isChallengeSetUp;
    private bool _isTeeReady;
    private bool _hasShotEnded;

    public event Action OnShotStarted;
    public event Action OnShotEnded;

    /// <summary>
    /// The practice area (greens and fairways targets), set up with the scene; it follows the shots
    /// while no game type is played.
    /// </summary>
    private IPracticeAreaController PracticeArea
    {
        get { return _game == null ? _practiceArea : null; }
    }

    public GAME_TYPE GameType { get; set; } = GAME_TYPE.SINGLE_PLAYER;
    public bool IsReplay { get; private set; }

    public bool IsGameOver
    {
        get { return _game != null && _game.IsGameOver; }
    }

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
        if (_game is ChallengeGameBehaviour challenge)
        {
            UpdateChallenge(challenge);
            return;
        }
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
            SessionAndActivityManager.Instance.Attach();
            currentGameType = CGameSelectManager.GameSelected;
            if (currentGameType == GAME_RULES_TYPE.BagMapping)
                _game = new BagMappingGameType(timeWatchBall);
            if (currentGameType == GAME_RULES_TYPE.WedgeMatrix)
                _game = new WedgeMatrixGameType(timeWatchBall);
            if (currentGameType == GAME_RULES_TYPE.SkillsAssessment)
                _game = new SkillsAssessmentGameType(timeWatchBall);
            _practiceArea = new PracticeAreaController();
            _practiceArea.Setup();
            gameState = GAMESTATE.RUNNING;
            gameSubState = GAME_SUBSTATE.TAKE_SHOT;
            if (CreateChallenge())
                return;
            PracticeArea?.BallReadyToHit();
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
                    BlockButtonsDuringShot(true);
                    PracticeArea?.BallStartedFlight();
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
                    BlockButtonsDuringShot(false);
                    PracticeArea?.BallEndedFlight(FindObjectOfType<CBall>().transform);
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
                    PracticeArea?.BallReadyToHit();
                }
                break;
        }
    }

    /// <summary>
    /// The challenge chosen, if one is: it shows its options, and its dials are the leaderboard
    /// menu's.
    /// </summary>
    private bool CreateChallenge()
    {
        switch (currentGameType)
        {
            case GAME_RULES_TYPE.ClosestToPin:
                _game = new ClosestToPinGameType(timeWatchBall, timeWinnerScreen);
                break;
            case GAME_RULES_TYPE.LongDrive:
                _game = new LongDriveGameType(timeWatchBall, timeWinnerScreen);
                break;
            case GAME_RULES_TYPE.Bullseye:
                _game = new TargetPracticeGameType(timeWatchBall, timeWinnerScreen);
                break;
            default:
                return false;
        }
        UiHolder.NumericDisplays.SetPanels();
        return true;
    }

    /// <summary>
    /// Once the options are chosen the challenge is set up; then each turn: PrepareTee, TakeShot
    /// until the ball flies, WatchShot (the shot ends, and is saved, as the ball comes to rest),
    /// PostShot and SetNextTurn. At game over, GameOver each frame until the player chooses: play
    /// again resets the game, a new game or leaving it starts the scene again.
    /// </summary>
    private void UpdateChallenge(ChallengeGameBehaviour game)
    {
        if (game.IsShutDownRequested || game.IsNewGame)
        {
            RequestShutdown(game.IsNewGame);
            return;
        }
        if (game.IsPlayAgain)
        {
            game.ResetGame();
            _isTeeReady = false;
            gameSubState = GAME_SUBSTATE.TAKE_SHOT;
        }
        if (!_isChallengeSetUp)
        {
            if (!game.IsReadyForGameStart)
                return;
            game.SetUp();
            _isChallengeSetUp = true;
        }
        if (game.IsGameOver)
        {
            game.GameOver();
            return;
        }
        switch (gameSubState)
        {
            case GAME_SUBSTATE.TAKE_SHOT:
                if (!_isTeeReady)
                    _isTeeReady = game.PrepareTee();
                if (!_isTeeReady || !game.TakeShot())
                    return;
                SecurityWrapperService.Instance?.DisarmBox();
                _hasShotEnded = false;
                gameSubState = GAME_SUBSTATE.WATCH_SHOT;
                OnShotStarted?.Invoke();
                BlockButtonsDuringShot(true);
                break;
            case GAME_SUBSTATE.WATCH_SHOT:
                if (!_hasShotEnded && CSimulationManager.instance.isSimulationComplete)
                {
                    _hasShotEnded = true;
                    OnShotEnded?.Invoke();
                    BlockButtonsDuringShot(false);
                }
                if (game.WatchShot())
                    gameSubState = GAME_SUBSTATE.POST_SHOT;
                break;
            case GAME_SUBSTATE.POST_SHOT:
                game.PostShot();
                game.SetNextTurn();
                _isTeeReady = false;
                gameSubState = GAME_SUBSTATE.TAKE_SHOT;
                break;
        }
    }

    /// <summary>
    /// Ends the game being played; the scene starts again, with the same game (a restart) or the
    /// range.
    /// </summary>
    public void RequestShutdown(bool isRestart)
    {
        _game?.ShutDownCleanUp();
        _game = null;
        if (!isRestart)
            CGameSelectManager.GameSelected = GAME_RULES_TYPE.Practice;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The game shows its exit choices, on the scene's exit panel (the pause menu's main menu, a
    /// finished game's leaderboard closed).
    /// </summary>
    public void RequestExitGame()
    {
        _game?.RequestExitGame();
    }

    /// <summary>
    /// The practice HUD's, the pause menu's and the displays' buttons can't be pressed from the
    /// launch until the shot is over.
    /// </summary>
    private void BlockButtonsDuringShot(bool block)
    {
        UiHolder.PracticeAreaHudView.BlockButtons(block);
        UiHolder.PauseMenuObj.GetComponentInChildren<PauseMenu>(true).BlockButtonsDuringShot(block);
        UiHolder.NumericDisplays.BlockButtonsDuringShot(block);
    }

    /// <summary>
    /// A player signed in at an event's kiosk joins the game. The kiosk's handedness switch reads as
    /// the other handedness switches do: at its left end (0) the player is left-handed.
    /// </summary>
    public void AddNewPlayerToEventGame(string name, string shortName, bool isLefty, bool isGuest, Color color, string email)
    {
        _game.AddNewPlayer(name, shortName, isLefty, isGuest, null, color, email);
    }

    /// <summary>
    /// How a challenge's games are ranked by their best shot: the least distance to the pin, the
    /// longest drive, the most points.
    /// </summary>
    public static DatabaseManager.QueryAggregateFunc ConvertGameTypeToQueryAggregateFunc(GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case GAME_RULES_TYPE.ClosestToPin:
                return DatabaseManager.QueryAggregateFunc.MIN;
            case GAME_RULES_TYPE.Bullseye:
                return DatabaseManager.QueryAggregateFunc.SUM;
            default:
                return DatabaseManager.QueryAggregateFunc.MAX;
        }
    }

    /// <summary>
    /// Leaving the scene ends the practice: its open sub-activity is closed.
    /// </summary>
    private void OnDestroy()
    {
        _practiceArea?.ShutDown();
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
