/// <summary>
/// The order the players of a challenge take their turns in.
/// </summary>
public enum TurnOrderTypes
{
    CONSECUTIVE,
    ROUND_ROBIN
}
