/*
 * Creature persona that never fights: it roams while scouting. Spotting an actor or being hit by
 * one queues that actor and switches to fleeing, while the attack action stays SCOUTING.
 */
namespace Evdarel.AI.Personas
{
    public class SmallFishPersona : Persona
    {
        public SmallFishPersona()
        {
        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        /// <summary>
        /// GotAttackedBy reaches this after AddEnemy, so the flight starts even when the attacker
        /// was not queued.
        /// </summary>
        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);
            OnPersonaMove(PersonaMoveActions.FLEEING);            
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            OnPersonaMove(PersonaMoveActions.FLEEING);            
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        /// <summary>
        /// Unlike the base version, roaming here keeps SCOUTING instead of IDLE.
        /// </summary>
        public override void RequestRoaming()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }
    }
}
