/*
 * Serializable tuning for the lock-on gun: the lock count, how long locks take, the angle and
 * distance they hold within, the target sweep size, the marker offset range and the burst spacing.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class LockGunModel : WeaponModel
    {
        [Header("Target Locking")]
        public int maxLockTargets;
        public float lockTime;
        public float maxAngle;
        public float maxDistanceBeforeDelock;
        public GameObject lockAnim;

        [Header("Target Selecting")]
        public float raycastLength;
        public float raycastRadius;
        public Vector2 randomSelectorPosAmount;

        [Header("Shot Burst")]
        public float interval;
    }
}
