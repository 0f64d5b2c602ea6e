/*
 * Turns the actor to face a target rotation at zero speed. With OnlyFace only the facing is
 * blended. Otherwise the move direction is also pulled toward the actor's forward and the speed
 * toward 0 by Weight, slowing the actor while it turns.
 */
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public class Rotate : AIMoveAction
    {
        public Rotate()
        { }

        protected Quaternion TargetDirection { get; set; }
        protected float TargetAngle { get; set; }
        protected bool OnlyFace { get; set; }

        public void Init(Quaternion targetDirection, float targetAngle, bool onlyFace = false)
        {
            TargetDirection = targetDirection;
            TargetAngle = targetAngle;
            OnlyFace = onlyFace;
        }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var response = new AIMoveDecision { Speed = 0, FaceDirection = TargetDirection * Vector3.forward, MoveDirection = Actor.forward };

            return OnlyFace ?
                decision.BlendFacing(response, Weight) :
                decision.BlendDecisionWithFacing(response, Weight);
        }
    }
}
