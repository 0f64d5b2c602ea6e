/*
 * Holds the crossbow's inspector data: charge timing, shot particle settings, the two bow-string
 * line renderers, the razor transforms and originalRecoil, which the view fills from recoil on
 * Awake.
 */
using Evdarel;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class CrossBowModel : WeaponModel
    {
        [Tooltip("Charge variables")]
        public float chargeTime;
        public float dechargeRate;

        [Tooltip("Variables for Bulletless Shot")]
        public ParticleSpawner.ParticleType shootparticle;
        public GameObject chargeParticle;
        /// <summary>
        /// Set by the view on press and cleared on release, so the charge event fires once per
        /// press.
        /// </summary>
        [HideInInspector] public bool chargeSent;

        [Header("CrossBow Part")]
        public LineRenderer LR_L;
        public LineRenderer LR_R;
        public Transform RazorHolder;
        public Transform RazorPuller;
        public float originalRecoil;
    }
}
