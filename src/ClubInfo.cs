using System;

/// <summary>
/// One club: a catalogue entry (Club) or a user's club (UserClubId set). Equal when every field is.
/// </summary>
public struct ClubInfo : IComparable<ClubInfo>, IEquatable<ClubInfo>
{
    public string ClubName;
    public string ClubType;
    public string ClubBrand;
    public string ClubModel;
    public string ClubId;
    public float ClubLoft;
    public float ClubMass;
    public ClubOrder ClubOrder;
    public int UserClubId;

    public ClubInfo(ClubInfo other)
    {
        this = other;
    }

    /// <summary>
    /// The catalogue name, or the name with the user club's id, so user clubs stay apart.
    /// </summary>
    public string UniqueId
    {
        get { return UserClubId == 0 ? ClubName : ClubName + "_" + UserClubId; }
    }

    /// <summary>
    /// Localized name, brand and model, cut to maxLength with "..." at the end.
    /// </summary>
    public string GetLimitedFullNameString(int maxLength)
    {
        string name = string.Join(" ", Club.GetLocalizedClubName(ClubName), ClubBrand, ClubModel).Trim();
        return name.Length <= maxLength ? name : name.Substring(0, Math.Max(0, maxLength - 3)) + "...";
    }

    /// <summary>
    /// Club order first (driver before wedges), then the user club's id.
    /// </summary>
    public int CompareTo(ClubInfo other)
    {
        int order = ClubOrder.CompareTo(other.ClubOrder);
        return order != 0 ? order : UserClubId.CompareTo(other.UserClubId);
    }

    public bool Equals(ClubInfo other)
    {
        return ClubName == other.ClubName && ClubType == other.ClubType && ClubBrand == other.ClubBrand
               && ClubModel == other.ClubModel && ClubId == other.ClubId && ClubLoft == other.ClubLoft
               && ClubMass == other.ClubMass && ClubOrder == other.ClubOrder && UserClubId == other.UserClubId;
    }

    public override bool Equals(object obj)
    {
        return obj is ClubInfo other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(ClubName, ClubId, ClubBrand, ClubModel, UserClubId);
    }
}
