/*
 * Runs a shot that stays inert until SetActive is called. While inactive, its fixed-step movement,
 * explosions and trigger hits all do nothing. Once active, a homing shot rescans nearby planes,
 * excluding its owner, whenever it lacks a target and the scan time has passed; otherwise it turns
 * toward its target before the base step. Walls, listed enemy tags, gas tanks and Spindrones
 * explode or destroy it on contact. DestroyMe returns it to inactive, so a reused instance waits
 * for SetActive again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evdarel.Interfaces;

namespace Evdarel
{
    public sealed class LateLaunchShotView : ShotView<LateLaunchShotModel, LateLaunchShotController>
    {
        public override void OnFixedUpdate()
        {
            // All behaviour, base movement included, is skipped while paused, disabled or not yet
            // activated.
            if (!GameView.Instance.Paused && enabled && Model.isActivated)
            {
                if (Model.isHoming)
                {
                    if (Model.MissileTarget == null)
                    {
                        if (Time.time > Model.NextScanTime)
                        {
                            // The owner is filtered out below, and the transforms are copied into
                            // a new list on each scan.
                            ISkyActorView[] buffer = GameView.Instance.LevelView.ActorManager.GetNearPlanes(transform.position, Model.seekingRange, this);
                            List<Transform> nearPlanes = new List<Transform>();
                            
                            for (int i = 0; i < buffer.Length; i++)
                            {
                                if (buffer[i] != Owner)
                                    nearPlanes.Add(buffer[i].myTransform);
                            }

                            // SeekTarget sorts this array in place to take the nearest.
                            Controller.SeekTarget(nearPlanes.ToArray(), transform, Time.time);
                        }
                    }
                    else
                    {
                        //update rotation
                        transform.rotation = Controller.CalculateRotation(transform.position, Model.MissileTarget.position, transform.rotation);
                    }
                    // The base step runs for homing and non-homing shots alike.
                    base.OnFixedUpdate();
                }
                else
                    base.OnFixedUpdate();
            }
        }

        public override void AoeExplode(ISkyActorView sav)
        {
            if (Model.isActivated)
            {
                // Drops the given actor so the blast is not aimed at it; this does nothing until
                // activated.
                sav = null;
                base.AoeExplode(sav);
            }
        }

        public override void Explode(ISkyActorView sav, bool hitSelf, bool destroyMe = true)
        {
            if (Model.isActivated)
            {
                // hitSelf is forced to true whatever the caller passes.
                base.Explode(sav, true, destroyMe);
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            if (Model.isActivated)
            {
                //if terrain, explode and destroy.
                if (other.gameObject.layer == (int)Tooling.Layer.Wall)
                {
                    if (!Model.aoe)
                    {
                        ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet,
                            this.transform.position);
                        DestroyMe();
                    }
                    else
                    {
                        AoeExplode(null);
                    }
                }

                if (other.gameObject.tag == "SmallFish"
                    || other.gameObject.tag == "Enemy"
                    || other.gameObject.tag == "Detachable"
                    || other.gameObject.tag == "Fisher"
                    || other.gameObject.tag == "FortuneHunter")
                {
                    ISkyActorView sav = getSkyActor(other);
                    if (sav != null)
                    {
                        if (!Model.aoe)
                        {
                            // Passes false, but the Explode override replaces it with true.
                            Explode(sav, false);
                        }
                        else
                        {
                            AoeExplode(sav);
                        }
                    }
                }
                else if (other.gameObject.tag == "GasTank")
                {
                    Detachable detach = other.gameObject.GetComponentInParent<Detachable>();
                    if (detach != null)
                    {
                        if (!detach.HasTankShield())
                        {
                            Destroy(other.gameObject);
                            AoeExplode(null, PlayerSettings.Tank_Explosion_Radius,
                                       PlayerSettings.Tank_Explosion_Damage);
                        }
                    }
                    else
                    {
                        Debug.LogError("Wanted to get Detachable on GasTank, but there was none in parents of: " +
                                       other.gameObject);
                    }
                }
                else if (other.gameObject.tag == "Spindrone")
                {
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion,
                        this.transform.position);
                    Destroy(other.gameObject);
                    DestroyMe();
                }
            }
        }

        public override void DestroyMe()
        {
            // A disabled shot returns here, so it also skips the reset to inactive.
            if (!enabled)
                return;

            base.DestroyMe();

            // Reset after the base destroy so a pooled instance waits for SetActive before acting
            // again.
            SetInActive();
        }

        public void SetActive()
        {
            Model.isActivated = true;
            // Restarts the life timer so lifetime is counted from activation, not launch.
            Model.LifeTimer = 0;
        }

        public void SetInActive()
        {
            Model.isActivated = false;
        }
    }
}
