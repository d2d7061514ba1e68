using UnityEngine;

public static class SwingTypesExtensions
{
    private static readonly string[] Names = { "1/4", "1/2", "3/4", "FULL" };
    private static readonly Color[] Colors =
        { new Color32(0, 150, 220, 255), new Color32(130, 183, 2, 255), new Color32(220, 196, 0, 255), new Color32(184, 45, 45, 255) };

    public static string GetSwingTypeString(this SwingTypes swing)
    {
        return Names[(int)swing];
    }

    public static Color GetSwingTypeColor(this SwingTypes swing)
    {
        return Colors[(int)swing];
    }
}
