/// <summary>
/// Selectable balls: golf balls by trajectory, baseballs, softballs, and NoBall for no ball.
/// </summary>
public enum BALL_TYPE
{
    NormalTrajGolfBall,
    RangeGolfBall,
    HiTrajGolfBall,
    LoTrajGolfBall,
    Baseball,
    RubberBaseball,
    CorkSoftball,
    Softball,
    NoBall
}
