using System.Collections.Generic;
using Data;
using Security;
using UnityEngine;

/// <summary>
/// A game type the game manager drives each frame: TakeShot until the ball is launched, WatchShot
/// until it has rested for the watch time, then PostShot once. Holds the scene's tee, pin and ball,
/// the club pop-up, settings, displays, camera and exit panel, the players, and the activity its
/// shots are saved to. A game ends by asking for a shutdown; the game manager then cleans it up and
/// drops it. Turn-based games (challenges) also prepare the tee for each turn, move on to the next
/// turn after a shot, and end in game over.
/// </summary>
public abstract class BaseGameBehaviour
{
    protected const CGolfCamera.CAMERA_BEHAVIOR DefaultCameraBehavior = CGolfCamera.CAMERA_BEHAVIOR.CAMERA_FOLLOW;
    private const float NextUpSeconds = 2f;

    protected readonly CKitchenTimer ktWatchBall = new CKitchenTimer(0f);
    protected readonly CKitchenTimer ktWatchWinnerScreen = new CKitchenTimer(0f);
    protected readonly CKitchenTimer KTWatchNextUp = new CKitchenTimer(NextUpSeconds);
    protected readonly List<PLAYER> players = new List<PLAYER>();
    protected GameObject tee;
    protected GameObject pin;
    protected CBall currentBall;
    protected GameSettings gameSettings;
    protected ClubPopUpManager clubPopUpManager;
    protected GameExitPanelView _gameExitPanel;
    protected Activity activity;
    protected NumericDisplays numericDisplays;
    protected GameObject uiDialsHUD;
    protected GameObject uiClubSelect;
    protected PreAndPostShotPillView uiPillPanel;
    protected PanelFade panelFade;
    protected TracerManager tracerManager;
    protected CGolfCamera golfCameraManager;
    protected CGolfCamera.CAMERA_BEHAVIOR _cameraBehaviour = DefaultCameraBehavior;
    protected bool ignoreBallLand;
    protected bool isReplayAvailable;

    private readonly CBall _teeBall;
    private readonly List<CBall> _prevBalls = new List<CBall>();
    private bool _hasSubActivity;

    protected BaseGameBehaviour()
    {
        GameUIHolder uiHolder = CGameManager.instance.UiHolder;
        gameSettings = uiHolder.GameSettings;
        clubPopUpManager = uiHolder.ClubPopUpManager;
        _gameExitPanel = uiHolder.GameExitPanel;
        numericDisplays = uiHolder.NumericDisplays;
        uiDialsHUD = numericDisplays.gameObject;
        uiClubSelect = clubPopUpManager.gameObject;
        uiPillPanel = uiHolder.PillPanel;
        panelFade = uiHolder.PanelFade;
        tracerManager = uiHolder.TracerManager;
        tee = GameObject.FindGameObjectWithTag("Tee");
        pin = GameObject.FindGameObjectWithTag("Pin");
        currentBall = _teeBall = Object.FindObjectOfType<CBall>();
        golfCameraManager = Object.FindObjectOfType<CGolfCamera>();
    }

    /// <summary>
    /// The shot flying or at rest replays a stored one.
    /// </summary>
    protected bool isReplay
    {
        get { return CGameManager.instance.IsReplay; }
    }

    public bool IsShutDownRequested { get; private set; }

    public bool IsGameOver { get; private set; }

    /// <summary>
    /// Single player, multiplayer or event, as chosen in the game's options.
    /// </summary>
    public GAME_TYPE GameType
    {
        get { return CGameManager.instance.GameType; }
    }

    protected GAME_TYPE gamePlayersType
    {
        get { return GameType; }
    }

    protected ClubInfo CurrentClub
    {
        get { return clubPopUpManager.CurrentClub; }
    }

    public virtual bool IsReadyForGameStart
    {
        get { return true; }
    }

    public virtual bool IsPlayAgain { get; protected set; }

    public virtual bool IsNewGame { get; protected set; }

    public virtual bool IsNewPlayerAdded { get; protected set; }

    public virtual PLAYER CurrentChallengePlayer
    {
        get { return players[0]; }
    }

    /// <summary>
    /// The one player of a single player game: the logged-in user, else the default name, with the
    /// golfer orientation of the settings.
    /// </summary>
    public virtual void SetUp()
    {
        string name = LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.NickName : LocalizationManager.GetLocalizedString("ChallengeCTP_Player1");
        AddPlayerToGame(0, name, name.Substring(0, 1), gameSettings.IsHandnessLefty, !LoginManager.IsUserLoggedIn, LoginManager.CurrentUserData);
    }

    public virtual void AddNewPlayer(string username, string shortName, bool isLefty, bool isGuest, User playerUser = null, Color playerColor = default(Color), string eventEmail = null)
    {
        AddPlayerToGame(players.Count, username, shortName, isLefty, isGuest, playerUser, playerColor, eventEmail);
    }

    /// <summary>
    /// True once the tee is ready for the turn's shot.
    /// </summary>
    public virtual bool PrepareTee()
    {
        return true;
    }

    /// <summary>
    /// Keeps the device armed; true once the ball is launched.
    /// </summary>
    public virtual bool TakeShot()
    {
        SecurityWrapperService.Instance?.ArmBox();
        return CSimulationManager.instance.ballLaunched;
    }

    /// <summary>
    /// True once the ball has rested for the watch time.
    /// </summary>
    public virtual bool WatchShot()
    {
        if (!CSimulationManager.instance.isSimulationComplete)
        {
            ProcessWatchShot_BallIsMidFlight();
            return false;
        }
        return ProcessWatchShot_IsSimulationComplete();
    }

    public virtual bool PostShot()
    {
        return true;
    }

    /// <summary>
    /// Puts the ball back on the tee for the next turn.
    /// </summary>
    public virtual bool SetNextTurn()
    {
        CSimulationManager.instance.ResetScene();
        return true;
    }

    /// <summary>
    /// Called each frame of game over; true once the player has chosen what comes next.
    /// </summary>
    public virtual bool GameOver()
    {
        return false;
    }

    public virtual void RequestExitGame()
    {
    }

    public virtual void ChangeCameraMode(CGolfCamera.CAMERA_BEHAVIOR camMode, bool isIgnoreBallLand)
    {
    }

    /// <summary>
    /// The same game from its start: no balls left on the range, the tee's ball, no club, and a new
    /// activity for its shots.
    /// </summary>
    public virtual void ResetGame()
    {
        IsPlayAgain = false;
        IsNewGame = false;
        ResetGameOver();
        ktWatchBall.Reset();
        KTWatchNextUp.Reset();
        DestroyPrevBalls();
        CSimulationManager.instance.ResetScene();
        clubPopUpManager.SetClub(Club.UndefinedClubInfo);
        StartActivity();
    }

    public virtual void ShutDownCleanUp()
    {
        if (_hasSubActivity)
            SessionAndActivityManager.Instance.CloseSubActivity();
        DestroyPrevBalls();
    }

    /// <summary>
    /// Shots are saved to the session's current activity (none while no one is logged in). Each
    /// game of a challenge is a sub-activity of its own, told apart by the challenge's sub-type; a
    /// game played again is a new one with the same settings.
    /// </summary>
    protected virtual void StartActivity()
    {
        if (this is ChallengeGameBehaviour)
        {
            Activity previous = _hasSubActivity ? activity : null;
            if (_hasSubActivity)
                SessionAndActivityManager.Instance.CloseSubActivity();
            Activity game = SessionAndActivityManager.Instance.CreateSubActivity();
            _hasSubActivity = game != null;
            if (game != null)
            {
                game.SubTypeId = Activity.GetChallengesSubTypeForGameRulesType(CGameManager.instance.currentGameType);
                if (previous != null)
                {
                    game.GameModeFlag = previous.GameModeFlag;
                    game.EventName = previous.EventName;
                    game.AdditionalData = previous.AdditionalData;
                }
                game.IsDirty = true;
                DatabaseManager.InsertOrUpdate(game);
            }
        }
        activity = SessionAndActivityManager.Instance.CurrentActivity;
    }

    protected void ShutDownRequest()
    {
        IsShutDownRequested = true;
    }

    /// <summary>
    /// Players are indexed from 0 in the order they join.
    /// </summary>
    protected void AddPlayerToGame(int index, string name, string shortName, bool isLefty, bool isGuest, User playerUser = null, Color playerColor = default(Color), string eventEmail = null)
    {
        players.Add(new PLAYER(index, name, shortName, isLefty, isGuest, playerUser, playerColor, eventEmail));
    }

    protected void SetGameOver()
    {
        IsGameOver = true;
    }

    protected void ResetGameOver()
    {
        IsGameOver = false;
    }

    /// <summary>
    /// The turn's shot is played with the tee's ball.
    /// </summary>
    protected void CreateNewBall()
    {
        currentBall = _teeBall;
    }

    /// <summary>
    /// The ball just played stays where it lies: a copy of it is left there.
    /// </summary>
    protected void AddCurrentBallToPrevBalls()
    {
        currentBall = Object.Instantiate(currentBall);
        _prevBalls.Add(currentBall);
    }

    /// <summary>
    /// A replayed shot leaves no ball on the range: the copy kept of it is dropped.
    /// </summary>
    protected void CleanUpReplay()
    {
        if (_prevBalls.Count == 0)
            return;
        Object.Destroy(_prevBalls[_prevBalls.Count - 1].gameObject);
        _prevBalls.RemoveAt(_prevBalls.Count - 1);
    }

    protected virtual void ShowBallMarker()
    {
    }

    /// <summary>
    /// True once the ball has rested for the watch time.
    /// </summary>
    protected virtual bool ProcessWatchShot_IsSimulationComplete()
    {
        ktWatchBall.UpdateDeltaTime();
        if (!ktWatchBall.isDone)
            return false;
        ktWatchBall.Reset();
        return true;
    }

    /// <summary>
    /// A landing camera cuts behind the ball once it lands, unless the mode ignores the landing.
    /// </summary>
    protected virtual void ProcessWatchShot_BallIsMidFlight()
    {
        if (_cameraBehaviour == CGolfCamera.CAMERA_BEHAVIOR.CAMERA_LAND_DYNAMIC && !ignoreBallLand && CSimulationManager.instance.ballHasLanded)
            golfCameraManager.SetBehaviorStaticCutBehindBall(true, currentBall.transform.position);
    }

    private void DestroyPrevBalls()
    {
        foreach (CBall ball in _prevBalls)
            Object.Destroy(ball.gameObject);
        _prevBalls.Clear();
    }
}
