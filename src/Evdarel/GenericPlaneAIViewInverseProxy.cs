/*
 * Base for the plane views here that spawns explosion particles at the plane's position on death,
 * before the base death handling runs.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    public class GenericPlaneAIViewInverseProxy<M, C> : PlaneAIView<M, C> where M : PlaneAIModel where C : PlaneAIController<M>, new()
    {
        /// <summary>
        /// Both flags can be set at once. Then both effects spawn, the regular explosion first.
        /// </summary>
        public bool hashugeexplosion;
        public bool hasexplosion = true;

        public override void OnDeath()
        {
            if (hasexplosion)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position, null);
            }

            if (hashugeexplosion)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position, null);
            }

            base.OnDeath();
        }
    }
}
