/*
 * Stationary zeppelin persona: it idles while scouting. Each hit queues the attacker, raises the
 * stage-changed event and then switches to attacking without moving.
 */
namespace Evdarel.AI.Personas
{
    public class ZeppelinPersona : Persona
    {
        public ZeppelinPersona() : base()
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

        /// <summary>
        /// Takes the attacker and the damage but uses neither. Each processed hit fires ChangeStage
        /// once, before the attack events.
        /// </summary>
        private void CountAttacks(ISkyActorView attacker, float damage)
        {
            ChangeStage();
        }
    }
}
