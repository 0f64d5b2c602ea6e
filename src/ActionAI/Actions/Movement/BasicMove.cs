/*
 * Base for moves that head straight for a point: Init stores Target, and BuildDecision gives the
 * unit direction from the actor to it at full speed.
 */
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public abstract class BasicMove : AIMoveAction
    {
        protected BasicMove() { }

        protected Vector3 Target { get; set; }

        public void Init(Vector3 target)
        {
            Target = target;
        }

        protected AIMoveDecision BuildDecision()
        { 
            var decision = new AIMoveDecision
            {
                MoveDirection = (Target - Actor.position).normalized,
                Speed = 1f
            };

            return decision;
        }
    }

}
