/*
 * Shooter view that turns a boid toward the player and shoots when the player is inside an aim
 * cone and no other boid blocks the line. Engage swaps the swim behaviour's alignment weight for
 * the model's, and Disengage restores the saved value, so these two calls must come in pairs.
 * Aiming and shooting happen in the fixed update, not in Attack.
 */
using Evdarel.Interfaces;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    public class BoidSpitView : BoidShooterView<BoidSpitModel, BoidSpitController>
    {
        /// <summary>
        /// The last shot-prevention ray, kept for the gizmo; Disengage resets it.
        /// </summary>
        private Ray ray = new Ray();
        private float savedAlignmentF;
        private bool alignmentSaved;

        protected virtual void OnDrawGizmos()
        {
            if (Model.visualize)
            {
                Gizmos.color = Color.green;

                Gizmos.DrawRay(ray.origin, ray.direction * Model.rayLength);
            }
        }

        protected override void Start()
        {
            base.Start();

            registerEngage(Engage);
            registerDisengage(Disengage);
        }

        public override void OnBoidFixedUpdate()
        {
            base.OnBoidFixedUpdate();

            if (!Model.isAttacking)
            {
                return;
            }

            // The heading is set toward the player, but the cone test below uses the current
            // forward, which may lag behind it.
            Vector3 ray2player = (Model.player.position - boidCtrl.position).normalized;
            boidCtrl.direction = ray2player;

            bool isBlocked = false;

            ray = new Ray(boidCtrl.transform.position, boidCtrl.forward);
            // The shot counts as blocked when the first thing the sphere cast hits carries IBoid.
            if (Physics.SphereCast(ray, Model.rayRadius, out RaycastHit raycastHit, Model.rayLength))
            {
                if (raycastHit.transform.GetComponent(typeof(IBoid)) != null)
                {
                    isBlocked = true;
                }
            }

            // Example: with shootAngle 15, a player 10 degrees off forward is shot at, while one
            // 20 degrees off is not.
            if (Vector3.Angle(boidCtrl.forward, ray2player) < Model.shootAngle && !isBlocked)
            {
                Shoot();
            }

            // Getting closer than abortDist ends the attack.
            if (Vector3.Distance(boidCtrl.position, Model.player.position) < Model.abortDist)
            {
                isAttacking = false;
            }
        }

        protected override void Attack()
        {
        }

        void Engage()
        {
            IBoidBehavior boidBehavior = boidCtrl.getBehavior(typeof(BoidSwimView));

            if (boidBehavior != null)
            {
                // Saved only once, so a repeated Engage does not overwrite the original value with
                // the attack value.
                if (!alignmentSaved)
                {
                    savedAlignmentF = ((BoidSwimView) boidBehavior).Model.alignmentF;
                    alignmentSaved = true;
                }
                ((BoidSwimView) boidBehavior).Model.alignmentF = Model.alignment;
            }
        }

        void Disengage()
        {
            ray = new Ray();

            IBoidBehavior boidBehavior = boidCtrl.getBehavior(typeof(BoidSwimView));
            if (boidBehavior != null && alignmentSaved)
            {
                ((BoidSwimView) boidBehavior).Model.alignmentF = savedAlignmentF;
                alignmentSaved = false;
            }
        }
    }
}
