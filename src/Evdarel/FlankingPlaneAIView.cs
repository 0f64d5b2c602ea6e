/*
 * Makes a plane pursue its target from the side instead of from behind. StartPursuit only sets a
 * flag, and only when the target and its transform exist. While the flag is set, OnFixedUpdate
 * re-plans the path on every physics step to a point beside and ahead of the target.
 * ProcessPersonaAction clears the flag whenever the persona is no longer pursuing.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    public class FlankingPlaneAIView : GenericPlaneAIViewInverseProxy<FlankingPlaneAIModel, FlankingPlaneAIController>
    {
        private bool isPursuing;

        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
            if(isPursuing && !object.ReferenceEquals(Model.ActionTarget, null))
            {
                Vector3 tempPos = Model.ActionTarget.myTransform.position;
                Vector3 correctivePositionVector;
                // The target's position in this plane's local space shows which side it is on:
                // negative x means it is to this plane's left.
                Vector3 plat = transform.InverseTransformPoint(Model.ActionTarget.myTransform.position);
                // A target on this plane's left gets an offset along the target's own right. A
                // target on the right gets an offset along the target's left. At x exactly 0 the
                // offset goes behind the target.
                if(plat.x < 0)
                {
                    correctivePositionVector = Model.ActionTarget.myTransform.right;
                }
                else if(plat.x > 0)
                {
                    correctivePositionVector = -Model.ActionTarget.myTransform.right;
                }
                else
                {
                    correctivePositionVector = -Model.ActionTarget.myTransform.forward;
                }

                tempPos += correctivePositionVector * Model.DistanceToPlayer;

                // Example: with DistanceToPlayer 50 and ForwardCorrection 20, a target at the
                // origin facing +z with its right along +x, lying to this plane's left, gives a
                // goal of (50, 0, 20).
                tempPos += Model.ActionTarget.myTransform.forward * Model.ForwardCorrection;

                StartPathfinding(new VecOrTrans(tempPos), Model.aggroRepathRate);
            }
        }

        public override void ProcessPersonaAction()
        {
            if(!Model.IsReallyActive)
            {
                return;
            }
            if(Model.currentPersonaMovement != Persona.PersonaMoveActions.PURSUING)
            {
                isPursuing = false;
            }
            base.ProcessPersonaAction();
        }

        public override void StartPursuit()
        {
            // The target is checked both as a C# reference and with Equals(null), the form Unity
            // objects use to report being destroyed. A missing target or transform reports a
            // failed order.
            if(!object.ReferenceEquals(Model.ActionTarget, null) && !Model.ActionTarget.Equals(null))
            {
                if (!Model.ActionTarget.myTransform.Equals(null))
                {
                    isPursuing = true;
                }
                else
                {
                    CurrentPersona.FailedOrder();
                }
            }
            else
            {
                CurrentPersona.FailedOrder();
            }
        }
    }
}
