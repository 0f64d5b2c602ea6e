/*
 * Serializable settings for the flee behaviour. They cover which actor types and events can set
 * off a flee and how long it lasts. They also cover the cooldown before any fish in the swarm may
 * flee again, angle and distance limits, the fleeing speed range and amplifier, and an alignment
 * weight used while fleeing.
 */
namespace Evdarel.Boid.Behaviors {
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    [Serializable]
    public class BoidFleeModel : BaseBehaviorModel {
        public ActorType[] FleeTypes;
        public HashSet<ActorType> FleeTypesHashed;
        public bool FleeWhenShot;
        public bool OnlyFleeOnLowHealth;
        public bool AlwaysFlee;

        [Tooltip("time boids spends fleeing")]
        public float    FleeTime = 2.0f;
        /// <summary>
        /// Time before ANY fish in the swarm can flee again.
        /// </summary>
        [Tooltip("Time before ANY fish in the swarm can flee again.")]
        public float    TimeBeforeCanFleeAgain = 4f;

        public float FleeAngleDeg = 20;
        public float FleeDist = 30;
        public float ObstacleAvoidDisTimer = .2f;
        public Vector2 FleeingSpeedRange = new Vector2(28, 48);

        public float SpeedAmplifier = 5;

        [Header("Flee Conditions")]
        public bool FleeWhenNear = true;

        [Header("Fleeing Flock Factors")]
        public float Alignment          = 7.0f;
    }
}
