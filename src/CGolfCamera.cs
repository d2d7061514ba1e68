using UnityEngine;

/// <summary>
/// The range camera: from its place behind the tee it follows the shot, or it cuts to a fixed view
/// behind the point the ball comes to rest at (looking down the range at it).
/// </summary>
public class CGolfCamera : MonoBehaviour
{
    public enum CAMERA_BEHAVIOR { CAMERA_FOLLOW, CAMERA_LAND_DYNAMIC }

    private Vector3 _teePosition;
    private Quaternion _teeRotation;

    private void Awake()
    {
        _teePosition = transform.position;
        _teeRotation = transform.rotation;
    }

    /// <summary>
    /// Following puts the camera back behind the tee.
    /// </summary>
    public void SetCameraBehavior(CAMERA_BEHAVIOR behavior)
    {
        if (behavior == CAMERA_BEHAVIOR.CAMERA_FOLLOW)
        {
            transform.position = _teePosition;
            transform.rotation = _teeRotation;
        }
    }

    /// <summary>
    /// A high view looks down from 10 m up, a low one from 3 m; either stands 12 m short of the ball.
    /// </summary>
    public void SetBehaviorStaticCutBehindBall(bool isHighView, Vector3 ballPosition)
    {
        transform.position = ballPosition + new Vector3(0f, isHighView ? 10f : 3f, -12f);
        transform.LookAt(ballPosition);
    }
}
