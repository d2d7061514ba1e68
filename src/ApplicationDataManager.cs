using System.Collections.Generic;
using System.Linq;

/// <summary>
/// App-wide player data: the session started at each login, the player's handedness, the
/// device serial numbers the account used before, and the tracer colours of stored flights.
/// </summary>
public class ApplicationDataManager
{
    static ApplicationDataManager _instance;

    public static ApplicationDataManager instance
    {
        get { return _instance ?? (_instance = new ApplicationDataManager()); }
    }

    public List<string> PreviousUsedESNList { get; private set; } = new List<string>();

    public void StartSession()
    {
        SessionAndActivityManager.Instance.StartSession(LoginManager.CurrentUserData);
    }

    public bool GetPlayerHandednessIsLefty()
    {
        if (LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData != null)
            return LoginManager.CurrentUserData.Settings.IsLefty;
        return PlayerPrefsX.GetBool(KeyConstants.KeyOfflineModeIsLefty);
    }

    public void SetUserHandednessFromRegistration(bool isLefty)
    {
        PlayerPrefsX.SetBool(KeyConstants.KeyOfflineModeIsLefty, isLefty);
    }

    public void SetPreviousUsedESNList(List<string> esnList)
    {
        PreviousUsedESNList = esnList;
    }

    /// <summary>
    /// Each club gets the tracer colour of its place among the clubs in the list's order.
    /// </summary>
    public void AssignTracerColorsToTFlightData(ref List<TFlightData> flights)
    {
        var clubs = flights.Select(f => f.ClubInfo).Distinct().ToList();
        foreach (var flight in flights)
            flight.flightColor = Club.GetClubColorByIndex(clubs.IndexOf(flight.ClubInfo));
    }
}
