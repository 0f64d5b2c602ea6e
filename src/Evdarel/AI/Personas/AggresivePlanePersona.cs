/*
 * Plane persona that engages on sight: spotting an enemy queues it and switches to pursuing and
 * attacking, straying from home sends it back while scouting, and otherwise it roams and scouts.
 */
namespace Evdarel.AI.Personas
{
    public class AggresivePlanePersona : GenericPlanePersona
    {
        public AggresivePlanePersona()
        {

        }

        /// <summary>
        /// AddEnemy may reject the contact, but the pursue and attack events are raised either way.
        /// </summary>
        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            
            OnPersonaMove(PersonaMoveActions.PURSUING);
            OnPersonaAction(PersonaAttackActions.ATTACKING);
        }

        public override void TooFarFromHome()
        {
            TravelTarget = HomePosition;
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }
    }
}
