using System;

/// <summary>
/// A user's club as the equipment API describes it.
/// </summary>
[Serializable]
public class UserClubApiModel
{
    public string club_type_id { get; set; }
    public string brand { get; set; }
    public string model { get; set; }
}
