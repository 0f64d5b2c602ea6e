/*
 * Removes flockers that are farther than separationRange from this boid from the shared flocker
 * list, but only when the list is large enough. Raises OnSeparate once per update if any flocker
 * was removed.
 */
namespace Evdarel.Boid.Behaviors {
    using System;

    using Evdarel.Interfaces;

    using UnityEngine;

    public class BoidSeparateView : BaseBehaviorView<BoidSeparateModel, BoidSeparateController> {
        private event Action OnSeparate;

        protected virtual void OnDrawGizmos() {
            if (Model.visualize) {
                Gizmos.color = Color.black;
                Gizmos.DrawWireSphere(boidCtrl.transform.position, Model.separationRange);
            }
        }

        public void registerOnSeparate(Action action) {
            OnSeparate += action;
        }
        public override void OnUpdateBoid() {
            var removed = false;
            // only do this if the swarm is large enough.
            if (boidCtrl.AllFlockers.Count > Model.minBoidsInSwarm) {
                // Loops over a copy, so removing from AllFlockers inside the loop is allowed.
                foreach (var flocker in boidCtrl.AllFlockers.ToArray()) {
                    // Destroyed flockers are skipped and stay in the list.
                    if(flocker.isDestroyed()) continue;
                    
                    var distance = Vector3.Distance(flocker.position, transform.position);
                    //hey lets stay separated
                    if (distance > Model.separationRange) {
                        removed = true;
                        boidCtrl.AllFlockers.Remove(flocker);
                    }
                }
            }
            
            // if we left the shool, call event.
            if (removed && OnSeparate != null)
                OnSeparate();
        }
    }
}
