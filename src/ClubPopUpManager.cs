using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The club in play: set from the club selection popup (or by a game mode), read by the game
/// manager for each shot. Keeps up to five compare slots; a club counts as used once a stored
/// shot was hit with it, and takes the tracer colour of its place among the used clubs.
/// </summary>
public class ClubPopUpManager : MonoBehaviour
{
    [SerializeField] private ClubSelectionPopup _clubSelectionPopup;

    public event Action OnClubWasChanged;

    public ClubInfo CurrentClub { get; private set; } = Club.UndefinedClubInfo;
    public int ClubCompareIdx { get; private set; }
    public string[] CompareClubNames { get; } = new string[5];

    private void Start()
    {
        _clubSelectionPopup.OnClubSelectedEvent += SetClub;
        _clubSelectionPopup.Init(this);
    }

    public void SetClub(ClubInfo club)
    {
        CurrentClub = club;
        OnClubWasChanged?.Invoke();
    }

    public bool WasClubUsed(ClubInfo club)
    {
        return CFlightDataStorage.instance.GetFlights().Any(f => f.ClubInfo.Equals(club));
    }

    /// <summary>
    /// The club's place among the used clubs in the order first hit; an unused club gets the next one.
    /// </summary>
    public int GetClubTracerColorIndex(ClubInfo club)
    {
        var used = CFlightDataStorage.instance.GetFlights().Select(f => f.ClubInfo).Distinct().ToList();
        int index = used.IndexOf(club);
        return index < 0 ? used.Count : index;
    }

    /// <summary>
    /// Fills the next compare slot with the club and plays it as a new club ("7i#2").
    /// </summary>
    public void OnClubCompareButtonClick(string clubName)
    {
        if (ClubCompareIdx >= CompareClubNames.Length)
            return;
        CompareClubNames[ClubCompareIdx++] = clubName;
        var club = new ClubInfo(Club.GetClubInfoByName(clubName));
        club.ClubName = $"{clubName}#{CompareClubNames.Take(ClubCompareIdx).Count(n => n == clubName) + 1}";
        SetClub(club);
    }

    /// <summary>
    /// A club of the tab left (a user club or a standard one) is no longer in play.
    /// </summary>
    public void OnCustomBagToggled(bool isCustomBag)
    {
        if (!CurrentClub.Equals(Club.UndefinedClubInfo) && (CurrentClub.UserClubId != 0) != isCustomBag)
            SetClub(Club.UndefinedClubInfo);
    }
}
