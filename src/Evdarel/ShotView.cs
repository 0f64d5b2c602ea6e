/*
 * Generic view for a pooled projectile. Each fixed tick advances its lifetime, asks the controller
 * whether it died of age, optionally grows its scale or collider radius, then moves it forward.
 * Trigger contacts are sorted by component, layer and tag into star pickups, fish range checks,
 * snake hits, wall bumps, shield hits, actor damage or reflection, gas tank blasts and spindrone
 * kills. Damage is the model damage times DamageAmplifier, which Init resets to 1 on each pool
 * activation. Owner, station owner and weapon come from outside through setters, and removal
 * always goes through DestroyMe.
 */
using System;
using UnityEngine;
using Evdarel.Tooling;

namespace Evdarel{
	public class ShotView<M, C> : BaseView<M, C>, IShotView, IShotInfo, IPoolComponent where M : ShotModel where C : ShotController<M>, new()
	{
		public ISkyActorView Owner{ get; private set; }
        public ICoopStation StationOwner { get; private set; }
		public IWeaponView Weapon{ get; private set; }

        /// <summary>
        /// These properties read and write the model fields directly with no checks; Damage is the
        /// base value, before DamageAmplifier is applied.
        /// </summary>
        public float Damage { get { return Model.damage; } set { Model.damage = value; } }
        public bool AoE { get { return Model.aoe; } set { Model.aoe = value; } }
		public float BulletSpeed { get { return Model.speed; } set { Model.speed = value; } }
		public float LifeTime { get { return Model.lifeTime; } set { Model.lifeTime = value; } }
		public float ImpactForce { get { return Model.impactForce; } set { Model.impactForce = value; } }
		public float AoERange { get { return Model.aoeRange; } set { Model.aoeRange = value; } }
        public bool ExplodeOnDeath { get { return Model.explodeOnDeath; } set { Model.explodeOnDeath = value; } }

        /// <summary>
        /// Set only by SetStationOwner; it gates the turret star pickup in OnTriggerEnter.
        /// </summary>
        private bool hasStationOwner;
        private Vector3 minLocalScale;
        private Vector3 maxLocalScale;
        private float scaleLerp;

        /// <summary>
        /// Stops InitBroadcaster from registering the fixed update twice; Init still registers
        /// again whenever a broadcaster is present.
        /// </summary>
        private bool _registeredFixedUpdate;

        [SerializeField] private bool increaseSizeOverLifeTime;
        public bool IncreaseSizeOverLifeTime { get { return increaseSizeOverLifeTime;} }
        /// <summary>
        /// Chooses what grows over lifetime: the transform scale when true, otherwise only the
        /// sphere collider radius.
        /// </summary>
        [SerializeField] private bool increaseVisual;
        [SerializeField] private float minScale = 1f;
        public float MinScale { get { return minScale; } }
        [SerializeField] private float maxScale = 1f;
        public float MaxScale { get { return maxScale; } }

        /// <summary>
        /// Applied only on the collider radius path; the visual scale path lerps linearly.
        /// </summary>
        [SerializeField] private AnimationCurve scaleEasing;

        private int _instanceID;

        private SphereCollider sphereCollider;

		private PoolGameObject _poolObject;
		private Transform _transform;
		private ShotGameStateBroadcaster _broadcaster;

		[HideInInspector] public TrailRenderer[] AllTrails;

		public override void Awake(){
			base.Awake();

            // The true argument includes inactive children, so trails that are disabled at Awake
            // are still cleared later.
            AllTrails = this.transform.gameObject.GetComponentsInChildren<TrailRenderer>(true);
			gameObject.tag = Tags.Shot;
			_transform = transform;

			// Cached once and used as the key when registering with the broadcaster's fixed
			// update.
			_instanceID = gameObject.GetInstanceID();
            sphereCollider = GetComponent<SphereCollider>();

            // Built once here, so later changes to minScale or maxScale affect only the radius
            // path, which reads the floats on every tick.
            minLocalScale = new Vector3(minScale, minScale, minScale);
            maxLocalScale = new Vector3(maxScale, maxScale, maxScale);
		}

		public void InitBroadcaster(ShotGameStateBroadcaster broadcaster)
		{
			_broadcaster = broadcaster;
			// RegisterShot runs on every call; only the fixed update registration is guarded.
			broadcaster.RegisterShot(this);

			if(!_registeredFixedUpdate)
			{
                broadcaster.RegisterFixedUpdate(this, _instanceID);
                _registeredFixedUpdate = true;
            }

		}

        /// <summary>
        /// Clearing the trails keeps a reused pooled shot from drawing a streak from the spot where
        /// it was last used.
        /// </summary>
        public void ReIniTrailRenderer()
        {
             if (AllTrails.Length > 0 )
            {
                for (int i = 0; i < AllTrails.Length; i++)
                {
                    AllTrails[i].Clear();
                }
            }
        }

        public virtual void Activate(PoolGameObject poolObject)
        {
            // Awake sets the Shot tag, so Init is skipped only if something retags the object
            // afterwards.
            if (gameObject.CompareTag(Tags.Shot))
                Init();
        }

        public virtual void Deactivate(PoolGameObject poolObject)
        {

        }

        private void Init()
        {
            if (_broadcaster != null)
            {
                _broadcaster.RegisterFixedUpdate(this, _instanceID);
                _registeredFixedUpdate = true;
            }

            // Restarting the timer and setting the amplifier to 1 makes a reused shot start with
            // the full lifetime and unboosted damage.
            Model.LifeTimer = 0f;
            Model.DamageAmplifier = 1f;

            ReIniTrailRenderer();

            // IF INCREASE SIZE IS ACTIVE
            if (increaseSizeOverLifeTime)
            {
                // Growth restarts from the minimum size, matching the timer reset above.
                scaleLerp = 0f;

                if(increaseVisual)
                {
                    _transform.localScale = new Vector3(minScale, minScale, minScale);
                }
                else
                {
                    sphereCollider.radius = minScale;
                }
            }
        }

        public void AddAmplifier(float amount)
        {
            Controller.AddAmplifier(amount);
        }

        /// <summary>
        /// Resolves the actor in this order: a CollisionRelais on the hit object, the object
        /// itself, then its parents, then its children; it may return null.
        /// </summary>
        protected ISkyActorView getSkyActor(Collider other)
        {
            CollisionRelais relais = other.gameObject.GetComponent<CollisionRelais>();
            ISkyActorView skyActor;
            if (relais != null)
            {
                skyActor = relais.MySkyActor;
            }
            else
            {
                skyActor = other.gameObject.GetComponent<ISkyActorView>();
            }

            if (skyActor == null)
            {
                skyActor = other.gameObject.GetComponentInParent<ISkyActorView>() ?? other.gameObject.GetComponentInChildren<ISkyActorView>();
            }
            return skyActor;
        }

        public virtual void OnTriggerEnter(Collider other)
        {
            // The checks below are not exclusive: the wall branch does not return, so a wall bump
            // still runs the shield and tag checks that follow.
            Vector3 pos = _transform.position;

            // PICKUP STARS
            if(hasStationOwner && GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
            {
                TurretStarPickUp pickedStar = other.gameObject.GetComponent<TurretStarPickUp>();
                if(pickedStar != null)
                {
                    // The cast uses as, so a station owner that is not a TurretStation yields null
                    // here.
                    TurretStation station = StationOwner as TurretStation;
                    pickedStar.PickUp(station.transform, station);
                }                
            }

            FishAIView pickedFish = other.gameObject.GetComponent<FishAIView>();
            if(pickedFish != null)
            {
                // do not hit fish THAT ARE OUT OF CAMERA
				bool hitpointTooFarAway = GameView.Instance.LevelView.Controller.GetPlanarSquareDistanceToCam(pos) >= 32400f;       
                if(hitpointTooFarAway)        
                    return;
            }

            SnakeFollowSegment segment = other.GetComponent<SnakeFollowSegment>();
            if(segment != null)
            {
                // Only player-owned shots damage snake segments; other owners fall through to the
                // remaining checks.
                if(Owner is PlayerView || Owner is PlayerCoopView)
                {
                    segment.TakeDamage(Model.damage * Model.DamageAmplifier);
                    DestroyMe();
                    return;
                }
            }

            // WALL
            if(other.gameObject.layer == (int)Layer.Wall){
                // A non-AoE shot bumps and vanishes, while an AoE shot explodes with no actor
                // excluded.
                if(!Model.aoe)
                {
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet, pos);
                    DestroyMe();
                } 
                else 
                {
                    AoeExplode(null);
                }
			}

            // ATTACKDRONE SHIELD
            if(other.gameObject.CompareTag(Tags.CoopShield))
            {
                // reduce shield level, not self shield
                CoopShield shield = other.GetComponent<CoopShield>();
                // A shot that hits its owner's own shield neither lowers it nor is consumed, and
                // it goes on to the tag checks.
                if(shield.Owner != Owner)
                {
                    shield.LevelDown();
                    DestroyMe();
                    return;
                }
            }

			// HIT THE PLAYER, SMALL FISH, ENEMY, FISHER OR FORTUNE HUNTER
			if(other.gameObject.CompareTag(Tags.SmallFish) || other.gameObject.CompareTag(Tags.Player) || other.gameObject.CompareTag(Tags.Enemy) || other.gameObject.CompareTag(Tags.Fisher) || other.gameObject.CompareTag(Tags.FortuneHunter))
            {
                ISkyActorView skyActor = getSkyActor(other);

                if(skyActor != null)
                {
                    // A shot that meets its own owner is passed to Explode, which ignores it
                    // because hitSelf is false.
                    if (skyActor.ReflectsBullets && skyActor != Owner)
                    {
                        Reflect(skyActor);
                    }
                    else
                    {
                        if (!Model.aoe)
                        {
                            Explode(skyActor, false);
                        }
                        else
                        {
                            // The direct target takes full damage first; AoeExplode then skips
                            // that same actor, so it is not hit twice.
                            Explode(skyActor, false);
                            AoeExplode(skyActor);
                        }
                    }
                }
			} 
            else if(other.gameObject.tag == Tags.Detachable)  // Debris
            {
                ISkyActorView skyActor = other.gameObject.GetComponentInParent<ISkyActorView>();

                if (skyActor == null)
                {
                    skyActor = other.gameObject.GetComponentInChildren<ISkyActorView>();
                }

                if (skyActor != null)
                {
                    if (skyActor.ReflectsBullets && skyActor != Owner)
                    {
                        Reflect(skyActor);
                    }
                    else
                    {
                        if (!Model.aoe)
                        {
                            Explode(skyActor, false);
                        }
                        else
                        {
                            Explode(skyActor, false);
                            AoeExplode(skyActor);
                        }
                    }
                }
            }
            else if(other.gameObject.tag == Tags.GasTank) // Dont blow up if shield is there
            {
                Detachable detached = other.gameObject.GetComponentInParent<Detachable>();
                if (detached != null)
                {
                    
                    // A shielded tank leaves both the tank and the shot untouched.
                    if(!detached.HasTankShield())
                    {
                        GameObject.Destroy(other.gameObject);

                        // Uses the tank radius and damage from PlayerSettings instead of the
                        // model's aoeRange and damage.
                        AoeExplode(null, PlayerSettings.Tank_Explosion_Radius, PlayerSettings.Tank_Explosion_Damage);
                    }
                }
                else
                {
                    Debug.LogError("Wanted to get Detachable on GasTank, but there was none in parents of: " + other.gameObject);
                }
            }
            else if(other.CompareTag(Tags.Spindrone) && !CompareTag(Tags.Spindrone))
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, pos);
                GameObject.Destroy(other.gameObject);
                DestroyMe();
            }
		}

        /// <summary>
        /// Does nothing outside the LEVEL state or when the excluded actor is the owner; in those
        /// cases the shot is not destroyed either. hitSelf is true, so the owner inside the radius
        /// is damaged as well.
        /// </summary>
        public void AoeExplode(ISkyActorView sav, float range, float damage)
        {
            if(GameView.Instance.CurrentState == GameModel.State.LEVEL && sav != Owner)
            {
                Vector3 pos = _transform.position;
                ISkyActorView[] closeSavs = GameView.Instance.LevelView.ActorManager.GetNearActors(pos, range);
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, pos);
                for (int i = closeSavs.Length - 1; i >= 0; i--)
                {
                    if(closeSavs[i] == sav)
                    {
                        continue;
                    }
                    Explode(closeSavs[i], true, damage);
                }
                DestroyMe();
            }
        }

        public virtual void AoeExplode(ISkyActorView sav)
        {
            // For example, damage 20 with amplifier 1.5 gives 30 to each actor within aoeRange.
            AoeExplode(sav, Model.aoeRange, Model.damage * Model.DamageAmplifier);
        }

        public virtual void Explode(ISkyActorView sav, bool hitSelf, bool destroyMe = true)
        {
            Explode(sav, hitSelf, Model.damage * Model.DamageAmplifier, destroyMe);
        }
        
        private void Explode(ISkyActorView sav, bool hitSelf, float damage, bool destroyMe = true)
        {
            // Shots owned by anything other than a player never hurt fish; a shot with no owner
            // passes this check.
            if(Owner != null && Owner.ActorType != ActorType.Player && sav is FishAIView)
                return;
                
            // hitSelf lets area damage reach the owner, which a direct hit skips.
            if (sav != Owner || hitSelf)
            {
                // bullet explode, aoe bullet goes impact
                Vector3 pos = _transform.position;
                if(!Model.aoe)
                {
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet, pos);
                }

                // The push points away from the shot, and the normalized direction makes its
                // magnitude exactly impactForce.
                sav.myRigidbody.AddForce((sav.myTransform.position - pos).normalized * Model.impactForce);
                sav.GotAttackedBy(Owner, damage, false);
                if(destroyMe)
                    DestroyMe();
            }
        }

        /// <summary>
        /// Restarts the lifetime, turns the shot back about the y axis, and hands it to the
        /// reflecting actor, so it can now damage the original shooter.
        /// </summary>
        public void Reflect(ISkyActorView newOwner)
        {
            Model.LifeTimer = 0f;
            _transform.Rotate(0f, 180f, 0f);
            
            SetOwner(newOwner);
        }

		public override void OnFixedUpdate(){
			// don't update shot bullets / enemy bullets if paused
			if(GameView.Instance.Paused || !enabled) return;

			Model.LifeTimer += Time.fixedDeltaTime;

			// Death is checked before moving, but the rest of this tick still runs after
			// DestroyWithSettingsChecks.
			if(Controller.CheckDeathByAge())
            {
				DestroyWithSettingsChecks();
			}


            // IF INCREASE SIZE IS ACTIVE
            if(increaseSizeOverLifeTime)
            {
                // InverseLerp clamps to the range 0 to 1; with lifeTime 2 and a timer of 0.5 the
                // fraction is 0.25.
                scaleLerp = Mathf.InverseLerp(0f, Model.lifeTime, Model.LifeTimer);

                if(increaseVisual)
                {
                    _transform.localScale = Vector3.Lerp(minLocalScale, maxLocalScale, scaleLerp);
                }
                else
                {
                    sphereCollider.radius = Mathf.Lerp(minScale, maxScale, scaleEasing.Evaluate(scaleLerp));
                }
            }

			Move();
		}

		protected void Move()
		{
			// speed is a distance per fixed step along local z, not per second.
			_transform.Translate(0f, 0f, Model.speed);
		}

		public float Range()
		{
			// Lifetime divided by the step length gives the number of steps; speed 0.5, lifeTime 2
			// and a step of 0.02 give 100 steps, or 50 units.
			return Model.speed * Model.lifeTime / Time.fixedDeltaTime;
		}

		public float Speed()
		{
			return Model.speed;
		}

		public void SetOwner(ISkyActorView owner)
		{
			this.Owner = owner;
		}

        public void SetStationOwner(ICoopStation station)
        {
            this.StationOwner = station;
            hasStationOwner = true;
        }

		public void SetWeapon(IWeaponView weapon)
		{
			this.Weapon = weapon;
		}

        protected void DestroyWithSettingsChecks()
        {
            if (Model.explodeOnDeath)
            {
                // AoeExplode destroys the shot itself in the LEVEL state; the DestroyMe call below
                // covers every other case.
                AoeExplode(null);
            }
            DestroyMe();
        }

        public virtual void DestroyMe(){
            // Calls on a disabled component are ignored.
            if (!enabled) return;

            // The PoolGameObject is looked up lazily and cached; without one the GameObject is
            // simply deactivated.
            if(_poolObject == null) _poolObject = GetComponent<PoolGameObject>();
            if(_poolObject != null)_poolObject.Deactivate();
            else gameObject.SetActive(false);
		}
	}
}
