/*
 * Base strategy for how a ramming boid attacks; BoidRammerView creates it and binds it through
 * Setup, which must run before any other call. Subclasses supply AttackUpdate and FixedUpdate. The
 * shared trigger handling bumps and damages on contact with the player plane and records the
 * outcome in collisionIsPlayer for subclasses to read.
 */
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    public abstract class BoidRamBehavior : IBoidRamBehavior
    {
        protected BoidRammerView View;

        protected BoidRammerModel Model;

        protected GameObject self;

        public abstract void AttackUpdate();

        public abstract void FixedUpdate();

        protected bool collisionIsPlayer;

        /// <summary>
        /// On hitting an IPlayerPlane, spawns a bump particle, pushes this boid away from the plane
        /// by bumpStrength and makes each side take ramDamage from the other. Both objects need
        /// ISkyActorView, and this one needs a Rigidbody.
        /// </summary>
        public virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent(typeof(IPlayerPlane)) != null)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpAirplane, self.transform.position);
                self.GetComponent<Rigidbody>().AddForce((self.transform.position - other.transform.position).normalized * Model.bumpStrength);
                self.GetComponent<ISkyActorView>().GotAttackedBy(other.GetComponent<ISkyActorView>(), Model.ramDamage);
                other.GetComponent<ISkyActorView>().GotAttackedBy(self.GetComponent<ISkyActorView>(), Model.ramDamage);
                collisionIsPlayer = true;
            }
            else
            {
                collisionIsPlayer = false;
            }
        }

        protected virtual void OnSetup()
        {
        }

        public void Setup(BoidRammerView view, BoidRammerModel model, GameObject self)
        {
            View = view;
            Model = model;
            this.self = self;

            OnSetup();
        }
    }
}
