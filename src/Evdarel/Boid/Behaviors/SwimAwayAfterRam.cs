/*
 * Ram strategy with two phases: chase the player until it rams or the give-up time passes, then
 * swim away at evade speed for swimAwayTime before resetting and ending the attack. hasRammed
 * selects the phase. A player contact reported by the base trigger handler switches to the retreat
 * and reverses the heading.
 */
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    public class SwimAwayAfterRam : BoidRamBehavior
    {
        private bool hasRammed = false;
        private float currRammedTimer = 0f;
        private float currGiveUpTimer = 0f;

        public override void AttackUpdate() { }

        /// <summary>
        /// Returns to the chase phase and clears View.isAttacking, so the next attack starts with
        /// fresh timers.
        /// </summary>
        private void resetSelf()
        {
            hasRammed = false;
            currRammedTimer = 0f;
            currGiveUpTimer = 0f;
            View.isAttacking = false;
        }

        public override void FixedUpdate()
        {
            if (!hasRammed)
            {
                View.boidCtrl.direction = (Model.player.position - View.boidCtrl.position).normalized;
                View.boidCtrl.Model.CurrSpeedRange = Model.attackFollowSpeed;

                // Counts physics time spent chasing; past giveUpTime the boid switches to swimming
                // away without having rammed.
                currGiveUpTimer += Time.fixedDeltaTime;

                if (currGiveUpTimer > Model.giveUpTime)
                {
                    hasRammed = true;
                }
            }
            else
            {
                View.boidCtrl.Model.CurrSpeedRange = Model.attackEvadeSpeed;

                // Swimming is switched back on for the retreat, since BoidRammerView's Engage
                // paused it.
                if (View.swim != null)
                {
                    View.swim.Model.active = true;
                }
                currRammedTimer += Time.fixedDeltaTime;

                if (currRammedTimer > Model.swimAwayTime)
                {
                    resetSelf();
                }
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);

            if (collisionIsPlayer)
            {
                hasRammed = true;
                View.boidCtrl.direction *= -1f;
            }
        }


        protected override void OnSetup()
        {
            // Sets the model's manuallyDisenagage flag during Setup, so it is in place before the
            // first update.
            Model.manuallyDisenagage = true;
        }
    }
}
