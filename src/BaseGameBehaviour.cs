using Data;
using Security;
using UnityEngine;

/// <summary>
/// A game type the game manager drives each frame: TakeShot until the ball is launched, WatchShot
/// until it has rested for the watch time, then PostShot once. Holds the scene's tee and ball, the
/// club pop-up, settings and exit panel, and the activity its shots are saved to. A game ends by
/// asking for a shutdown; the game manager then cleans it up and drops it.
/// </summary>
public abstract class BaseGameBehaviour
{
    protected readonly CKitchenTimer ktWatchBall = new CKitchenTimer(0f);
    protected GameObject tee;
    protected CBall currentBall;
    protected GameSettings gameSettings;
    protected ClubPopUpManager clubPopUpManager;
    protected GameExitPanelView _gameExitPanel;
    protected Activity activity;

    protected BaseGameBehaviour()
    {
        GameUIHolder uiHolder = CGameManager.instance.UiHolder;
        gameSettings = uiHolder.GameSettings;
        clubPopUpManager = uiHolder.ClubPopUpManager;
        _gameExitPanel = uiHolder.GameExitPanel;
        tee = GameObject.FindGameObjectWithTag("Tee");
        currentBall = Object.FindObjectOfType<CBall>();
    }

    /// <summary>
    /// The shot flying or at rest replays a stored one.
    /// </summary>
    protected bool isReplay
    {
        get { return CGameManager.instance.IsReplay; }
    }

    public bool IsShutDownRequested { get; private set; }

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
            return false;
        ktWatchBall.UpdateDeltaTime();
        if (!ktWatchBall.isDone)
            return false;
        ktWatchBall.Reset();
        return true;
    }

    public virtual bool PostShot()
    {
        return true;
    }

    public virtual void ShutDownCleanUp()
    {
    }

    /// <summary>
    /// Shots are saved to the session's current activity (none while no one is logged in).
    /// </summary>
    protected virtual void StartActivity()
    {
        activity = SessionAndActivityManager.Instance.CurrentActivity;
    }

    protected void ShutDownRequest()
    {
        IsShutDownRequested = true;
    }
}
