/*
 * Drone plane view that attacks only within attackRange and parks in TURRET_MODE by setting its
 * speed to zero. For any other movement it restores its original speed. When the target is gone or
 * out of range, it drops the attack and reports FailedOrder to the persona. On death it spawns the
 * selected explosion particles before the base cleanup.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class DroneAIModel : PlaneAIModel
    {
        [Header("Attack Range")] public float attackRange;
    }

    public class DroneAIView : PlaneAIView<DroneAIModel, DroneAIController>
    {
        public bool hasexplosion = true;
        public bool hashugeexplosion = false;

        /// <summary>
        /// Speed captured in Awake. TURRET_MODE overwrites Model.speed with 0, so this copy is the
        /// value restored afterwards.
        /// </summary>
        private float storedOriginalSpeed;

        public override void Awake()
        {
            base.Awake();
            storedOriginalSpeed = Model.speed;
            detachableManager.Setup(this);
        }

        public override void AttackTarget()
        {
            if (!enabled)
            {
                return;
            }

            if (!Model.ActionTarget.Equals(null))
            {
                // Comparing squared distances avoids a square root. With attackRange 10 the limit
                // is 100, so a target 12 units away (144) fails the order.
                if ((Model.ActionTarget.myTransform.position - transform.position).sqrMagnitude > Mathf.Pow(Model.attackRange, 2))
                {
                    ReleaseAttack();
                    CurrentPersona.FailedOrder();
                    return;
                }
            }
            else
            {
                ReleaseAttack();
                CurrentPersona.FailedOrder();
                return;
            }

            base.AttackTarget();
        }

        public override void RemoveWeapon(IWeaponView wpn)
        {
            // Only removes the weapon from the Weapons list, without calling the base
            // implementation.
            Weapons.Remove(wpn);
        }
        
        public override void OnDeath()
        {
            if (hasexplosion)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position, null);
            }
            // Both flags can be set, in which case both effects spawn.
            if (hashugeexplosion)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position, null);
            }

            base.OnDeath();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ReleaseAttack();
        }

        public override void ProcessPersonaAction()
        {
            if (!enabled)
            {
                return;
            }

            base.ProcessPersonaAction();

            switch (Model.currentPersonaMovement)
            {
                case Persona.PersonaMoveActions.TURRET_MODE:
                    Model.speed = 0;
                    break;
                default:
                    Model.speed = storedOriginalSpeed;
                    break;
            }
        }
    }

    public class DroneAIController : PlaneAIController<DroneAIModel>
    {
    }
}
