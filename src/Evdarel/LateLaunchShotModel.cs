/*
 * Settings for a shot that stays inert until activated: an optional homing mode with search
 * radius, rescan delay and turn limit, plus runtime target and scan time.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class LateLaunchShotModel : ShotModel
    {
        // general
        [Tooltip("Only Active when this is")]
        public bool isHoming;

        public bool isActivated { get; set; }

        // seeking stuff
        public float seekingRange = 20.0f;
        public float scanningInterval = 0.5f;
        public float rotationAmount = 0.1f;

        public Transform MissileTarget { get; set; }
        public float NextScanTime { get; set; }
    }
}
