/*
 * Mine settings: pulse transform scaled to the scan radius, arming delay, launch glide speed and
 * duration, attraction radius and self-detonation age, plus an armed flag.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class MineShotModel : ShotModel
    {
        public Transform pulse;
        [Tooltip("Time until mine is sharp")]
        public float setupTime = 3f;
        public float launchSpeed = 0.5f;
        public float timeTillStandstill = 0.25f;
        public float slowApproachScanRadius = 30.0f;
        public float ExplodeTime = 30.0f;

        public bool isSharp {get;set;}
    }
}
