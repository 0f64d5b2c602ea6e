/*
 * Adds the turn rate that the lock-on controller multiplies by frame delta.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class LockShotModel : ShotModel
    {
        public float turnSpeed;
    }
}
