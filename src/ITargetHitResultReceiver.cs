/// <summary>
/// Receives whether a ball hit its target.
/// </summary>
public interface ITargetHitResultReceiver
{
    void SetBallHitResult(bool result);
}
