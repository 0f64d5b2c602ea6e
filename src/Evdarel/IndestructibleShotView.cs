/*
 * Moves a shot that keeps flying through what it touches and hits repeatedly on a fixed interval.
 * OnFixedUpdate counts down the interval, raises ready for one step when it expires, ages the shot
 * and moves it at normal or in-trigger speed. OnTriggerStay slows the shot on listed tags or the
 * wall layer. Only while ready does it spark on walls, damage actors or set off gas tanks. The
 * empty OnTriggerEnter keeps the base entry handling from running. Explode spares the owner during
 * safeTime and throttles particles with ParticleTime.
 */
using UnityEngine;

namespace Evdarel
{
    public sealed class IndestructibleShotView : ShotView<IndestructibleShotModel, IndestructibleShotController>
    {
        /// <summary>
        /// Counts down from ticspeed; crossing zero opens one ready step and restarts the
        /// countdown.
        /// </summary>
        private float timer;

        private bool ready;

        /// <summary>
        /// Cleared on each interval expiry, so the shot returns to normal speed unless
        /// OnTriggerStay sets this flag again.
        /// </summary>
        private bool inEnemy = false;

        /// <summary>
        /// Seconds since Activate, compared with safeTime before the owner can be hit.
        /// </summary>
        private float myLifeTime;
        /// <summary>
        /// Particle cooldown; effects fire only at zero or below, then it is reset to ParticleTime.
        /// </summary>
        private float _lastParticleTime;

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);
            myLifeTime = 0f;
            inEnemy = false;
            ready = false;
            // The first hit window opens one interval after launch. With ticspeed at zero or
            // below, the countdown never runs and ready stays false.
            timer = Model.ticspeed;
        }

        public override void OnFixedUpdate()
        {
            if (GameView.Instance.Paused || !enabled)
                return;

            myLifeTime += Time.fixedDeltaTime;


            _lastParticleTime -= Time.fixedDeltaTime;

            if (timer > 0)
            {
                // With ticspeed 0.2 and 0.02-second steps, a window opens about every tenth step.
                timer -= Time.deltaTime;  
                if (timer <= 0)
                {
                    // Ready lasts for one physics step, so the shot can hit once per ticspeed interval.
                    ready = true;
                    inEnemy = false;
                    timer = Model.ticspeed;
                }
                else
                {
                    ready = false;
                }
            }

            Model.LifeTimer += Time.fixedDeltaTime;
            // An expired shot explodes first if explodeOnDeath is set; the translate below still
            // runs in this same step.
            if (Controller.CheckDeathByAge())
            {
                if (Model.explodeOnDeath)
                {
                    AoeExplode(null);
                }
                DestroyMe();
            }

            // Speeds are applied as a distance per step, not scaled by time.
            if (!inEnemy)
            {
                transform.Translate(0, 0, Model.speed);
            }
            else
            {
                transform.Translate(0, 0, Model.inTriggerSpeed);
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
           
        }

        public void OnTriggerStay(Collider other)
        {
            // The wall layer is treated as terrain further down; any listed tag or terrain switches to
            // the slower in-trigger speed.
            if (other.gameObject.layer == (int)Tooling.Layer.Wall
                || other.gameObject.tag == "SmallFish"
                || other.gameObject.tag == "Enemy"
                || other.gameObject.tag == "GasTank"
                || other.gameObject.tag == "Detachable"
                || other.gameObject.tag == "Fisher"
                || other.gameObject.tag == "FortuneHunter")
            {
                // Slowing happens on any listed contact, even between hit windows.
                inEnemy = true;
            }

            // Every effect below is gated on ready, so each overlapping collider is hit at most
            // once per interval.
            if (ready)
            {
                //if the layer of the object is in terrain
                if (other.gameObject.layer == (int)Tooling.Layer.Wall)
                {
                    // Without aoe, a spark spawns 7 units from the shot toward the wall's centre;
                    // with aoe, an area explosion fires with no direct target.
                    if (!Model.aoe)
                    {
                        if (_lastParticleTime <= 0)
                        {
                            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.SparkEffect,
                                this.transform.position +
                                (other.gameObject.transform.position - transform.position).normalized * 7);
                            _lastParticleTime = Model.ParticleTime;
                        }
                    }
                    else
                    {
                        AoeExplode(null);
                    }
                }

                // explode if other object Hitpoints hits other object
                if (other.gameObject.tag == "SmallFish"
                    || other.gameObject.tag == "Player"
                    || other.gameObject.tag == "Enemy"
                    || other.gameObject.tag == "Detachable"
                    || other.gameObject.tag == "Fisher"
                    || other.gameObject.tag == "FortuneHunter")
                {
                    // Player is in this list but not in the slowing list above, so a player is hit
                    // without slowing the shot. A tagged object with no actor is ignored.
                    ISkyActorView sav = getSkyActor(other);
                    if (sav != null)
                    {
                        if (!Model.aoe)
                        {
                            if (_lastParticleTime <= 0)
                            {
                                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.SparkEffect,
                                    this.transform.position +
                                    (other.gameObject.transform.position - this.transform.position).normalized * 7);
                                _lastParticleTime = Model.ParticleTime;
                            }

                            // selfdamage is passed as hitSelf and decides whether the owner can be
                            // hurt.
                            Explode(sav, Model.selfdamage);
                        }
                        else
                        {
                            AoeExplode(sav);
                        }
                    }
                }
                else if (other.gameObject.tag == "GasTank")
                {
                    // A gas tank is removed and triggers an area blast with the tank radius and
                    // damage, unless its Detachable parent has a tank shield.
                    Detachable detach = other.gameObject.GetComponentInParent<Detachable>();
                    if (detach != null)
                    {
                        if (!detach.HasTankShield())
                        {
                            Destroy(other.gameObject);
                            AoeExplode(null, PlayerSettings.Tank_Explosion_Radius, PlayerSettings.Tank_Explosion_Damage);
                        }
                    }
                    else
                    {
                        Debug.LogError("Wanted to get Detachable on GasTank, but there was none in parents of: " + other.gameObject);
                    }
                }
            }
        }

        public override void Explode(ISkyActorView sav, bool hitSelf, bool destroyMe = true)
        {
            // Owner hits do nothing when hitSelf is false or before safeTime; with safeTime 0.5, a
            // touch at 0.3 seconds is ignored.
            if (sav == this.Owner)
            {
                if (!hitSelf || myLifeTime < Model.safeTime)
                {
                    return;
                }
            }

            if (!Model.aoe && _lastParticleTime <= 0)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet, this.transform.position);
                _lastParticleTime = Model.ParticleTime;
            }
            
            
            // Pushes the actor away from the shot with impactForce, then damages it. This override
            // never calls DestroyMe, so the shot keeps flying.
            sav.myTransform.GetComponent<Rigidbody>().AddForce((sav.myTransform.position - this.transform.position).normalized * Model.impactForce);
            sav.GotAttackedBy(this.Owner, Model.damage);
        }
    }
}
