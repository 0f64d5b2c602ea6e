/*
 * Serializable settings container for a flocking swarm, inheriting BaseModel, with fields grouped
 * under Inspector headers for direction, constants, random factors, obstacle avoidance, types,
 * merging, separation and flocking weights. It has no methods of its own, and TargetPos is its
 * only member that is not a field. Each visualize flag sits under the header of the group it
 * belongs to.
 */
using System;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class AIFlockingModel : BaseModel
    {
        [Header("Direction")]
        public bool visualizeDirection;
        public Transform origin;
        public bool visualizeOrigin;
        public int minBoidsBeforeReturning;
        /// <summary>
        /// Public so it can be written at runtime, but hidden from the Inspector so it is not
        /// edited there by hand.
        /// </summary>
        [HideInInspector]
        public Vector3 direction;

        [Header("Constants")]
        public bool visualizeScanRange;
        public float scanRange;
        public float initCollectRange;
        public float tickInterval;
        public float maxDistToOrigin;
        public Vector2 minMaxSpeed;
        public Vector2 overflowMinMaxSpeed;

        [Header("Random Factors")]
        public float rndRotSpeed;
        public Vector2 rndRot;
        public Vector2 rndRotChangeInterval;
        public float rndSpeedChange;
        public Vector2 rndSpeedChangeInterval;

        [Header("Obstacle avoiding")]
        public bool visualizeAvoidance;
        public float avoidingTickInterval;
        public float startRotDeg;
        [Tooltip("For uneven numbers the behavior is unspecified!")]
        public int rayCount;
        public float rayLength;
        public float avoidanceRotDegStep;
        public float avoidanceRotMultiplier;

        [Header("Types")]
        public int type;
        [Tooltip("Should swarms of the same type merge together? This CANNOT be changed during runtime!")]
        public bool mergeSameType;
        public bool allowSeparation;

        [Header("Merging")]
        public bool visualizeMerge;
        public float mergeRadius;
        public float mergeSeparationInterval;

        [Header("Separation")]
        public bool visualizeSeparation;
        public float minBoidsInSwarm;
        public float separationRange;

        /// <summary>
        /// These initializers are the defaults for freshly created instances; values serialized
        /// through the Inspector replace them.
        /// </summary>
        [Header("Flocking Factors")]
        public float cohesionF = 0.01f;
        public float seperationF = 0.01f;
        public float alignmentF = 0.01f;
        public float minDistanceBetweenBoids = 7f;
        public float rotationF = 1000f;

        /// <summary>
        /// This can either be a transform or a vector
        /// If it is a transform, then the position of the transform is returned
        /// </summary>
        public VecOrTrans TargetPos { get; set; }
    }
}
