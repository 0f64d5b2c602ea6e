/*
 * Flamethrower tuning: sphere-cast length and radius, base damage, and ascending distance
 * thresholds. The view divides maxAmplifier by each threshold's position plus one.
 */
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Model class for Flamethroer Gun
    /// </summary>
    [System.Serializable]
    public class FlamethrowerGunModel : WeaponModel
    {

        [Tooltip("Sphere Cast Variables")]
        public float raycastLength;
        public float raycastRadius;
        public float damage;

        [Tooltip("Start with shortest distance first")]
        public float maxAmplifier;
        public float[] distanceDamageAmplifiers;
    }
}
