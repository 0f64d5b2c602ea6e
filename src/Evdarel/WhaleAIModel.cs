/*
 * Serializable whale settings plus shared runtime state. Speeds, ranges and per-attack tuning come
 * from the inspector. The attack-direction flags are written by the controller and read by the
 * view. The hidden animator, Rigidbody and harpoon count are filled in or updated by the view at
 * runtime.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class WhaleAIModel : FishAIModel, Evdarel.Data.IEncyclopediaWhaleEntry
    {
        public bool AttackFront { get; set; }
        public bool AttackRight { get; set; }
        public bool AttackLeft { get; set; }
        public bool AttackBack { get; set; }

        public Action OnIsDragable;

        /// <summary>
        /// TravellingSpeed and AttackingSpeed are passed to SetSpeed, which subtracts
        /// SpeedDecreasePerHarpoon for every stuck harpoon.
        /// </summary>
        public float TravellingSpeed = 600,
            AttackingSpeed = 1200,
            AttackingRange = 150,
            HarpoonableHealth = 100,
            SpeedDecreasePerHarpoon = 10;

        [Header("General Attack Settings")]
        public float AverageAttackWaitTime = 1;

        [Header("Jump Attack")]
        public float JumpWaitDuration = .5f,
            JumpHeight = 10,
            JumpMaintainDuration = 5f,
            JumpAttackRadius = 20,
            JumpForce = 20;

        public float JumpMinAttackDamage = 1, JumpMaxAttackDamage = 10;

        [Header("Sonar Attack")]
        public float SonarDuration = 1, SonarMaxDistance = 20;
        public float SonarDamage = 4;
        public float SonarForce = 4;

        public AnimationCurve RotationEasing;

        [Header("RAM Attack Settings")]
        public float RamForce = 3;
        public float MinRamDamage = 1,
            MaxRamDamage = 7;
        /// <summary>
        /// Vertical offset the whale sinks toward while winding up a ram.
        /// </summary>
        public float RamSinkHeight = -5;
        [HideInInspector]
        public float maxRamSpeed = 105;

        [HideInInspector]
        public Animator animator;

        [HideInInspector]
        public Rigidbody R;

        [HideInInspector]
        public int stuckHarpoons;

        protected override void OnPersonaMovementRequested(object sender, EventArgs<Evdarel.AI.Personas.Persona.PersonaMoveActions> e)
        {
            base.OnPersonaMovementRequested(sender, e);
        }
    }
}
