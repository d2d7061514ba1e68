/// <summary>
/// The app's version, as the device layer and the about screens show it.
/// </summary>
public static class SoftwareVersion
{
    public const string Version = "1.0.0";
    public const string ShortVersion = "1.0";
}
