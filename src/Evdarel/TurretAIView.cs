/*
 * A turret-style plane that attacks only while its target is within attackRange. It exposes dock
 * and occupancy data so scout towers can use it as a health station, and it spawns the enabled
 * explosions on death. Its speed drops to zero whenever its persona is in turret mode.
 */
using Evdarel.AI.Personas;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel {
//Waits until target is in range to attack.
public class TurretAIView : PlaneAIView<TurretAIModel, TurretAIController> {

        public bool IsOccupied { get => Model.IsOccupied; set => Model.IsOccupied = value; }

        public Transform AirplaneDock => Model.AirplaneDock;
        public bool IsHealthTower => Model.IsHealthTower;

        public bool hasexplosion = true;
        public bool hashugeexplosion = false;

        float storedOriginalSpeed;
        public override void Awake()
        {
            base.Awake();

            // Read after base.Awake; turret mode restores this value when it ends.
            storedOriginalSpeed = Model.speed;
        }
        public override void AttackTarget ()
		{
			//We are only allowed to attack if we are in range
			if (!ReferenceEquals(Model.ActionTarget, null)) { //If there is even a target
				
				Vector3 targetPosition = Model.ActionTarget.myTransform.position;
				// Comparing squared distances avoids a square root: a range of 50 is checked
				// against 2500.
				float dist = (targetPosition - transform.position).sqrMagnitude;
				if (dist > Mathf.Pow(Model.attackRange, 2))
                {
                    // With the target out of range or missing, triggers are released and the
                    // persona is told the order failed, instead of firing.
                    ReleaseAttack();
                    if(CurrentPersona != null)
                        CurrentPersona.FailedOrder();
                    return;
                }
			}
            else
            {
                ReleaseAttack();
                if(CurrentPersona != null)
                    CurrentPersona.FailedOrder();
                return;
            }

            base.AttackTarget();
        }

        public override void RemoveWeapon(IWeaponView wpn)
        {
            Weapons.Remove(wpn);
        }

        public override void OnDeath() {
		if (hasexplosion)
			ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);
		if (hashugeexplosion)
			ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position);
		base.OnDeath();
		}

        //Set speed to 0 while in turret mode
        public override void ProcessPersonaAction()
        {
            // Speed is set after the base has chosen the movement, so turret mode holds it at 0
            // and any other movement restores the saved speed.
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
}
