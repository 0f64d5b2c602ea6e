/*
 * Serializable settings for the drone gun: launch mode, slot count, ring radius, spawn interval,
 * orbit speed and a lerp factor.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class SpinDroneGunModel : WeaponModel
    {
        public bool isSingleBullet;
        public int nrOfSlots = 5;
        public float ringRadius = 10.0f;
        public float spawntime = 4f;
        public float angleSpeed = 2.0f;
        public float lerpFactor = 0.3f;
    }
}
