/*
 * Serializable settings for a ramming attacker, adding ram speeds, damage, timings and the choice
 * of ram strategy to BoidAttackModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [Serializable]
    public class BoidRammerModel : BoidAttackModel
    {
        [Header("General")]
        public float bumpStrength;
        public Vector2 attackFollowSpeed;
        public float ramDamage;

        [Header("Swim Away After Ram")]
        public Vector2 attackEvadeSpeed;
        public float swimAwayTime;
        public float giveUpTime;

        public enum RamBehavior { CONTINUOUSLYRAM, SWIMAWAYAFTERRAM }

        public RamBehavior ramBehavior;

        /// <summary>
        /// BoidRammerView creates the chosen strategy from this table with Activator, so each type
        /// needs a public parameterless constructor and must implement IBoidRamBehavior.
        /// </summary>
        public Dictionary<RamBehavior, System.Type> ramBehaviorMapper = new Dictionary<RamBehavior, System.Type>
        {
            {RamBehavior.CONTINUOUSLYRAM, typeof(ContinouslyRam) },
            {RamBehavior.SWIMAWAYAFTERRAM, typeof(SwimAwayAfterRam) }
        };
    }
}
