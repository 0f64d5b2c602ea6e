/*
 * View for fish built on the generic AI view. It tunes the model and boid components from fish
 * data looked up by object name, keeps per-layer population counts in step when fish are
 * destroyed, and removes small fish when CollisionWithActor reports a player or collector. Contact
 * with rocks, enemies and fishers turns the fish away from the surface it touched.
 */
using Actors.AI;
using Evdarel;
using System.Collections.Generic;
using Evdarel.Boid.Behaviors;
using Evdarel.Data;
using Evdarel.Fishes;
using Evdarel.Items;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evdarel
{
    public class FishAIView : AIView<FishAIModel, FishAIController>
    {

        public bool SpawnParticlesOnDeath { get; set; }

        /// <summary>
        /// Only fish that are not ignored and belong to the loaded layer decrement that layer's
        /// population, choosing the secondary or primary counter by species; this runs before
        /// base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            if (!Model.Ignore && GameView.Instance.LevelView!= null && GameView.Instance.LevelView.CurrentLayer == LevelLayer)
            {
                if (FishPopulation.Instance.LevelPopulationList.TryGetValue(GameView.Instance.LevelView.CurrentLayer, out var pop))
                {
                    if (Model.IsSecondarySpecies )
                    {
                        pop.DecreaseSecondary();
                    }
                    else
                    {
                        pop.DecreasePrimary();
                    }
                }
            }
            
            base.OnDestroy();
        }
        
        
        /// <summary>
        /// The death particle is requested before base.OnDeath drops the loot.
        /// </summary>
        public override void OnDeath()
        {
            if (SpawnParticlesOnDeath) {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishDeath, transform.position);
            }
            
            base.OnDeath();
        }
        
        public void SetHooked(bool val = true) {
            IsHooked = val;
        }
        /// <summary>
        /// The model itself implements the encyclopedia entry, so it is returned directly.
        /// </summary>
        public virtual IEncyclopediaFishEntry EncyclopediaFish
        {
            get
            {
                return Model;
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            CheckForBump(other);
        }

        [UsedImplicitly]
        private void OnTriggerStay(Collider other)
        {
            CheckForBump(other);
        }
        
        /// <summary>
        /// Reacts only to colliders tagged Rock, Enemy or Fisher. The ray starts 5 units behind the
        /// fish, away from the other collider, and runs 8 units toward it on that collider's layer,
        /// triggers included, so it reaches up to 3 units past the fish centre. On a hit the fish
        /// faces along the surface normal flattened to the horizontal, turning away from the
        /// obstacle.
        /// </summary>
        private void CheckForBump(Collider other)
        {
            if(!other.CompareTag("Rock") && !other.CompareTag("Enemy") && !other.CompareTag("Fisher"))
            {
                return;
            }
            Vector3 pos = transform.position;
            var dirr = other.transform.position - pos;
            Vector3 dir = dirr.normalized;
            var raycastOffset = 5f;
            Vector3 raycastStartPos = pos - (dir * raycastOffset);
            RaycastHit hit;
            float maxRaycastDistance = 8f;
            int mask = 1 << other.gameObject.layer;
            if (Physics.Raycast(raycastStartPos, dir, out hit, maxRaycastDistance, mask,QueryTriggerInteraction.Collide))
            {
                Vector3 hitNormal = hit.normal;
                hitNormal.y = 0f;
                transform.rotation = Quaternion.LookRotation(hitNormal.normalized);
            }
        }

        /// <summary>
        /// Only primary-species small fish react. A player collects the fish and deletes any rope
        /// joint on its parent; a non-player IFishCollector has its count raised. The player check
        /// runs first, so a player view that is also a collector adds no count, and other actors
        /// leave the fish in place.
        /// </summary>
        public virtual void CollisionWithActor(ISkyActorView sav)
        {
            if(Model.myType != ActorType.SmallFish || Model.IsSecondarySpecies)
            {
                return;
            }
            bool isPlayer = sav is PlayerView || sav is PlayerCoopView;
            
            if (isPlayer) {

                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishCollect, transform.position);

                Transform parent = transform.parent;
                if (parent != null) {
                    ConstrainedRopeJoint rope = parent.GetComponent<ConstrainedRopeJoint>();
                    if (rope != null ) {
                        rope.Delete();
                    }
                }

                Destroy(gameObject);
            } else if(sav is IFishCollector) {
                IFishCollector collector = sav as IFishCollector;

                collector.IncreaseFishCount();
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishCollect, transform.position);
                Destroy(gameObject);

            }
        }

        
        
        /// <summary>
        /// Unlike the overload above, secondary-species small fish are collected too. Fish 180
        /// units or more from the camera on the plane (squared 32400, as in OnUpdate) are ignored.
        /// </summary>
        public virtual void CollisionWithActor(LootCollector collector)
        {
            Vector3 playerPos = Position;
            if(Model.myType != ActorType.SmallFish)
            {
                return;
            }

            bool dist = GameView.Instance.LevelView.Controller.GetPlanarSquareDistanceToCam(playerPos) >= Mathf.Pow(180f, 2f);
            if (dist) { return; }
            collector.IncreaseFishCount();
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishCollect, playerPos);
            Destroy(gameObject);
                

            
        }
        
        
        public float FishWorth
        {
            get
            {
                return Model.worth;
            }
        }
        
        public int LevelLayer
        {
            get
            {
                return Model.LevelLayer;
            }
        }
        
        public bool CollectWithHarpoon
        {
            get
            {
                return Model.CollectWithHarpoon;
            }
        }
        
        /// <summary>
        /// Same faction filter as the base version over the shared cache.
        /// </summary>
        public override List<ISkyActorView> GetEnemiesInRange()
        {
            GameView.Instance.LevelView.ActorManager.GetNearPlanesNonAlloc(Position, Model.scanRange, this, EnemiesCache, true);
            for (int i = EnemiesCache.Count - 1; i >= 0; i--)
            {
                if (!Actors.AI.FractionMatrix.Instance.CheckForAttack(Model.myType, EnemiesCache[i].ActorType))
                {
                    EnemiesCache.RemoveAt(i);
                }
            }
            return EnemiesCache;
        }
        /// <summary>
        /// Does nothing unless an AIBoidView exists and fish data is found under this GameObject's
        /// exact name. It copies health, type, flags, bump damage, worth and rarity into the model
        /// and the speed range into the boid model. A flee component is added only when none exists
        /// and the maximum flee speed is nonzero, fleeing players, fishers and fortune hunters; any
        /// flee component then gets the flee speed range.
        /// </summary>
        public override void SetUpDataFromGoogle()
        {
            AIBoidView view = GetComponent<AIBoidView>();
            if (view == null)
            {
                return;
            }
            FishData fd = ItemManagerView.Instance.GetFishData(this.gameObject.name);
            if (fd == null)
            {
                return;
            }
            Model.healthSystem.MaxHealth = fd.HP;
            Model.myType = fd.ACTORTYPE;
            Model.CollectWithHarpoon = fd.Harpooncatch;
            Model.IsInvulnerable = fd.Isinvulnerable;
            Model.takesBumpDamage = fd.Takesbumpdamage;
            Model.AttackBumpDamage = fd.Bumpdamage;
            
            Model.worth = fd.Worth;
            Model.rarity = fd.FISHRARITY;
            
            view.Model.DefaultSpeed = new Vector2(fd.Speedmin, fd.Speedmax);
            BoidFleeView fleeView = GetComponent<BoidFleeView>();
            if (fleeView == null && fd.Fleespeedmax != 0)
            {
                fleeView = this.gameObject.AddComponent<BoidFleeView>();
                fleeView.Model = new BoidFleeModel()
                {
                    FleeTypes = new[]
                    {
                        ActorType.Player,
                        ActorType.Fisher,
                        ActorType.FortuneHunter
                    }
                };
            }

            if (fleeView != null)
            {
                fleeView.Model.FleeingSpeedRange = new Vector2(fd.Fleespeedmin, fd.Fleespeedmax);
            }

            Collider collider = GetComponent<Collider>();
            if (collider != null)
            {
                // Small fish get a trigger collider, so contacts with them arrive as trigger
                // events instead of physical collisions.
                collider.isTrigger = Model.myType == ActorType.SmallFish;
            }
            

        }
    }
}
