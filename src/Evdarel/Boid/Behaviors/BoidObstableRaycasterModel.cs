namespace Evdarel.Boid.Behaviors {
    using System;

    [Serializable]
    public class BoidObstableRaycasterModel : BaseBehaviorModel {
        /// <summary>
        /// The rays fan from startRotDeg to -startRotDeg around forward; the first half of them
        /// count as left and the rest as right.
        /// </summary>
        [UnityEngine.Header("Boid Raycasting")]
        public float startRotDeg = -50;

        /// <summary>
        /// For uneven numbers the behavior is unspecified!
        /// </summary>
        [UnityEngine.Tooltip("For uneven numbers the behavior is unspecified!")]
        public int rayCount = 8;

        /// <summary>
        /// Obstacles further away than this are not seen.
        /// </summary>
        public float rayLength = 40;
    }
}
