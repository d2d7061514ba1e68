/// <summary>
/// Game mode values numbered 0 to 2 by default: Regular, Event, MPChallenge.
/// </summary>
public enum GameModeFlags
{
    Regular,
    Event,
    MPChallenge
}
