/*
 * Launches a mine that glides forward while slowing to a stop, then becomes a physics body pulled
 * toward the nearest attackable plane within its scan radius. The controller arms it after
 * setupTime, and explosions requested before arming are ignored. Once LifeTimer passes
 * ExplodeTime, an armed mine bursts on its own. Activate makes the rigidbody kinematic and clears
 * the flight state, so pooled instances restart the sequence.
 */
using System.Collections.Generic;
using Actors.AI;
using UnityEngine;

namespace Evdarel
{
    public sealed class MineShotView : ShotView<MineShotModel, MineShotController>
    {
        private float mytimer;

        private bool slowEnemyApproach;

        private Rigidbody myRigid;

        private bool flying = true;
        private List<ISkyActorView> _actors = new List<ISkyActorView>();

        private void Start()
        {
            myRigid = GetComponent<Rigidbody>();
        }

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);
            // Takes the Rigidbody from this object or a parent, replacing the one found in Start.
            // Velocities are zeroed before it is made kinematic.
            myRigid = GetComponentInParent<Rigidbody>();
            if (!myRigid.isKinematic)
            {
                myRigid.velocity = Vector3.zero;
                myRigid.angularVelocity = Vector3.zero;
                myRigid.isKinematic = true;
            }
            Model.isSharp = false;
            slowEnemyApproach = false;
            flying = true;
            mytimer = 0;
            Model.LifeTimer = 0;
        }

        public override void OnFixedUpdate()
        {
            if (GameView.Instance.Paused || !enabled)
                return;

            Controller.CheckSetupTime(Time.time);

            if (flying)
            {
                // The distance per step falls linearly from launchSpeed to zero; with launchSpeed
                // 0.5 and timeTillStandstill 0.25, a timer of 0.125 gives 0.25 per step.
                transform.Translate(0, 0, Model.launchSpeed * (1 - mytimer / Model.timeTillStandstill));
                mytimer += Time.fixedDeltaTime;

                if (mytimer >= Model.timeTillStandstill)
                {
                    // At standstill, physics takes over, the pulse is scaled to the scan radius
                    // and attraction begins.
                    flying = false;
                    slowEnemyApproach = true;
                    mytimer = Model.timeTillStandstill;
                    myRigid.isKinematic = false;
                    Model.pulse.localScale = new Vector3(Model.slowApproachScanRadius, Model.slowApproachScanRadius,
                        Model.slowApproachScanRadius);
                }
            }

            if (slowEnemyApproach)
            {
                ISkyActorView other = getNearestPlane();

                if (other != null)
                {
                    Vector3 direct = (other.myTransform.position - transform.position).normalized;
                    // Adds 15 units of acceleration toward the target every step, independent of
                    // mass.
                    myRigid.AddForce(direct * 15, ForceMode.Acceleration);
                }
            }

            if (Model.LifeTimer > Model.ExplodeTime)
            {
                // An unarmed mine past ExplodeTime tries again each step, but nothing happens
                // until it is armed.
                TimedExplode();
            }


            base.OnFixedUpdate();
        }

        private ISkyActorView getNearestPlane()
        {
            // Refills the reused _actors list instead of allocating a new one.
            GameView.Instance.LevelView.ActorManager.GetNearPlanesNonAlloc(transform.position, Model.slowApproachScanRadius, Owner, _actors);

            ISkyActorView best = null;
            float dist = float.MaxValue;
            for (int i = _actors.Count - 1; i >= 0; i--)
            {
                // Skips null entries and any actor type the owner's faction may not attack, then
                // keeps the smallest squared distance.
                if (_actors[i] == null || !FractionMatrix.Instance.CheckForAttack(Owner.ActorType, _actors[i].ActorType))
                    continue;

                float dist2 = (this.transform.position - _actors[i].myTransform.position).sqrMagnitude;
                if (dist2 < dist)
                {
                    dist = dist2;
                    best = _actors[i];
                }
            }
            return best;
        }

        private void TimedExplode()
        {
            // Spawns the particle for the mine's mode and destroys it; no direct damage call is
            // made here.
            if (Model.isSharp)
            {
                if (!Model.aoe)
                {
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet,
                        this.transform.position);
                }
                else
                {
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.MissileExplode,
                        this.transform.position);
                }
                DestroyMe();
            }
        }

        public override void AoeExplode(ISkyActorView sav)
        {
            if (Model.isSharp)
            {
                // Drops the given actor so the blast is not aimed at it; this does nothing before
                // arming.
                sav = null;
                base.AoeExplode(sav);
            }
        }

        public override void Explode(ISkyActorView sav, bool hitSelf,
            bool destroyMe = true)
        {
            if (Model.isSharp)
            {
                // Before arming this does nothing; once armed, hitSelf is forced to true.
                base.Explode(sav, true, destroyMe);
            }
        }
    }
}
