using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Boid.Behaviors.SecondaryFishes
{
    /// <summary>
    /// Detach particle effects from a fish before it dies.
    /// </summary>
    public class DetachParticlesOnDeath : MonoBehaviour
    {
        [SerializeField] private float _destroyAfterTime = 5f;

        [UsedImplicitly]
        private void Awake()
        {
            // Requires an ISkyActorView on this object or a parent; Awake throws otherwise.
            GetComponentInParent<ISkyActorView>().OnBeingDestroyed += Destroyed;
        }

        private void Destroyed(object sender, EventArgs<ISkyActorView> e)
        {
            // Move particle effects to World space
            transform.SetParent(null);
            // The object is unparented first so it outlives the fish; it is destroyed after
            // _destroyAfterTime seconds.
            Destroy(gameObject, _destroyAfterTime);

            var particles = GetComponentInChildren<ParticleSystem>();
            if (particles == null) return;

            // Emission stops but live particles are allowed to finish playing.
            particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
    }
}
