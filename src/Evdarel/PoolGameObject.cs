/*
 * Switches a pooled object off and on mostly by toggling its parts rather than the whole
 * GameObject. Awake caches the hierarchy's particle systems, audio sources, colliders, renderers,
 * remaining MonoBehaviours, the first Rigidbody and IPoolComponent parts. Activate and Deactivate
 * walk those caches, flip Active and then raise OnActivate or OnDeactivate, which pools subscribe
 * to for counting. Awake must run before either call, since both rely on the caches.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Pool object controller.
    /// If the game object get stored within a pool the components can be deactivated, rather then the whole game objects.
    /// </summary>
    public class PoolGameObject : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this to true, so the first Deactivate a pool makes right after instantiating
        /// actually runs; only Activate and Deactivate change it afterwards.
        /// </summary>
        public bool Active
        {
            get;
            protected set;
        }

        private ParticleSystem[] _particleSystems;
        private AudioSource[] _audioSources;
        private Collider[] _colliders;
        private Renderer[] _renderers;
        private MonoBehaviour[] _behaviours;
        private Rigidbody _rigidbody;
        private IPoolComponent[] _poolComponents;

        public event Action<PoolGameObject> OnActivate;
        public event Action<PoolGameObject> OnDeactivate;

        /// <summary>
        /// Awake compares each behaviour's exact runtime type against this list, so subclasses of
        /// these types are not filtered out.
        /// </summary>
        private static readonly Type[] ExcludeTypes = new []
        {
            typeof(ParticleSystem), typeof(AudioSource),
            typeof(Renderer), typeof(Rigidbody), typeof(Collider)
        };

        [UsedImplicitly]
        private void Awake()
        {
            Active = true;
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
            _audioSources = GetComponentsInChildren<AudioSource>();
            _colliders = GetComponentsInChildren<Collider>();
            // Only the first Rigidbody found is kept, and Activate and Deactivate switch that
            // Rigidbody's whole GameObject, so the hierarchy needs one.
            _rigidbody = GetComponentInChildren<Rigidbody>();
            _renderers = GetComponentsInChildren<Renderer>();
            // GetComponentsInChildren includes this component itself, so Deactivate also disables
            // this PoolGameObject; Activate can still be called on it from outside.
            _behaviours = GetComponentsInChildren<MonoBehaviour>()
                .Where(b => !ExcludeTypes.Contains(b.GetType())).ToArray();
            _poolComponents = GetComponentsInChildren<IPoolComponent>();
        }

        public void Activate()
        {
            // The guard makes repeated calls no-ops, so OnActivate fires once per real state
            // change and pool counters stay balanced.
            if (Active)
            {
                return;
            }

            Active = true;
            _rigidbody.gameObject.SetActive(true);
            
            int count = _particleSystems.Length;
            for (int i = 0; i < count; i++)
            {
                _particleSystems[i].Play();
            }

            count = _audioSources.Length;
            for (int i = 0; i < count; i++)
            {
                _audioSources[i].Play();
            }

            count = _renderers.Length;
            for (int i = 0; i < count; i++)
            {
                _renderers[i].enabled = true;
            }

            count = _colliders.Length;
            for (int i = 0; i < count; i++)
            {
                _colliders[i].enabled = true;
            }

            count = _behaviours.Length;
            for (int i = 0; i < count; i++)
            {
                _behaviours[i].enabled = true;
            }
            
            count = _poolComponents.Length;
            for (int i = 0; i < count; i++)
            {
                _poolComponents[i].Activate(this);
            }

            // Raised only after every cached part has been switched back on.
            OnActivate?.Invoke(this);
        }

        public void Deactivate()
        {
            // Skipping when already inactive keeps OnDeactivate from firing twice, which would
            // decrement a pool's active count twice.
            if (!Active)
            {
                return;
            }

            Active = false;
            _rigidbody.gameObject.SetActive(false);

            int count = _particleSystems.Length;
            for (int i = 0; i < count; i++)
            {
                _particleSystems[i].Stop();
            }

            count = _audioSources.Length;
            for (int i = 0; i < count; i++)
            {
                _audioSources[i].Stop();
            }

            count = _renderers.Length;
            for (int i = 0; i < count; i++)
            {
                _renderers[i].enabled = false;
            }

            count = _colliders.Length;
            for (int i = 0; i < count; i++)
            {
                _colliders[i].enabled = false;
            }

            count = _behaviours.Length;
            for (int i = 0; i < count; i++)
            {
                _behaviours[i].enabled = false;
            }

            count = _poolComponents.Length;
            for (int i = 0; i < count; i++)
            {
                _poolComponents[i].Deactivate(this);
            }

            // ObjectPoolView subscribes PoolObject here, so each real deactivation lowers that
            // pool's active count by exactly one.
            OnDeactivate?.Invoke(this);
        }
    }
}
