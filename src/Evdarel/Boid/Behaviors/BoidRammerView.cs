/*
 * Attack view for a boid that rams the player, handing the attack to an IBoidRamBehavior strategy
 * picked from the model in Start. Engage and Disengage, registered with the base view, pause and
 * resume the swim and random-rotation behaviours during an attack. SwimAwayAfterRam also switches
 * swimming back on through the internal swim field.
 */
using Evdarel.Boid.Behaviors.SecondaryFishes;
using Evdarel.Interfaces;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [RequireComponent(typeof(Rigidbody))]
    public class BoidRammerView : BoidAttackView<BoidRammerModel, BoidRammerController>, ICannotCollect
    {
        private IBoidRamBehavior ramBehavior;

        internal BoidSwimView swim;

        internal BoidRandomRotationView rndRot;

        protected override void Start()
        {
            base.Start();

            // A ramBehavior value missing from ramBehaviorMapper throws KeyNotFoundException here;
            // Setup must follow before the strategy is used.
            ramBehavior = (IBoidRamBehavior)System.Activator.CreateInstance(Model.ramBehaviorMapper[Model.ramBehavior]);

            ramBehavior.Setup(this, Model, gameObject);

            registerEngage(Engage);
            registerDisengage(Disengage);

            registerBoidFixedUpdate();

            swim = GetComponent<BoidSwimView>();
            rndRot = GetComponent<BoidRandomRotationView>();
        }

        protected virtual void OnDrawGizmos()
        {
            if (Model.visualize)
            {
                if (Model.isAttacking)
                {
                    Gizmos.color = Color.red;

                    Gizmos.DrawWireSphere(Model.player.position, 10f);
                }
            }
        }

        /// <summary>
        /// The strategy's steering only runs while the model reports an attack in progress.
        /// </summary>
        public override void OnBoidFixedUpdate()
        {
            base.OnBoidFixedUpdate();

            if (!Model.isAttacking)
            {
                return;
            }

            ramBehavior.FixedUpdate();
        }

        protected override void Attack()
        {
            ramBehavior.AttackUpdate();
        }

        /// <summary>
        /// Trigger contacts are passed to the strategy, which applies the bump and the damage.
        /// </summary>
        protected virtual void OnTriggerEnter(Collider other)
        {
            ramBehavior.OnTriggerEnter(other);
        }

        void Engage()
        {
            if (swim != null)
            {
                swim.Model.active = false;
            }

            if (rndRot != null)
            {
                rndRot.Model.active = false;
            }
        }

        void Disengage()
        {
            if (swim != null)
            {
                swim.Model.active = true;
            }

            if (rndRot != null)
            {
                rndRot.Model.active = true;
            }
        }
    }
}
