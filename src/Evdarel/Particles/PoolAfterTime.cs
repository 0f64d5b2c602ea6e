/*
 * Deactivates its pooled effect a fixed number of seconds after each activation, counting only
 * unpaused frames.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Particles
{
    public class PoolAfterTime : MonoListener
    {
        [SerializeField]
        private float _poolAfterTime = 12;

        private float _timer;
        private ParticlePoolObject _particlePoolObject;
        
        public float PoolTime { get => _poolAfterTime; set=> _poolAfterTime = value; }

        [UsedImplicitly]
        private void Awake()
        {
            // Needs a ParticlePoolObject on the same object; its events start and stop this timer.
            _particlePoolObject = GetComponent<ParticlePoolObject>();
            _particlePoolObject.OnActivate += Activate;
            _particlePoolObject.OnDeactivate += Deactivate;
        }

        private void Activate()
        {
            _timer = 0;
            RegisterUpdate();
        }

        private void Deactivate()
        {
            UnregisterUpdate();
        }

        public override void OnUpdate()
        {
            if (GameView.Instance.Paused)
                return;
            
            _timer += Time.deltaTime;

            // With the default of 12, the effect deactivates on the first frame past 12 seconds;
            // that raises OnDeactivate, which stops these updates.
            if (_timer > _poolAfterTime)
                _particlePoolObject.Deactivate();
        }
    }
}
