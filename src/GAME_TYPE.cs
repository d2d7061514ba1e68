/// <summary>
/// Game kinds numbered from 1, so the default value 0 names none of them.
/// </summary>
public enum GAME_TYPE
{
    SINGLE_PLAYER = 1,
    MULTI_PLAYER = 2,
    EVENT = 3
}
