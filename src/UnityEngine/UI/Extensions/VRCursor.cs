/*
 * Moves a cursor with the mouse and forwards pointer events to VRInputModule. Trigger enter and
 * exit report hover and remember the current collider, and a left click submits that collider.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens, ySens;

        private Collider currentCollider;

        void Update()
        {

            Vector3 currentPosition;

            // Mouse pixels are multiplied by sensitivity and y is lowered by 1, so y 100 with
            // ySens 0.01 gives 0.
            currentPosition.x = Input.mousePosition.x * xSens;
            currentPosition.y = Input.mousePosition.y * ySens - 1f;
            currentPosition.z = transform.position.z;

            transform.position = currentPosition;
            VRInputModule.cursorPosition = transform.position;

            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Clearing only for the remembered collider keeps a newer overlap when an older one
            // exits.
            if (currentCollider == other)
                currentCollider = null;
        }
    }
}
