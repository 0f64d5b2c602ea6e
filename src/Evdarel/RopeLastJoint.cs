/*
 * Drags the rope's last rigidbody horizontally along a guide transform's facing on each physics
 * step while dragging is on.
 */
using UnityEngine;

namespace Evdarel
{
    public class RopeLastJoint : MonoBehaviour
    {
        private Transform guidance;
        private new Rigidbody rigidbody;
        private Vector3 dir;
        private float speed;
        private bool isDragging;

        public void Ini(float _speed, Transform _guidance, bool iniDisabled = false)
        {
            // On a repeat Ini call dragging is switched on before the flag check, so iniDisabled
            // only keeps it off on the first call.
            if (guidance != null)
            {
                EnableDrag();
            }

            guidance = _guidance;
            rigidbody = GetComponent<Rigidbody>();
            speed = _speed;

            if (!iniDisabled)
            {
                isDragging = true;
            }
        }

        public void EnableDrag()
        {
	      isDragging = true;
        }

        public void DisableDrag()
        {
	      isDragging = false;
        }

        void FixedUpdate()
        {
            if (isDragging)
            {
                dir = guidance.forward;
                // The vertical part is dropped but not renormalized. For example, a forward of
                // (0.6, 0.8, 0) pushes with (0.6, 0, 0) × speed, which is weaker than a level
                // forward.
                dir.y = 0f;
                dir *= speed;

                rigidbody.AddForce(dir, ForceMode.Acceleration);
            }

        }
    }
}
