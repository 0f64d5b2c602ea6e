/*
 * Serializable settings: separation distance and the swarm size needed before separating.
 */
namespace Evdarel.Boid.Behaviors {
    using System;

    [Serializable]
    public class BoidSeparateModel : BaseBehaviorModel {
        public float separationRange = 90f;

        public int minBoidsInSwarm = 4;
    }
}
