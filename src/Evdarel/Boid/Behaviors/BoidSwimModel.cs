namespace Evdarel.Boid.Behaviors {
    using System;

    using UnityEngine;

    /// <summary>
    /// add a force to the boid direction
    /// depends on the other behaviours
    /// </summary>

    [Serializable]
    public class BoidSwimModel : BaseBehaviorModel {
        /// <summary>
        /// Set to the spawn position in Start; the inspector value is overwritten.
        /// </summary>
        [Header("Direction Correction")]
        public Vector3 origin;

        [Header("Flocking Factors")]
        public float cohesionF = 0.16f;

        public float seperationF = 0.13f;
        public float alignmentF = 5f;
        public float minDistanceBetweenBoids = 7;
        /// <summary>
        /// Beyond this horizontal distance from origin the boid heads home.
        /// </summary>
        public float maxDistToOrigin = 100;
        /// <summary>
        /// With fewer neighbours in range than this, the boid heads toward the average position of
        /// all flockers.
        /// </summary>
        public int minBoidsBeforeReturning = 2;
        public Vector2 outOfBoundSpeed = new Vector2(30, 50);
    }
}
