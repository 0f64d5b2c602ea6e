/*
 * Passive plane persona: enemies it spots are only queued, with no change of action, and attacks
 * on it are ignored entirely.
 */
namespace Evdarel.AI.Personas
{
    public class FisherPlanePersona : GenericPlanePersona
    {
        public FisherPlanePersona()
        {
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
        }
    }
}
