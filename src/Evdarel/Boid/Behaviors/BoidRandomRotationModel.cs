/*
 * Serializable settings for random rotation: a speed plus min–max ranges for rotation and change
 * interval.
 */
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [System.Serializable]
    public class BoidRandomRotationModel : BaseBehaviorModel
    {
        public float rndRotSpeed = 1;
        public Vector2 rndRot = new Vector2(0, 360);
        public Vector2 rndRotChangeInterval = new Vector2(0, 12);
    }
}
