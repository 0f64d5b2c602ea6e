/*
 * Turns the actor toward a target rotation by steering its move direction. Within TargetAngle it
 * moves straight ahead at full speed. Otherwise it yaws its forward vector toward the target, by
 * less inside ZoneAngle, and slows as the gap grows. Init must set the angles before Execute.
 */
using ActionAI.Core.AIActions;
using Evdarel.DalraDor;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public class Align : AIMoveAction
    {
        public Align()
        { }

        protected Quaternion TargetDirection { get; set; }
        protected float TargetAngle { get; set; }
        protected float ZoneAngle { get; set; }

        public void Init(Quaternion targetDirection, float targetAngle, float zoneAngle)
        {
            TargetDirection = targetDirection;
            TargetAngle = targetAngle;
            ZoneAngle = zoneAngle;
        }
        
        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var result = new AIMoveDecision();

            var dif = RMath.SignedAngle(Actor.rotation, TargetDirection);
            var difF = Mathf.Abs(dif);

            var speedA = 1f;


            if (difF < TargetAngle)
            {
                result.Speed = 1f;
                result.MoveDirection = Actor.forward;

                return decision.BlendDecision(result, Weight);
            }
            else if (difF < ZoneAngle)
            {
                // E.g. dif 30 and ZoneAngle 60 give speedA 0.5, then a yaw of 15 degrees.
                speedA = difF / ZoneAngle;
            }

            speedA *= dif;

            result.MoveDirection = Quaternion.Euler(0, speedA, 0) * Actor.forward;
            // The easing input is 1 at zero difference and 0 at 180 degrees.
            result.Speed = Easings.CubicIn(1f - (difF / 180f));

            return decision.BlendDecision(result, Weight);
        }
    }
}
