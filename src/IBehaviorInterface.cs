using UnityEngine;

/// <summary>
/// A camera behaviour: moves the camera's transform each frame, looking at the target when asked.
/// </summary>
public abstract class IBehaviorInterface
{
    protected readonly Transform m_cameraTransform;
    protected GameObject m_target;
    protected bool m_lookAtTarget;

    protected IBehaviorInterface(Transform cameraTransform)
    {
        m_cameraTransform = cameraTransform;
    }

    public abstract void Init(GameObject target);

    public abstract void Update();
}
