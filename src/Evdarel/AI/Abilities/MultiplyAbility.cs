/*
 * Lets its object spawn copies from a shared limited spawner. Each cooldown tick rolls a chance;
 * on success the copy is placed at this position under the same parent, marked secondary and
 * ignored if it is a fish, and both bodies are pushed apart, with particles at the spawn point.
 * Updates register on enable and unregister on disable.
 */
using Actors.AI;
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    public class MultiplyAbility : MonoListener
    {
        [SerializeField] LimitedSpawnerType _spawnType;
        LimitedSpawner _spawner;
        [SerializeField] float _cooldownTime = 1f;
        [SerializeField] float _multiplyChance = 0.3f;
        [SerializeField] float _separationForce = 2;
        [SerializeField] int _multiplyTimes = 1;
        [SerializeField] ParticleSpawner.ParticleType _multiplyParticles = ParticleSpawner.ParticleType.MissileSmoke;
        float _time;
        float _multipliedTimes;
        AIBoidView _fish;

        [UsedImplicitly]
        void Start()
        {
            _fish = GetComponent<AIBoidView>();
            _spawner = GameView.Instance.GetSpawner(_spawnType);
            // A start between -1 and 0 staggers the first roll: -0.4 with cooldown 1 gives the
            // first roll after 1.4 s.
            _time = -Random.value;
        }

        [UsedImplicitly]
        void OnEnable()
        {
            RegisterUpdate();
        }

        [UsedImplicitly]
        void OnDisable()
        {
            UnregisterUpdate();
        }

        public override void OnUpdate()
        {
            if (_fish != null && !_fish.IsActive())
                return;

            _time += Time.deltaTime;
            if (_time < _cooldownTime)
                return;
            _time = 0;

            var rand = RealRandom.NextDouble();
            if (rand < _multiplyChance)
            {
                // The count rises before the check, so with _multiplyTimes 1 the second success
                // unregisters yet still spawns; re-enabling registers again through OnEnable.
                _multipliedTimes++;
                if (_multipliedTimes > _multiplyTimes)
                    UnregisterUpdate();

                var newInstance = _spawner.SpawnPrefab();
                // A null spawn ends the tick, with the success already counted.
                if (newInstance == null)
                    return;
                var tf = newInstance.transform;

                tf.SetParent(transform.parent);
                tf.position = transform.position;

                var fishAI = newInstance.GetComponent<FishAIView>();
                if (fishAI != null)
                {
                    fishAI.Model.IsSecondarySpecies = true;
                    fishAI.Model.Ignore = true;
                }

                var myRigidbody = GetComponent<Rigidbody>();
                var otherRigibody = newInstance.GetComponent<Rigidbody>();
                // Both impulses use the copy's own forward axis, pushing the copy forward and this
                // object backward by the same amount.
                var separationLine = tf.forward * _separationForce;
                myRigidbody.AddForce(-separationLine, ForceMode.Impulse);
                otherRigibody.AddForce(separationLine, ForceMode.Impulse);

                ParticleSpawner.Instance.RequestParticle( _multiplyParticles , tf.position , null );
            }
        }
    }
}
