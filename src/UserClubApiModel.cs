/// <summary>
/// A club as the newer equipment API describes it.
/// </summary>
public class UserClubApiModel
{
    public string club_type_id { get; set; }
    public string brand { get; set; }
    public string model { get; set; }
}
