/*
 * Pools particle effect objects by ParticleType. On Start the single instance creates five
 * inactive copies of each prefab in allParticles, keyed by array index. Each request hands out an
 * inactive copy, or a new one when none is free. The request places the effect, optionally makes
 * it follow a transform with an offset and extra rotation, then activates it; ParticlePoolObject
 * does the per-frame following and deactivation. Every pooled object is deactivated when the game
 * enters LEVEL_RISE or DIVE.
 */
using System;
using System.Collections.Generic;
using Evdarel.Particles;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel
{
    public class ParticleSpawner : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance in Start; a later instance destroys only its own component and
        /// leaves the existing one in place.
        /// </summary>
        public static ParticleSpawner Instance;
        /// <summary>
        /// The order must match the ParticleType values, because pools are keyed by index: entry 0
        /// backs EnemyExplosion and entry 13 backs NukeExplode.
        /// </summary>
        public GameObject[] allParticles;
        public ParticleType particleSelection;
        private int _preGenerateParticles = 5;

        /// <summary>
        /// Compares and hashes enum keys by their integer value.
        /// </summary>
        private class ParticleTypeComparer : IEqualityComparer<ParticleType>
        {
            public bool Equals(ParticleType x, ParticleType y)
            {
                return x == y;
            }

            public int GetHashCode(ParticleType particle)
            {
                return (int) particle;
            }
        }

        public Dictionary<ParticleType, List<ParticlePoolObject>> _pools =
            new Dictionary<ParticleType, List<ParticlePoolObject>>(new ParticleTypeComparer());

        /// <summary>
        /// Flat list of every pooled object across all types, used to deactivate them all on a
        /// state change; the name list grows in step with it.
        /// </summary>
        private readonly List<ParticlePoolObject> _allSpawnedParticles = new List<ParticlePoolObject>();
        private readonly List<string> _allSpawnedParticlesName = new List<string>();

        [UsedImplicitly]
        private void Start()
        {
            if (Instance != null)
            {
                Destroy(this);
                return;
            }

            Instance = this;
            
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
            
            // A type with no prefab gets no pool entry, and requesting that type throws
            // KeyNotFoundException from the dictionary indexer.
            for (int i = 0; i < allParticles.Length; i++)
            {
                _pools.Add((ParticleType) i, new List<ParticlePoolObject>());
                for (int j = 0; j < _preGenerateParticles; j++)
                {
                    // Copies start far below the scene, at y -200, and are deactivated at once.
                    GameObject particle = Instantiate(allParticles[i], new Vector3(0,-200,0), Quaternion.identity);
                    ParticlePoolObject obj = particle.GetComponent<ParticlePoolObject>() ??
                                             particle.AddComponent<ParticlePoolObject>();

                    obj.Deactivate();
                    
                    AudioSource source = particle.GetComponent<AudioSource>();
                    if (source != null)
                    {
                        // A doppler level of zero keeps the sound's pitch fixed while the effect
                        // or the listener moves.
                        source.dopplerLevel = 0;
                    }
                    _pools[(ParticleType) i].Add(obj);
                    
                    _allSpawnedParticles.Add(obj);
                    _allSpawnedParticlesName.Add(obj.gameObject.name);
                }
            }
        }

        private void OnDestroy()
        {
            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
        }

        private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // Only these two state changes clear effects; other states leave them running.
            if (e.Value != GameModel.State.LEVEL_RISE && e.Value != GameModel.State.DIVE)
                return;
            
            for (int i = 0; i < _allSpawnedParticles.Count; i++)
            {
                // Entries destroyed elsewhere compare equal to null and are skipped rather than
                // removed.
                if (_allSpawnedParticles[i] == null || _allSpawnedParticles[i].gameObject == null) 
                    continue;
                
                _allSpawnedParticles[i].Deactivate();
            }
        }

        private ParticlePoolObject GetParticle(ParticleType createParticle)
        {
            ParticlePoolObject obj = null;
            List<ParticlePoolObject> particlePool = _pools[createParticle];
            // Walks from the end and removes destroyed entries. Because each inactive hit
            // overwrites obj, the inactive object with the lowest index wins: for [active A,
            // inactive B, inactive C] it returns B.
            for (int j = particlePool.Count - 1; j >= 0; j--)
            {
                ParticlePoolObject poolObj = particlePool[j];
                if (poolObj == null)
                {
                    particlePool.RemoveAt(j);
                    continue;
                }
                if (!poolObj.isActiveAndEnabled)
                    obj = poolObj;
            }

            // When every copy is active the pool grows by one; the new copy is added to the pool
            // and to the flat lists, then returned inactive for the caller to activate.
            if (obj == null)
            {
                GameObject particle = Instantiate(allParticles[(int) createParticle]);

                obj = particle.GetComponent<ParticlePoolObject>();
                if (obj == null)
                {
                    obj = particle.AddComponent<ParticlePoolObject>();
                }
                _pools[createParticle].Add(obj);
                _allSpawnedParticles.Add(obj);
                _allSpawnedParticlesName.Add(obj.gameObject.name);
                int parentIndex = Mathf.Clamp((int) createParticle, 0, transform.childCount - 1);

                AudioSource source = obj.GetComponent<AudioSource>();
                if (source != null)
                {
                    source.dopplerLevel = 0;
                }
                
                obj.Deactivate();
            }
            return obj;
        }

        public void RequestParticle(ParticleType theParticle, Vector3 position, Transform theTransform = null)
        {
            RequestParticleWithReference(theParticle, position, theTransform);
        }

        public GameObject RequestParticleWithReference(ParticleType theParticle, Vector3 position, Transform theTransform = null)
        {
            ParticlePoolObject particle = GetParticle(theParticle);

            // Following stores the offset from the target, so an effect requested 1 unit above a
            // plane stays 1 unit above it as the plane moves.
            if (theTransform != null)
            {
                particle.ParticleTransform.position = position;
                particle.Follow = theTransform;
                particle.Offset = position - theTransform.position;
            }
            else
            {
                particle.ParticleTransform.position = position;
            }

            // Activation comes last, after the position and the follow target are set.
            particle.Activate();
            return particle.gameObject;
        }

        public ParticlePoolObject RequestRotatedParticle(ParticleType theParticle, Vector3 thePosition, Transform theTransform,
            Quaternion theRotation)
        {
            ParticlePoolObject particle = GetParticle(theParticle);

            // With a target, the rotation each frame is theRotation times the target's rotation;
            // without one, the rotation is set once to theRotation.
            if (theTransform != null)
            {
                particle.ParticleTransform.position = thePosition;
                particle.ParticleTransform.rotation = theTransform.rotation;
                particle.Follow = theTransform;
                particle.Offset = thePosition - theTransform.position;
                particle.RotationOffset = theRotation;
            }
            else
            {
                particle.ParticleTransform.position = thePosition;
                particle.ParticleTransform.rotation = Quaternion.identity;
                particle.ParticleTransform.rotation *= theRotation;
            }

            particle.Activate();
            return particle;
        }

        /// <summary>
        /// The values index allParticles and the pools, so their order and numbering must stay in
        /// step with that array.
        /// </summary>
        public enum ParticleType
        {
            EnemyExplosion = 0,
            BumpBullet = 1,
            BumpRock = 2,
            BumpAirplane = 3,
            BumpTree = 4,
            BumpTreeLG = 5,
            BumpTreeDG = 6,
            FishDeath = 7,
            FishCollect = 8,
            MuzzleBlast = 9,
            MissileSmoke = 10,
            MissileExplode = 11,
            HarpoonHit = 12,
            NukeExplode = 13,
            GaussRifleEffect = 14,
            SparkEffect = 15,
            ScrapCollect = 16,
            HealthCollect = 17,
            DestroySpindrone = 18,
            AbilityOverdriveBegin = 19,
            AbilityOverdriveEnd = 20,
            AbilityBoost = 21,
            AbilityStandStill = 22,
            AbilityReflectBegin = 23,
            AbilityReflectEnd = 24,
            WhaleJumpSmash = 25,
            WhaleSonarAttack = 26,
            Crash = 27,
            WhaleRamAttack = 28,
            BumpTreeNeedleOY = 29,
            BumpTreeNeedleLG = 30,
            BumpTreeSnowNeedle = 31,
            BumpTreeSnowLeaves = 32,
            FireMeshPlane = 33,

            FireMeshWall = 34,
            RewardSparks = 35,
            BossShockwave = 36,
            SlowDownGas = 37,
            BumpIsland = 38,
            GoodAction = 39,
            AttractorHit = 40,
            HarpoonDeflect = 41,
            DaredevilRage = 42,
            EnterStation = 43,
            LeaveStation = 44,
            KickedOutStation = 45
        }
    }
}
