/// <summary>
/// Swing lengths, shortest first.
/// </summary>
public enum SwingTypes
{
    OneQuarter,
    Half,
    ThreeQuarters,
    Full
}
