/*
 * Moves a pooled shot straight ahead each fixed update. It explodes once its fuse timer reaches
 * explodeTime, or when its lifetime ends if explodeOnDeath is set. Collisions are ignored.
 * Destruction also requests a nuke explosion particle at the shot's position.
 */
using UnityEngine;

namespace Evdarel
{
    public sealed class AutomaticExplodeShotView : ShotView<AutomaticExplodeShotModel,
        AutomaticExplodeShotController>
    {
        public override void OnFixedUpdate()
        {
            if (GameView.Instance.Paused || !enabled)
            {
                return;
            }

            Model.LifeTimer += Time.fixedDeltaTime;
            if (Controller.CheckDeathByAge())
            {
                if (Model.explodeOnDeath)
                {
                    AoeExplode(null);
                }

                DestroyMe();
            }

            Model.timer += Time.fixedDeltaTime;
            if (Model.timer >= Model.explodeTime)
            {
                AoeExplode(null);
                DestroyMe();
            }

            // Speed is distance per fixed step, applied along local forward.
            transform.Translate(0f, 0f, Model.speed);
        }

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);
            // The fuse restarts at zero each time the object is taken from the pool.
            Model.timer = 0;
        
        }
        

        public override void DestroyMe()
        {
            // Does nothing while the component is disabled, so a particle is requested only from
            // an enabled shot.
            if (!enabled)
            {
                return;
            }

            base.DestroyMe();
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position);
        }

        public override void OnTriggerEnter(Collider other)
        {
            // only destroyed by its timer, collisions are ignored
        }
    }
}
