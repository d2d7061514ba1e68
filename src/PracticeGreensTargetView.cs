/*
 * Lets a spawned target report a ball hit: CheckBall asks a scene GreensDetectService about the
 * ball position and hands the result to the receiver given to Init, which must run first.
 */
using UnityEngine;

public class PracticeGreensTargetView : MonoBehaviour
{
    private ITargetHitResultReceiver _hitResultReceiver;
    private GreensDetectService _detectService;

    public void Remove()
    {
        _hitResultReceiver = null;
        Destroy(gameObject);
    }
    
    public void Init(ITargetHitResultReceiver hitResultReceiver)
    {
        _hitResultReceiver = hitResultReceiver;
    }

    public void CheckBall(Transform ballTrans)
    {
        if (_detectService == null)
        {
            // Looked up once and cached; with none in the scene no result is reported.
            _detectService = FindObjectOfType(typeof(GreensDetectService)) as GreensDetectService;
        }

        if (_detectService != null)
        {
            _hitResultReceiver.SetBallHitResult(_detectService.CheckIsHit(ballTrans.position));
        }
    }
}
