/*
 * Makes a boid's speed offset alternate. A coroutine flips the sign of the controller's
 * SpeedChange after each random wait drawn from rndSpeedChangeInterval.
 */
namespace Evdarel.Boid.Behaviors {
    using System.Collections;

    using UnityEngine;
    using Random = CydaNix.Util.RealRandom;

    /// <summary>
    /// Adds a slight random speed change
    /// </summary>
    public class BoidSpeedChangeView : BaseBehaviorView<BoidSpeedChangeModel, BoidSpeedChangeController> {
        public override void Awake() {
            base.Awake();
            StartCoroutine(ChangeSpeed());
        }

        protected override void Start() {
            base.Start();
        }

        public override void OnUpdateBoid() { }
        
        IEnumerator ChangeSpeed() {
            while (true) {
                var flee = GetComponent<BoidFleeView>();
                // Without a controller no flip happens, but the loop keeps waiting.
                if (boidCtrl != null) {
                    // If the boid is fleeing at this point, an extra random wait comes before the
                    // flip.
                    if (flee != null && flee.isFleeing) {
                        yield return new WaitForSeconds(Random.Next(Model.rndSpeedChangeInterval.x,
                                                                    Model.rndSpeedChangeInterval.y));
                    }
                    boidCtrl.Model.SpeedChange *= -1;
                }
                yield return new WaitForSeconds(Random.Next(Model.rndSpeedChangeInterval.x, Model.rndSpeedChangeInterval.y));
            }
        }
    }
}
