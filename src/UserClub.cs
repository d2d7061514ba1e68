/*
 * Holds one club owned by a user as a data-table row and derives a ClubInfo from it. The derived
 * value merges the row's own name, type, brand and model with the club id, loft, mass and order of
 * the catalogue entry found by ClubName. The EqualsTo overloads match the club against server
 * models or plain strings, ignoring case for brand and model.
 */
using System;
using Data;

[DataTable("UserClub")]
public class UserClub : DataEntry
{
    private UserClub(int id) : base(id)
    {
    }

    [DataColumn("id", true, true)]
    public override int Id { get { return base.Id; } }

    [DataColumn("userId")]
    public User User { get; set; }

    [DataColumn("serverId", false, false, 0)]
    public int ServerId { get; set; }

    [DataColumn("clubName")]
    public string ClubName { get; set; }

    [DataColumn("clubType")]
    public string ClubType { get; set; }

    [DataColumn("clubTypeId")]
    public string ClubTypeId { get; set; }

    [DataColumn("clubBrand")]
    public string Brand { get; set; }

    [DataColumn("clubModel")]
    public string Model { get; set; }

    [DataColumn("lastModified")]
    public DateTime LastModified { get; set; }

    private ClubInfo _clubInfo;
    public ClubInfo ClubInfo
    {
        get
        {
            // The cached value is dropped when name, type id, brand or model no longer match it; a
            // change to ClubType alone does not refresh it.
            if (_clubInfo.Equals(default(ClubInfo)) == false)
            {
                // ClubTypeId is compared with the cached ClubId, which comes from the catalogue,
                // so whenever the two differ the info is rebuilt on every access.
                var clubInfoHasChanged = ClubName != _clubInfo.ClubName || ClubTypeId != _clubInfo.ClubId || Brand != _clubInfo.ClubBrand || Model != _clubInfo.ClubModel;
                if (clubInfoHasChanged)
                    _clubInfo = default(ClubInfo);
            }
            
            if (_clubInfo.Equals(default(ClubInfo)))
            {
                var catalogueClubInfo = Club.GetClubInfoByName(ClubName);
            
                _clubInfo.ClubName = ClubName;
                _clubInfo.ClubType = ClubType;
                _clubInfo.ClubBrand = Brand;
                _clubInfo.ClubModel = Model;
                _clubInfo.UserClubId = Id;
                
                // Without a catalogue match, id, loft, mass and order keep their default values.
                if (!catalogueClubInfo.Equals(default(ClubInfo)))
                {
                    _clubInfo.ClubId = catalogueClubInfo.ClubId;
                    _clubInfo.ClubLoft = catalogueClubInfo.ClubLoft;
                    _clubInfo.ClubMass = catalogueClubInfo.ClubMass;
                    _clubInfo.ClubOrder = catalogueClubInfo.ClubOrder;
                }
            }

            return _clubInfo;
        }
    }

    public bool EqualsTo(OldApiClubModel apiClub)
    {
        return ClubInfo.ClubId == apiClub.type &&
               Brand?.ToUpper() == apiClub.alt_brand?.ToUpper() &&
               Model?.ToUpper() == apiClub.alt_model?.ToUpper();
    }

    public bool EqualsTo(UserClubApiModel apiClub)
    {
        return ClubInfo.ClubId == apiClub.club_type_id &&
               Brand?.ToUpper() == apiClub.brand?.ToUpper() &&
               Model?.ToUpper() == apiClub.model?.ToUpper();
    }

    /// <summary>
    /// Matches on club name instead of type id, and a null on both sides counts as equal.
    /// </summary>
    public bool EqualsTo(string clubName, string brand, string model)
    {
        return ClubName?.ToUpper() == clubName?.ToUpper() &&
               Brand?.ToUpper() == brand?.ToUpper() &&
               Model?.ToUpper() == model?.ToUpper();
    }
}
