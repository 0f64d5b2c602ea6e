using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Settings for the short-range ram: the shield moves out, damages what is in front of it, then
    /// moves back.
    /// </summary>
    [System.Serializable]
    public class RamGunModel : WeaponModel
    {
        /// <summary>
        /// Radius of the damage sphere cast.
        /// </summary>
        public float raycastWidth = 5;
        public float attackDamage = 40;

        [Tooltip("Ram variables")]
        public Transform attackingParticle; //particle spawned when the shield hits
        public Transform exhaustParticle; //lingering particles on the Exhaust pipe after the shield has hit
        /// <summary>
        /// How far the damage sphere travels forward from the shield.
        /// </summary>
        public float raycastRange;

        [Tooltip("Ram Animation Variables")]
        public Transform ramShield;
        public float frontAnimationTime;
        /// <summary>
        /// Local z distance the shield moves forward.
        /// </summary>
        public float frontAnimationRange;
        public float backAnimationTime;
        /// <summary>
        /// Overwritten in Awake with the shield's starting local position.
        /// </summary>
        public Vector3 startPositionOffset;
        public LineRenderer myLine;
        public bool drawLine = true;
    }
}
