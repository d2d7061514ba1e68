/*
 * Stores a user's bag as a data-table row whose clubs sit in one text column as JSON. Each
 * UserClubInBag writes its cell number and its club's id. On load, the ClubId setter resolves the
 * club again through DataEntry.GetInstance, so reading a bag depends on that lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Data;

[DataTable("UserBag")]
public class UserBag : DataEntry
{
    private UserBag(int id) : base(id)
    {
        Clubs = new List<UserClubInBag>();
    }

    [DataColumn("id", true, true)]
    public override int Id { get { return base.Id; } }
    
    [DataColumn("bagId")]
    public int BagId { get; set; }

    [DataColumn("userId")]
    public User User { get; set; }

    [DataColumn("bagName")]
    public string BagName { get; set; }

    [DataColumn("lastModified")]
    public DateTime LastModified { get; set; }

    [DataColumn("clubsJson")]
    public string ClubList
    {
        get
        {
            if (Clubs == null)
                Clubs = new List<UserClubInBag>();

            // Double quotes are escaped as \" before storage, and the setter undoes this before
            // parsing.
            var json = JsonConvert.SerializeObject(Clubs);
            json = json.Replace("\"", "\\\"");
            return json;
        }
        set
        {
            // Empty text, or JSON that parses to null, keeps the current list and creates an empty
            // one only if none exists.
            if (string.IsNullOrEmpty(value))
            {
                if (Clubs == null)
                    Clubs = new List<UserClubInBag>();
                return;
            }

            var val = value.Replace("\\\"", "\"");
            var clubs = JsonConvert.DeserializeObject<List<UserClubInBag>>(val);
            if (clubs == null)
            {
                if (Clubs == null)
                    Clubs = new List<UserClubInBag>();
                return;
            }

            Clubs = clubs;

        }
    }

    public List<UserClubInBag> Clubs { get; set; }

}

[Serializable]
public class UserClubInBag : IComparable<UserClubInBag>
{
    public int cellNum = 0;
    /// <summary>
    /// Left out of the JSON, so only cellNum and ClubId are written.
    /// </summary>
    [NonSerialized]
    public UserClub Club;

    public UserClubInBag()
    {
    }

    public int ClubId
    {
        get { return Club.Id; }
        set { Club = DataEntry.GetInstance<UserClub>(value); }
    }

    /// <summary>
    /// Orders entries by their clubs' ClubInfo; a null other sorts before this entry.
    /// </summary>
    public int CompareTo(UserClubInBag other)
    {
        if (other == null)
            return 1;
            
        return Club.ClubInfo.CompareTo(other.Club.ClubInfo);
    }
}

public class UserClubInBagComparer : IComparer<UserClubInBag>
{

    public int Compare(UserClubInBag x, UserClubInBag y)
    {
        return x.CompareTo(y);
    }
}
