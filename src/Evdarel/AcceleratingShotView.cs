/*
 * Moves a pooled shot forward each fixed update, multiplying its speed by the acceleration factor
 * up to a cap. The step is shortened so the shot stops at the first solid collider ahead. It also
 * ages the shot and removes it, optionally exploding, once its lifetime runs out.
 */
using UnityEngine;

namespace Evdarel
{
	public sealed class AcceleratingShotView : ShotView<AcceleratingShotModel, AcceleratingShotController>
	{
		/* MonoBehaviour *******************************************/

		public override void Awake()
		{
			base.Awake();
		}

		public override void Activate(PoolGameObject poolObject)
		{
			base.Activate(poolObject);
			// Speed restarts from initalSpeed each time the pooled object is reused.
			Model.speed = Model.initalSpeed;
		}

		public override void Deactivate(PoolGameObject poolObject)
		{
			base.Deactivate(poolObject);
			Model.speed = Model.initalSpeed;
		}

		public override void OnFixedUpdate()
		{
			if (GameView.Instance.Paused || !enabled)
			{
				return;
			}

			Model.LifeTimer += Time.fixedDeltaTime;
			if (Controller.CheckDeathByAge())
			{
				if (Model.explodeOnDeath)
				{
					AoeExplode(null);
				}
				DestroyMe();
			}
            
				
			// Growth is geometric: with speed 1 and acceleration 1.1, steps go 1.1, 1.21, 1.331
			// and so on until maxspeed. Speed is distance per fixed step, because Translate below
			// uses it directly.
			Model.speed = Model.speed * Model.acceleration;
			if (Model.speed > Model.maxspeed)
			{
				Model.speed = Model.maxspeed;
			}
			
			// Collision detection. Hit a wall, stop at it.
			if (Model.raycastTest)
			{
				RaycastHit rhit;
				var ignoreLayers = GameModeSettings.Current.AIPathFindingRaycastMask;
				bool raycastHit = Physics.Raycast(transform.position, transform.forward, out rhit, Model.speed, ignoreLayers);
            
				if (raycastHit && !rhit.collider.isTrigger)
				{
					// Shrinks this step to the hit distance so the shot ends on the surface
					// instead of passing through. Trigger colliders do not stop it.
					Model.speed = Vector3.Distance(rhit.point, transform.position);
				}
			} 
				
			transform.Translate(0f, 0f, Model.speed);
		}
	}
}
