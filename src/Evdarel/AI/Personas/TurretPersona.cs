/*
 * Stationary turret persona: its movement is always IDLE. It scouts by default and switches to
 * attacking when it spots an actor or is hit by one. It is the only persona here that sets
 * PersonaType.
 */
using UnityEngine;

namespace Evdarel.AI.Personas
{
    public class TurretPersona : Persona
    {
        public TurretPersona()
        {
            PersonaType = PersonaTypes.TurretPersona;
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            // Persona.ProcessAttack is empty, so this call only keeps the hook chain intact.
            base.ProcessAttack(attacker, damage);
            OnPersonaMove(PersonaMoveActions.IDLE);            
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.IDLE);            
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            OnPersonaMove(PersonaMoveActions.IDLE);            
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }
    }
}
