/*
 * Generic plane persona whose ProcessAttack raises the ATTACKING action a second time, after the
 * base has already set it.
 */
namespace Evdarel.AI.Personas
{
    public class SingleShotPlanePersona : GenericPlanePersona
    {
        public SingleShotPlanePersona()
        {
        }

        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }
    }
}
