/*
 * Turns the boid toward a random yaw that is picked again after random intervals. Each fixed
 * update eases the rotation toward that yaw unless obstacle avoidance is active.
 */
namespace Evdarel.Boid.Behaviors {
    using System;
    using System.Collections;
    using UnityEngine;
    using Random = CydaNix.Util.RealRandom;

    /// <summary>
    /// changes the rotation every now and then 
    /// </summary>
    [RequireComponent(typeof(BoidObstacleAvoidanceView))]
    public class BoidRandomRotationView : BaseBehaviorView<BoidRandomRotationModel, BoidRandomRotationController> {
        Quaternion rndRot;
        BoidObstacleAvoidanceView obstacles;

        public override void Awake() {
            base.Awake();
            // StartCoroutine runs up to the first yield at once, so a target rotation exists
            // before the first fixed update.
            StartCoroutine(ChangeRandomRotation());
        }

        protected override void Start() {
            base.Start();
            // RequireComponent guarantees the obstacle view; fixed updates are registered only
            // after it is fetched.
            obstacles = GetComponent<BoidObstacleAvoidanceView>();

            registerBoidFixedUpdate();
        }

        public override void OnBoidFixedUpdate() {
            // The Lerp factor is rndRotSpeed times the fixed delta; a speed of 2 at 0.02 s moves
            // 4% of the remaining turn per step.
            if (!obstacles.isAvoiding)
                boidCtrl.transform.rotation = Quaternion.Lerp(boidCtrl.transform.rotation,
                                                              rndRot, 
                                                              Model.rndRotSpeed * Time.fixedDeltaTime);
        }

        public override void OnUpdateBoid() { }

        IEnumerator ChangeRandomRotation() {
            while (true) {
                // Yaw is drawn from rndRot.x to rndRot.y, and the wait from the
                // rndRotChangeInterval range.
                rndRot = Quaternion.Euler(0, Random.Next(Model.rndRot.x, Model.rndRot.y), 0);
                rndRot.x = 0;
                rndRot.z = 0;
                yield return new WaitForSeconds(Random.Next(Model.rndRotChangeInterval.x, Model.rndRotChangeInterval.y));
            }
        }
    }
}
