/*
 * Serializable settings for a charged weapon, extending WeaponModel. It covers charge and decharge
 * timing, when the shot fires and recharges, and a bulletless line shot with range easing, damage
 * and raycast width, plus particles and sounds. It holds no logic. chargeSent is hidden from the
 * inspector, which marks it as runtime state rather than a tuned value.
 */
using System;
using UnityEngine;

namespace Evdarel{
    [System.Serializable]
    public class ChargeGunModel : WeaponModel
    {
        [Header("Controller Vibration")]
        public bool VibrateOnCharge;

		[Header("Charge variables")]
        public float chargeTime;
		public float dechargeRate;
        public bool fireAutomatically;
        public bool releaseButtonToRecharge;
        public bool holdsCharge;
        [Header("Variables for Bulletless Shot")]
        public bool lineshot = true;
        public bool piercing = true;
        public float fullLineDuration = .5f;
        public float lineShotRange = 100f;
        public AnimationCurve LineRangeEasing;
        public float currentLineShotRange;
        public float lineShotDamage = 80f;
        public float raycastWidth = 3f;
        public bool particleEffect = true;

        public ParticleSpawner.ParticleType shootparticle; 
        public GameObject hitParticle;
        public GameObject chargeParticle;
        [Header("ChargeSound")]
        public AudioClip ChargeSound;
        public AudioClip ShootingSound;
        [HideInInspector]
        public bool chargeSent; 
    }
}
