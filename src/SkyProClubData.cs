/// <summary>
/// Club data of one swing from the BLE swing sensor: angles in degrees, club speed in mph.
/// </summary>
public class SkyProClubData
{
    public float AngleOfAttack;
    public float ClubSpeed;
    public float DynamicLoft;
}
