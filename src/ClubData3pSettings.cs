using UnityEngine;

/// <summary>
/// Which third-party club data source is on, and the text colour each source's values are shown in.
/// </summary>
public static class ClubData3pSettings
{
    public static bool IsSkyProActive { get; set; }
    public static bool IsIgorsActive { get; set; }

    public static Color32 GetTextColorByPartnerId(string partnerId)
    {
        switch (partnerId)
        {
            case "SKYPRO": return new Color32(0, 200, 255, 255);
            case "CLUB INSIGHTS": return new Color32(255, 170, 0, 255);
            default: return new Color32(255, 255, 255, 255);
        }
    }
}
