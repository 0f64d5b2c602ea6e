using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public abstract class SmoothMove : AIMoveAction
    {
        protected SmoothMove() { }
        protected Vector3 Target { get; set; }
        protected float TargetRadius { get; set; }
        protected float ZoneRadius { get; set; }

        public void Init(Vector3 target, float targetRadius, float zoneRadius)
        {
            Target = target;
            TargetRadius = targetRadius;
            ZoneRadius = zoneRadius;
        }

        protected AIMoveDecision BuildDecision()
        {
            var decision = new AIMoveDecision();

            var dif = Target - Actor.position;
            var dist = dif.magnitude;
            var speed = 1f;
            // Both radii scale by DesiredRange.
            var targetRadius = TargetRadius * DesiredRange;

            // break if in target zone
            if (dist < targetRadius)
            {
                decision.Speed = 0;
                return decision;
            }

            // slowing down when approaching target
            var zoneRadius = ZoneRadius * DesiredRange;
            if (dist < zoneRadius)
            {
                // This divides by the scaled zoneRadius, so speed stays below 1 inside the zone;
                // for example, zone 10, range 2 and dist 15 gives
                // 0.75.
                speed = dist / zoneRadius;
            }

            decision.MoveDirection = dif.normalized;
            decision.Speed = speed;

            return decision;
        }
    }
}
