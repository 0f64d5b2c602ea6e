/*
 * Wraps one pooled effect object. Activate turns it on and plays its audio sources and particle
 * systems; Deactivate turns it off, stops its late update and raises OnDeactivate. Late updates
 * are registered by setting Follow to a non-null target or by calling StopEmitDeactivate. While
 * they run, the object either waits for its particles to die and then deactivates, or tracks its
 * Follow target using Offset and RotationOffset. Other components hook OnActivate and OnDeactivate
 * to run their own timers.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Particles
{
    public class ParticlePoolObject : MonoListener
    {
        [SerializeField]
        private bool _playSoundsOnActivate = true, _disableInPool;

        private Transform _transform;
        private Transform _follow;
        private bool _isFollowing;
        private AudioSource[] _audioSources;
        private bool _updateParticles;
        private Transform _myPool;
        private bool _deactivating;

        /// <summary>
        /// Returns the transform cached in Awake, and caches it here if read before Awake.
        /// </summary>
        public Transform ParticleTransform => _transform ?? (_transform = transform);

        public ParticleSystem[] ParticleSys { get; private set; }

        public Vector3 Offset { get; set; }

        public Quaternion RotationOffset { get; set; }

        /// <summary>
        /// Setting true registers the late update that drives following and stop-emit deactivation;
        /// setting false unregisters it.
        /// </summary>
        public bool UpdateParticles
        {
            get => _updateParticles;
            set
            {
                _updateParticles = value;
                if (value)
                    RegisterLateUpdate();
                else
                    UnregisterLateUpdate();
            }
        }

        public event Action OnActivate;
        public event Action OnDeactivate;

        public Transform Follow
        {
            get => _follow;
            // Any assignment, even null, marks the object as following, but only a non-null target
            // starts late updates.
            set
            {
                _follow = value;
                _isFollowing = true;
                if (value != null)
                    UpdateParticles = true;
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            _transform = transform;
            // The parent at Awake time is remembered as the pool parent that SetPoolParent returns
            // to.
            _myPool = transform.parent;
            _audioSources = GetComponentsInChildren<AudioSource>();
            RotationOffset = Quaternion.identity;
            ParticleSys = GetComponentsInChildren<ParticleSystem>();
        }

        public void Activate()
        {
            gameObject.SetActive(true);

            if (_playSoundsOnActivate)
            {
                for (int i = 0; i < _audioSources.Length; i++)
                {
                    _audioSources[i].Play();
                }
            }

            for (int i = ParticleSys.Length - 1; i >= 0; i--)
            {
                ParticleSys[i].Play();
            }

            OnActivate?.Invoke();
        }

        public void Deactivate()
        {
            // _deactivating is cleared here, so a reused object that once went through
            // StopEmitDeactivate does not keep waiting for its particles to die.
            _deactivating = false;
            gameObject.SetActive(false);
            UnregisterLateUpdate();
            OnDeactivate?.Invoke();
        }

        /// <summary>
        /// Stops new emission but lets live particles finish; the late update then deactivates the
        /// object once none remain.
        /// </summary>
        public void StopEmitDeactivate()
        {
            _deactivating = true;
            UpdateParticles = true;

            for (int i = 0; i < ParticleSys.Length; i++)
            {
                ParticleSys[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        public void SetPoolParent()
        {
            transform.SetParent(_myPool);
        }

        public override void OnLateUpdate()
        {
            // Paused frames neither move the effect nor check whether it should deactivate.
            if (GameView.Instance.Paused)
                return;
            
            if (_deactivating)
            {
                if (ParticleSys.All(p => !p.IsAlive()))
                {
                    Deactivate();
                }
                return;
            }
            
            if (_isFollowing)
            {
                // A destroyed target compares equal to null, so the effect deactivates instead of
                // staying where the target was.
                if (_follow == null)
                {
                    Deactivate();
                    return;
                }

                // A target at (5,0,0) with Offset (0,2,0) puts the effect at (5,2,0);
                // RotationOffset is applied on top of the target's rotation.
                _transform.position = _follow.position + Offset;
                _transform.rotation = RotationOffset * _follow.rotation;
            }
            else
            {
                _transform.position = Offset;
                _transform.rotation = RotationOffset;
            }
        }
    }
}
