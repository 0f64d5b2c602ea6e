/*
 * Base for plane personas: any hit queues the attacker and switches to pursuing and attacking.
 * Subclasses reuse this response through base.ProcessAttack.
 */
namespace Evdarel.AI.Personas
{
    public class GenericPlanePersona : Persona
    {
        public GenericPlanePersona()
        {
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            // ProcessAttack below still runs when AddEnemy rejects the attacker.
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);
            OnPersonaMove(PersonaMoveActions.PURSUING);
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }
    }
}
