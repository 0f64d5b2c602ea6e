/*
 * Requests a shot along the actor's forward vector, blending it into the running fire direction by
 * Weight.
 */
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Weapon
{
    public class ShootForward : AIFireAction
    {
        public ShootForward() { }

        public override AIFireDecision Execute(AIFireDecision decision)
        {
            decision.Direction = Vector3.Lerp(decision.Direction, Actor.forward, Weight).normalized;
            decision.Fire = true;

            return decision;
        }
    }
}
