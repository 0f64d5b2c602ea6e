/*
 * Wraps a fixed world point or a Transform to follow, so callers read one Position for either kind
 * of target.
 */
using UnityEngine;

namespace Evdarel.Helpers
{

    public struct VecOrTrans
    {

        private readonly Vector3 _staticTarget;
        private readonly Transform _mobileTarget;

        public VecOrTrans(Vector3 vector3)
        {
            _staticTarget = vector3;
            _mobileTarget = null;
        }
        public VecOrTrans(Transform transform)
        {
            _staticTarget = transform.position;
            _mobileTarget = transform;
        }

        public Vector3 Position
        {
            get
            {
                // A destroyed Transform compares equal to null, so this falls back to the position
                // saved at construction.
                return _mobileTarget != null ? _mobileTarget.position : _staticTarget;
            }
        }

        public Transform Transform
        {
            get { return _mobileTarget; }
        }
    }
}
