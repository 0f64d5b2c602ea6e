/*
 * Adds rate-limited shooting to the attack behavior: Shoot spawns shotPrefab ten units ahead,
 * aimed at the player, and a fixed-step timer then blocks further shots until it exceeds fireRate.
 * Subclasses implement Attack and call Shoot from it.
 */
using UnityEngine;


namespace Evdarel.Boid.Behaviors
{
    public class BoidShooterModel : BoidAttackModel
    {
        [Header("Shooting")]
        public float fireRate;
    }
    
    public abstract class BoidShooterView<M, C> : BoidAttackView<M, C>
        where M : BoidShooterModel, new()
        where C : BaseController<M>, new()
    {
        /// <summary>
        /// Zero means a shot is allowed; a positive value means reloading.
        /// </summary>
        private float currShootTimer;

        public GameObject shotPrefab;

        public override void OnBoidFixedUpdate()
        {
            // Keeps the attack cooldown advancing alongside the fire timer.
            base.OnBoidFixedUpdate();
            
            if(currShootTimer > 0)
            {
                currShootTimer += Time.fixedDeltaTime;
            }

            if(currShootTimer > Model.fireRate)
            {
                currShootTimer = 0;
            }
        }

        protected override abstract void Attack();

        protected virtual void Shoot()
        {
            if(currShootTimer == 0)
            {
                // Moving off zero starts the count that OnBoidFixedUpdate advances.
                currShootTimer += Time.fixedDeltaTime;
                var offset = boidCtrl.position;
                offset += boidCtrl.forward * 10;
                // The aim is computed from the boid's centre, not from the offset spawn point.
                Instantiate(shotPrefab, offset, Quaternion.LookRotation(Model.player.position - boidCtrl.position, Vector3.up));
            }
        }
    }
}
