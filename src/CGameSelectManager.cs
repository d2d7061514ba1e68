/// <summary>
/// The game the player chose to play; the game manager starts it with the scene.
/// </summary>
public static class CGameSelectManager
{
    public static CGameManager.GAME_RULES_TYPE GameSelected { get; set; } = CGameManager.GAME_RULES_TYPE.Practice;
}
