using System;
using System.Linq;
using Converters;
using Data;

/// <summary>
/// The logged-in player's session: one activity for the session, and sub-activities that game
/// modes open inside it. Each shot that lands while a session is open is saved as a Shot of the
/// current activity, and a deleted flight marks its shot deleted.
/// </summary>
public class SessionAndActivityManager
{
    static SessionAndActivityManager _instance;

    Activity _activity;
    Activity _subActivity;

    public static SessionAndActivityManager Instance
    {
        get { return _instance ?? (_instance = new SessionAndActivityManager()); }
    }

    public event Action OnShotWasDeleted;

    /// <summary>
    /// The open sub-activity, else the session's activity; null while no session is open.
    /// </summary>
    public Activity CurrentActivity
    {
        get { return _subActivity ?? _activity; }
    }

    /// <summary>
    /// Opens a new session activity for the user; from now on each shot at rest is saved and each
    /// deleted flight marks its shot deleted.
    /// </summary>
    public void StartSession(User user)
    {
        _subActivity = null;
        _activity = NewActivity(user);
        Attach();
    }

    /// <summary>
    /// Saves the shots of the scene's game manager and flight store to the open session, if any: at
    /// its start, and again when a main scene loads.
    /// </summary>
    public void Attach()
    {
        if (_activity == null)
            return;
        CGameManager.instance.OnShotEnded -= OnShotEnded;
        CGameManager.instance.OnShotEnded += OnShotEnded;
        CFlightDataStorage.instance.OnFlightWasDeleted -= OnFlightWasDeleted;
        CFlightDataStorage.instance.OnFlightWasDeleted += OnFlightWasDeleted;
    }

    /// <summary>
    /// A new sub-activity of the session; it is current until closed, so later shots attach to it.
    /// </summary>
    public Activity CreateSubActivity()
    {
        if (_activity == null)
            return null;
        _subActivity = NewActivity(_activity.User);
        return _subActivity;
    }

    /// <summary>
    /// Stores the sub-activity as its game mode left it and makes the session's activity current.
    /// </summary>
    public void CloseSubActivity()
    {
        if (_subActivity == null)
            return;
        _subActivity.EndDate = DateTime.Now;
        _subActivity.IsDirty = true;
        DatabaseManager.InsertOrUpdate(_subActivity);
        _subActivity = null;
    }

    public Shot GetLastShotFromCurrentActivity()
    {
        return CurrentActivity == null ? null : CurrentActivity.Shots.LastOrDefault();
    }

    /// <summary>
    /// Saves the flight at rest (a replay is not a new shot) as a shot of the current activity; the
    /// shot's id goes on the flight as esnShotId.
    /// </summary>
    void OnShotEnded()
    {
        if (CGameManager.instance.IsReplay || !LoginManager.IsUserLoggedIn)
            return;
        TFlightData flight = CFlightDataStorage.instance.GetMostRecentFlight();
        flight.esnShotId = DatabaseManager.GetAvailableId<Shot>();
        Shot shot = new ShotFlightDataConverter().Convert(flight);
        shot.Activity = CurrentActivity;
        shot.IsDirty = true;
        DatabaseManager.InsertOrUpdate(shot);
        // The session's activity ends with its last shot.
        _activity.EndDate = DateTime.Now;
        _activity.IsDirty = true;
        DatabaseManager.Update(_activity);
    }

    void OnFlightWasDeleted(TFlightData flight)
    {
        Shot shot = DataEntry.GetInstance<Shot>(flight.esnShotId);
        shot.IsDeleted = true;
        shot.IsDirty = true;
        DatabaseManager.Update(shot);
        OnShotWasDeleted?.Invoke();
    }

    static Activity NewActivity(User user)
    {
        Activity activity = DataEntry.GetInstance<Activity>(DatabaseManager.GetAvailableId<Activity>());
        activity.User = user;
        activity.StartDate = DateTime.Now;
        activity.IsDirty = true;
        DatabaseManager.InsertOrUpdate(activity);
        return activity;
    }
}
