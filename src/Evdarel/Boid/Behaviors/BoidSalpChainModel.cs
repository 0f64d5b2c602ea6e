/*
 * Serializable salp chain settings: merge distance, slowdown on attaching and the
 * obstacle-avoidance angle step.
 */
namespace Evdarel.Boid.Behaviors {
    using System;

    [Serializable]
    public class BoidSalpChainModel : BaseBehaviorModel {
        public float MergeRadius = 5;
        public float AttachSlowdown = .5f;
        public float AvoidAngle = 40;
    }
}
