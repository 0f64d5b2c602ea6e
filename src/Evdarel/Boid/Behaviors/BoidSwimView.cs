/*
 * Keeps a boid flocking around the place where it started. Each update steers it back to that
 * origin when it is too far away, or toward the flock's average position when too few neighbours
 * are near. Otherwise separation, alignment and cohesion are applied. The direction is then
 * flattened and the out-of-bound or normal speed is chosen. With onlyDoFlocking set, only the
 * flocking terms run.
 */
namespace Evdarel.Boid.Behaviors {
    using System.Linq;

    using UnityEngine;

    public class BoidSwimView : BaseBehaviorView<BoidSwimModel, BoidSwimController> {
        private bool _isOutOfBound = false;
        [HideInInspector]
        public bool    onlyDoFlocking;

        public bool isOutOfBound {
            get { return _isOutOfBound; }
        }

        protected override void Start() {
            base.Start();
            // The origin is the boid's position when Start runs, taken after base.Start.
            Model.origin = boidCtrl.transform.position;
        }

        protected virtual void OnDrawGizmos() {
            if (Model.visualize && boidCtrl != null) {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, transform.position + boidCtrl.Model.Direction * 30);

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(transform.position, transform.position + transform.forward * 30);
                
                Gizmos.color = Color.magenta;
                var origin = Model.origin; origin.y = transform.position.y;
                Gizmos.DrawSphere(origin, 6);
                Gizmos.DrawWireSphere(Model.origin, Model.maxDistToOrigin);
            }
        }

        public override void OnUpdateBoid() {

            var boundingFlockers = boidCtrl.GetBoidsInRange();

            var origin = Model.origin;
            // The origin is moved to the boid's height, so the bound check measures horizontal
            // distance only.
            origin.y = transform.position.y;
            
            // steer back if moved out of bound
            if (!onlyDoFlocking) {
                if (Vector3.Distance(transform.position, origin) > Model.maxDistToOrigin) {
                    boidCtrl.Model.Direction = origin - transform.position;
                    _isOutOfBound = true;
                } else if (boundingFlockers.Count() < Model.minBoidsBeforeReturning) {
                    boidCtrl.Model.Direction = boidCtrl.GetAvrgPosOfAllFlockers() - transform.position;
                    _isOutOfBound = true;
                } else {
                    _isOutOfBound = false;
                }
            }
            // With onlyDoFlocking set, _isOutOfBound keeps its earlier value and flocking always
            // runs.
            if (!_isOutOfBound || onlyDoFlocking) {
                Controller.CalculateSeparation(boidCtrl, boundingFlockers);
                Controller.CalculateAlignment(boidCtrl, boundingFlockers);
                Controller.CalculateCohesion(boidCtrl, boundingFlockers);
            }
            // The direction is normalized first and then its y part is zeroed.
            boidCtrl.Model.Direction.Normalize();
            boidCtrl.Model.Direction.y = 0;

            // The speed range changes only when onlyDoFlocking is off.
            if (isOutOfBound) {
                if (!onlyDoFlocking)
                    boidCtrl.Model.CurrSpeedRange = Model.outOfBoundSpeed;
            } else {
                if (!onlyDoFlocking)
                    boidCtrl.ResetSpeed();
            }
        }
    }
}
