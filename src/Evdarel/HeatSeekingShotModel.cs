/*
 * Heat-seeking tuning: search radius, rescan delay, per-step turn limit and close-enough distance,
 * plus the current target and next scan time.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class HeatSeekingShotModel : ShotModel
    {
        // seeking stuff
        [Header("Heatseeking")]
        public float seekingRange = 20.0f;
        public float scanningInterval = 0.5f;
        public float rotationAmount = 0.1f;
        public float minDistance = 20.0f;

        public Transform MissileTarget { get; set; }
        public float NextScanTime { get; set; }
    }
}
