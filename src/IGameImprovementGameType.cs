/// <summary>
/// Shared controls for improvement games: completion state, next point, redoing a point or shot,
/// settings and exit.
/// </summary>
public interface IGameImprovementGameType
{
    bool IsGameCompleted { get; }
    void NextPoint();
    void RedoPoint();
    void RedoShot();
    void ShowSettings();
    void ShowExitPopup();
}
