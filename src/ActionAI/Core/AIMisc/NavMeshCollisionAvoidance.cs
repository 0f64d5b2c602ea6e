/*
 * Keeps an actor on the NavMesh by steering toward a point on it. Normally that point is the next
 * path corner toward a spot _lookAhead ahead along the velocity. When that spot is off the mesh,
 * it is the nearest mesh point to the actor instead.
 */
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.AI;

namespace ActionAI.Core.AIMisc
{
	public class NavMeshCollisionAvoidance : CollisionAvoidance
	{
		[SerializeField]
		private float _lookAhead = 30;
		private Vector3 _target;

		public override void Run(float deltaTime)
		{
			Vector3 forward = ActorRigidbody.velocity.normalized;
			bool isOutside = false;

			NavMeshPath path = new NavMeshPath();
			Vector3 aheadPosition = ActorTransform.position + forward * _lookAhead;
			NavMeshHit hit;
			NavMeshHit hitAhead;
			bool hasTarget = false;

			if (NavMesh.SamplePosition(ActorTransform.position, out hit, 5, NavMesh.AllAreas) &&
			    NavMesh.SamplePosition(aheadPosition, out hitAhead, 5, NavMesh.AllAreas))
			{
				// Failed paths, and paths with no intermediate corner, fall back to the ahead
				// sample itself.
				hasTarget = NavMesh.CalculatePath(hit.position, hitAhead.position, NavMesh.AllAreas, path);
				if (hasTarget && path.corners.Length > 1)
					_target = path.corners[1];
				else
				{
					hasTarget = true;
					_target = hitAhead.position;
				}
			}
			else
			{
				isOutside = true;
				// Because of the && short-circuit, hit.hit is true here only when the actor's own
				// sample succeeded and the ahead sample failed.
				if (hit.hit)
				{
					hasTarget = true;
					_target = hit.position;
				}
			}

			if (hasTarget)
			{
				Debug.DrawLine(ActorTransform.position, _target);

				forward = _target - ActorTransform.position;
				forward.y = 0;
				var dist = forward.sqrMagnitude;
				var velocityDir = ActorRigidbody.velocity.normalized;
				if (dist < 0.1f)
					if (isOutside)
						forward = -velocityDir;

				// Inside the mesh, the strength is the horizontal distance to the target, so 12
				// units gives 12, capped at _lookAhead. Outside it is a fixed 0.2. Strengths below
				// 0.1 and direction changes of 5 degrees or less are dropped.
				float avoidForce = !isOutside ? Mathf.Sqrt(dist) : 0.2f;
				avoidForce = Mathf.Clamp(avoidForce, 0, _lookAhead);

				if (avoidForce < 0.1f)
					return;

				forward.Normalize();

				float angleDif = Vector3.Angle(forward, velocityDir);
				if (angleDif <= 5)
					return;

				AvoidAction.Init(forward.normalized, avoidForce, _lookAhead, angleDif);
				ActionAssigner.AssignAction(new ActionToAssign(AvoidAction, CurrentEvaluator, AIActionType.None));
			}
		}
	}
}
