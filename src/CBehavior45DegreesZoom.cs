/*
 * A camera behaviour that pins the camera to a fixed position and rotation every frame, optionally
 * turning it toward the target.
 */
using UnityEngine;

public class CBehavior45DegreesZoom : IBehaviorInterface {
    private readonly Vector3 m_initialPosition;
    private readonly Vector3 m_CamRotation;

    public CBehavior45DegreesZoom(Transform cameraTransform) : base(cameraTransform) {
        m_initialPosition = new Vector3(162, 76, 158);
        m_CamRotation = new Vector3(61, 342, 355);
    }

    /// <summary>
    /// A null target is ignored, so any earlier target is kept.
    /// </summary>
    public override void Init(GameObject target) {
        if (target != null) {
            m_target = target;
        }
    }

    public override void Update() {
        if (m_target != null) {
            m_cameraTransform.position = m_initialPosition;
            m_cameraTransform.rotation = Quaternion.Euler(m_CamRotation);
            // LookAt overrides the fixed rotation just applied, so the fixed rotation only holds
            // when looking at the target is off.
            if (m_lookAtTarget) {
                m_cameraTransform.LookAt(m_target.transform);
            }
        }
    }
}
