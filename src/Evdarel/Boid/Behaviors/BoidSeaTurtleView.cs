/*
 * Flee variant that makes the turtle hide. Fleeing sets the animator's Hide flag, makes the turtle
 * invulnerable and unharpoonable, fixes its direction and makes its collider solid. Taking on
 * reverses each of these.
 */
using UnityEngine;

namespace Evdarel.Boid.Behaviors {
    public class BoidSeaTurtleView : BoidFleeView {
        public Animator BoidAnimator;

        public override void Awake() {
            RegisterOnFlee(OnFlee);
            RegisterOnTakeOn(OnTakeOn);
            base.Awake();
            // Set after base.Awake runs.
            actAsStateMachine = true;
        }

        protected override void OnFleeing() {
            var dir = Vector3.zero;
            // While ShouldFlee still holds, currFleeingTime is set to minus one tick interval
            // instead of running the base fleeing step.
            if (ShouldFlee(out dir)) currFleeingTime = -boidCtrl.Model.TickInterval;
            else base.OnFleeing();
        }

        protected override void OnFlee() {
            boidCtrl.Model.CanBeHarpooned = false;
            boidCtrl.Model.DoesMove = true;
            boidCtrl.Model.DoesChangeDir = false;
            boidCtrl.SkyActorView.IsInvulnerable = true;
            BoidAnimator.SetBool("Hide", true);
            GetComponentInChildren<Collider>().isTrigger = false;
        }

        protected override void OnTakeOn() {
            boidCtrl.Model.CanBeHarpooned = true;
            boidCtrl.Model.DoesMove = true;
            boidCtrl.Model.DoesChangeDir = true;
            boidCtrl.SkyActorView.IsInvulnerable = false;
            BoidAnimator.SetBool("Hide", false);
            GetComponentInChildren<Collider>().isTrigger = true;
        }
    }
}
