/*
 * Plane persona that ignores attacks: GotAttackedBy neither queues the attacker nor changes its
 * actions.
 */
namespace Evdarel.AI.Personas
{
    public class NeutralPlanePersona : GenericPlanePersona
    {
        public NeutralPlanePersona()
        {
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
        }
    }
}
