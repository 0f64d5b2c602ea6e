/*
 * Serializable settings for a spitting shooter: aim cone, attack alignment, abort distance and
 * sphere-cast size for blocked shots.
 */
using System;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [Serializable]
    public class BoidSpitModel : BoidShooterModel
    {
        public float shootAngle;
        public float alignment;
        public float abortDist;

        [Header("Raycasting aka shoot prevention")]
        public float rayLength = 40f;
        public float rayRadius = 10f;
    }
}
