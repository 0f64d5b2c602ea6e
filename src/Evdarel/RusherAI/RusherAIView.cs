/*
 * While pursuing, this plane keeps a standoff from its target. It closes to a dare distance that
 * grows as the target approaches, and once the target is nearer than that, it retreats until the
 * target is beyond RetreatDistance. The gap between the two thresholds keeps the flag from
 * flipping every frame.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel.RusherAI
{
	public class RusherAIView : GenericPlaneAIViewInverseProxy<RusherAIModel, RusherAIController>
	{
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (Model.currentPersonaMovement != Persona.PersonaMoveActions.PURSUING ||
                Model.ActionTarget == null)
                return;

            var targetPos = Model.ActionTarget.myTransform.position;
            Vector3 ab = targetPos - transform.position;
            Vector3 targetDir = ab.normalized;
            float distance = ab.magnitude;

            var targetVelocity = Model.ActionTarget.myRigidbody.velocity;
            // This value is positive when the target moves toward this plane. For example, 10
            // units/s head-on times 0.9 adds 9 to a DareDistance of 20, giving 29; a target moving
            // away shrinks it, down to MinDareDistance.
            float velocityInFront = targetVelocity.magnitude * -Vector3.Dot(targetVelocity.normalized, targetDir);
            var moveComponent = velocityInFront * Model.ScareMultiplier;

            var newDareDist = Model.DareDistance + moveComponent;
            newDareDist = newDareDist < Model.MinDareDistance ? Model.MinDareDistance : newDareDist;
            if (distance < newDareDist) 
                Model.IsRetreating = true;
            else if(distance > Model.RetreatDistance) 
                Model.IsRetreating = false;

            if (Model.IsRetreating)
                targetPos -= targetDir * Model.RetreatDistance;
            else
                targetPos -= targetDir * newDareDist;


            StartPathfinding(new VecOrTrans(targetPos), Model.aggroRepathRate);
		}
	}
}
