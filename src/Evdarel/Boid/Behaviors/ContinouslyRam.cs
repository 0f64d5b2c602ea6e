/*
 * Ram strategy that steers straight at the player every physics step at attackFollowSpeed and
 * never retreats.
 */
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    public class ContinouslyRam : BoidRamBehavior
    {
        public override void AttackUpdate()
        {
        }

        public override void FixedUpdate()
        {
            View.boidCtrl.direction = (Model.player.position - View.boidCtrl.position).normalized;
            View.boidCtrl.Model.CurrSpeedRange = Model.attackFollowSpeed;
        }
    }
}
