/*
 * Deactivates its pooled effect once none of its particle systems is alive, checking at a fixed
 * interval while the effect is active and the game is unpaused.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Particles
{
    public class PoolOnStop : MonoListener
    {
        [SerializeField]
        private float _checkTimeRate = 0.5f;
        
        private float _timer;
        private ParticlePoolObject _particlePoolObject;

        [UsedImplicitly]
        private void Awake()
        {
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
            // With a rate of 0.5 the check runs about twice per second, and the timer restarts at
            // zero after each check.
            if (_timer < _checkTimeRate)
                return;

            _timer = 0;

            bool anyActive = false;
            ParticleSystem[] particleSystems = _particlePoolObject.ParticleSys;
            for (int i = particleSystems.Length - 1; i >= 0; i--)
            {
                // IsAlive(false) ignores child systems, but ParticleSys already lists those
                // separately; an empty array leads to deactivation on the first check.
                if (!particleSystems[i].IsAlive(false))
                    continue;

                anyActive = true;
                break;
            }

            if (!anyActive)
                _particlePoolObject.Deactivate();
        }
    }
}
