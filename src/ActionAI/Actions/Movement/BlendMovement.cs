/*
 * Extension methods that fold one action's AIMoveDecision into the running decision and return it,
 * so actions can chain their results. Each lerps from the running values toward baseDecision by
 * weight. Unity's Lerp clamps weight to 0..1, so any weight of 1 or more replaces the blended
 * parts.
 */
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Actions.Movement
{
    public static class BlendMovement
    {
        /// <summary>
        /// Blends the AIMoveDecisions.Move.
        /// </summary>
        public static AIMoveDecision BlendDecision(this AIMoveDecision decision, AIMoveDecision baseDecision, float weight)
        {
            // Opposite directions at weight 0.5 sum to zero, and normalized stays zero; speeds 1
            // and 0 at weight 0.25 give 0.75.
            decision.MoveDirection = Vector3.Lerp(decision.MoveDirection, baseDecision.MoveDirection, weight).normalized;
            decision.Speed = Mathf.Lerp(decision.Speed, baseDecision.Speed, weight);

            return decision;
        }


        /// <summary>
        /// Blends the AIMoveDecisions.Move and AIMoveDecisions.Facing.
        /// </summary>
        public static AIMoveDecision BlendDecisionWithFacing(this AIMoveDecision decision, AIMoveDecision baseDecision, float weight)
        {
            // A zero FaceDirection means no facing yet. An unset running facing takes the base one
            // whatever the weight, and an unset base facing leaves the running one untouched.
            if (decision.FaceDirection == Vector3.zero)
            {
                decision.FaceDirection = baseDecision.FaceDirection;
            }
            else
            {
                if (baseDecision.FaceDirection != Vector3.zero)
                {
                    var dir = Vector3.Lerp(decision.FaceDirection, baseDecision.FaceDirection, weight);
                    decision.FaceDirection = dir.normalized;
                }
            }

            decision.MoveDirection = Vector3.Lerp(decision.MoveDirection, baseDecision.MoveDirection, weight).normalized;
            decision.Speed = Mathf.Lerp(decision.Speed, baseDecision.Speed, weight);

            return decision;
        }

        /// <summary>
        /// Blends the AIMoveDecisions.Facing.
        /// </summary>
        public static AIMoveDecision BlendFacing(this AIMoveDecision decision, AIMoveDecision baseDecision, float weight)
        {
            // Uses the same facing rule as BlendDecisionWithFacing; move direction and speed are
            // left unchanged.
            if (decision.FaceDirection == Vector3.zero)
            {
                decision.FaceDirection = baseDecision.FaceDirection;
            }
            else
            {
                if (baseDecision.FaceDirection != Vector3.zero)
                {
                    decision.FaceDirection = Vector3.Lerp(decision.FaceDirection, baseDecision.FaceDirection, weight).normalized;
                }
            }

            return decision;
        }
    }
}
