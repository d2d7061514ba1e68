/// <summary>
/// Whether Tab moves the focus between input fields.
/// </summary>
public static class TabSelector
{
    public static bool IsEnabled { get; set; }
}
