/*
 * Drone behaviour runs on a small state machine layered over the persona events. Spotting an enemy
 * or being hit calls GoToPursue, which aims travel at the queued enemy's transform and enters
 * TRAVEL_TO_ATTACK. Reaching that target switches to ATTACKING in turret mode. A failed order
 * while ATTACKING starts the pursuit again, and any other failure returns the drone to roaming and
 * scouting.
 */
using System.Linq;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel.AI.Personas
{
    public class DronePersona : Persona
    {
        public enum DroneState
        {
            NONE,
            TRAVEL_TO_ATTACK,
            ATTACKING,
            TRAVEL_TO_ENFORCER
        }

        /// <summary>
        /// This field is public, and GoToPursue also writes it directly instead of going through
        /// SwitchDroneState.
        /// </summary>
        public DroneState droneState;

        public DronePersona()
        {
        }

        protected void SwitchDroneState(DroneState newState)
        {
            droneState = newState;
        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);

            GoToPursue();
        }

        public override void TooFarFromHome()
        {
            TravelTarget = HomePosition;
            SwitchDroneState(DroneState.NONE);
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        /// <summary>
        /// Only an arrival during TRAVEL_TO_ATTACK starts an attack. An arrival in any other state,
        /// including TRAVEL_TO_ENFORCER, falls back to roaming and scouting.
        /// </summary>
        public override void TravelTargetReached()
        {
            switch (droneState)
            {
                case DroneState.TRAVEL_TO_ATTACK:
                    SwitchDroneState(DroneState.ATTACKING);
                    OnPersonaMove(PersonaMoveActions.TURRET_MODE);
                    OnPersonaAction(PersonaAttackActions.ATTACKING);
                    break;
                default:
                    DoStandardBehaviour();
                    break;
            }
        }

        /// <summary>
        /// If the order fails while ATTACKING, the drone chases the enemy again; in any other state
        /// it returns to standard behaviour.
        /// </summary>
        public override void FailedOrder()
        {
            switch (droneState)
            {
                case DroneState.ATTACKING:
                    GoToPursue();
                    break;
                default:
                    DoStandardBehaviour();
                    break;
            }
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);

            // TRAVEL_TO_ENFORCER matches no case, so a hit taken while heading to a friend leaves
            // the course unchanged.
            switch (droneState)
            {
                case DroneState.TRAVEL_TO_ATTACK:
                    GoToPursue();
                    break;
                case DroneState.NONE:
                case DroneState.ATTACKING:
                    GoToPursue();
                    break;
            }
        }

        public void GoToPursue()
        {
            // SingleOrDefault gives null on an empty queue, so with no enemy queued the drone
            // keeps its current actions.
            if (EnemyQueue.SingleOrDefault() == null)
            {
                return;
            }

            // When the enemy's transform is gone, ATTACKING is first downgraded to
            // TRAVEL_TO_ATTACK so that FailedOrder takes its default branch. Otherwise FailedOrder
            // would call GoToPursue again and recurse without end.
            if (EnemyQueue.SingleOrDefault() != null && EnemyQueue.SingleOrDefault().myTransform == null)
            {
                if (droneState == DroneState.ATTACKING)
                    droneState = DroneState.TRAVEL_TO_ATTACK;
                FailedOrder();
                return;
            }
            TravelTarget = new VecOrTrans(EnemyQueue.SingleOrDefault().myTransform);
            SwitchDroneState(DroneState.TRAVEL_TO_ATTACK);
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }
    }
}
