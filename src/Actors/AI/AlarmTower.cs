/*
 * Drives an alarm tower from an AI decision maker. Init must run first to fetch the spawner, the
 * actor manager and the property block that Run uses on every tick. Each Run gathers nearby sky
 * actors. If none of them is one the tower's own ActorType may attack, the light returns to cyan
 * and all alarm state is cleared. Otherwise the tower flashes, plays its sound, and every
 * _timeBetweenSpawns seconds marks a ground spot with the spawn effect, spawning there _spawnDelay
 * seconds later.
 */
using System.Collections.Generic;
using System.Linq;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIMisc;
using Evdarel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Actors.AI
{
    public class AlarmTower : MonoBehaviour, IScriptDecision
    {
        [SerializeField]
        private GameObject _spawnFX;
        [SerializeField]
        private Renderer _flashingLight;
        [SerializeField]
        private Gradient _flashColors;
        [SerializeField]
        private AudioSource _audioSource;
        
        [SerializeField]
        private float _timeBetweenSpawns = 3f;
        [SerializeField]
        private float _spawnDelay = 1;
        /// <summary>
        /// Counts the time since a spawn spot was marked; Spawn runs once it exceeds _spawnDelay.
        /// </summary>
        private float _spawnTimer;

        /// <summary>
        /// Counts alarmed time toward the next spawn spot; it restarts whenever the alarm clears.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Set while a marked spot waits for its delayed spawn.
        /// </summary>
        private bool _spawn;

        [SerializeField]
        private float _alarmRadius = 12f;
        [SerializeField]
        private float _alarmFleeRadius = 24f;

        [SerializeField]
        private float _minSpawnRadius = 5f;
        [SerializeField]
        private float _maxSpawnRadius = 10f;
        
        [SerializeField]
        private LimitedSpawnerType _spawnType = LimitedSpawnerType.Drone;
        private LimitedSpawner _spawner;

        private List<ISkyActorView> _skyActors = new List<ISkyActorView>();
        private ActorManager _actorManager;
        
        /// <summary>
        /// True while alarmed; it widens the search radius so the alarm does not flicker off at the
        /// edge.
        /// </summary>
        private bool _spawning;
        private static readonly int ColorHash = Shader.PropertyToID("_Color");
        private static readonly int EmisssionHash = Shader.PropertyToID("_EmissionColor");

        private ISkyActorView _skyActor;
        private Vector3 _spawnPlace;

        private MaterialPropertyBlock _block;

        /// <summary>
        /// Must be called before Run, since Run uses _spawner, _actorManager, _skyActor and _block
        /// without null checks.
        /// </summary>
        public void Init(ISkyActorView actor, ScriptDecisionMaker decisionMaker)
        {
            _spawner = GameView.Instance.GetSpawner(_spawnType);
            _actorManager = GameView.Instance.LevelView.ActorManager;
            _skyActor = actor;
            _block = new MaterialPropertyBlock();
        }

        public void Run(float deltaTime)
        {
            // This runs before the threat check, so a delay that expires on the frame the threat
            // leaves still spawns.
            if (_spawn)
            {
                _spawnTimer += deltaTime;
                if (_spawnTimer > _spawnDelay)
                {
                    _spawnTimer = 0;
                    _spawn = false;
                    Spawn();
                }
            }
            
            // With the defaults the alarm starts at 12 units but only clears beyond 36 (12 + 24).
            var radius = !_spawning ? _alarmRadius : _alarmRadius + _alarmFleeRadius;
            // Refills the shared _skyActors list on each call instead of allocating a new one.
            _actorManager.GetNearPlanesNonAlloc(transform.position, radius, _skyActor, _skyActors, true);
            // check if we do not see anyone we should attack
            if (_skyActors.All(s => !FractionMatrix.Instance.CheckForAttack(_skyActor.ActorType,s.ActorType)))
            {
                // reset flashlight 
                _flashingLight.GetPropertyBlock(_block);
                _block.SetColor(ColorHash, Color.cyan);
                _block.SetColor(EmisssionHash, Color.cyan);
                _flashingLight.SetPropertyBlock(_block);
                _audioSource.Stop();

                // Clearing _spawn here cancels a marked spot that has not spawned yet.
                _spawnTimer = 0;
                _timer = 0;
                _spawn = false;
                _spawnFX.SetActive(false);
                _spawning = false;
                return;
            }

            _spawning = true;
            if (!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }

            _flashingLight.GetPropertyBlock(_block);
            // Time.time % 1 walks through the whole gradient once per second, for example 2.25 s
            // reads the gradient at 0.25.
            var currentColor = _flashColors.Evaluate(Time.time % 1);
            _block.SetColor(ColorHash, currentColor);
            _block.SetColor(EmisssionHash, currentColor);
            _flashingLight.SetPropertyBlock(_block);

            _timer += deltaTime;
            if (_timer > _timeBetweenSpawns)
            {
                _timer = 0;
                _spawn = true;
                // A random direction is flattened to the horizontal plane and rescaled, so the
                // spot lies 5 to 10 units from the tower at the tower's own height.
                _spawnPlace = Random.onUnitSphere;
                _spawnPlace.y = 0;
                _spawnPlace = transform.position + _spawnPlace.normalized * Random.Range(_minSpawnRadius, _maxSpawnRadius);
                _spawnTimer = 0;

                _spawnFX.transform.position = _spawnPlace;
                _spawnFX.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the marker and moves the spawned object onto the stored spot; a null result from
        /// the spawner leaves nothing to place.
        /// </summary>
        private void Spawn()
        {
            _spawnFX.SetActive(false);
            var spawned = _spawner.SpawnPrefab();
            if (spawned == null)
            {
                return;
            }
            spawned.transform.position = _spawnPlace;
        }
    }
}
