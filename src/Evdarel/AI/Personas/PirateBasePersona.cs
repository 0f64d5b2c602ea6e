/*
 * Stationary base persona: it idles in place while scouting. Every hit queues the attacker, adds
 * the damage to a running total and raises the stage-changed event. It then switches to attacking
 * without moving.
 */
namespace Evdarel.AI.Personas
{
    public class PirateBasePersona : Persona
    {
        /// <summary>
        /// Running sum of the damage from every processed attack; nothing here resets it.
        /// </summary>
        float damageTaken;

        public PirateBasePersona()
        {

        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.IDLE);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);

            CountAttacks(attacker, damage);

            OnPersonaMove(PersonaMoveActions.IDLE);            
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }

        public override void RequestRoaming()
        {
            OnPersonaMove(PersonaMoveActions.IDLE);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        void CountAttacks(ISkyActorView attacker, float damage)
        {
            damageTaken += damage;

            // ChangeStage fires before the IDLE and ATTACKING events in ProcessAttack, so stage
            // handlers still see the previous actions.
            ChangeStage();
        }
    }
}
