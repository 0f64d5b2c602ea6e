/*
 * Serializable setting: the range of seconds between random speed sign flips.
 */
namespace Evdarel.Boid.Behaviors {
    using System;

    using UnityEngine;

    [Serializable]
    public class BoidSpeedChangeModel : BaseBehaviorModel {
        public Vector2 rndSpeedChangeInterval = new Vector2(5, 10);
    }
}
