/*
 * Plane persona that roams while scouting and returns home when it strays. When it spots an enemy
 * it queues it and pursues it.
 */
using UnityEngine;

namespace Evdarel.AI.Personas
{
    public class KamikazePlanePersona : GenericPlanePersona
    {
        public KamikazePlanePersona()
        {

        }

        public override void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        /// <summary>
        /// The base call already raises PURSUING and ATTACKING, so this raises PURSUING a second
        /// time.
        /// </summary>
        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);
            OnPersonaMove(PersonaMoveActions.PURSUING);
        }

        public override void TooFarFromHome()
        {
            TravelTarget = HomePosition;
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            // Only the move action changes; the attack action keeps its previous value, which is
            // SCOUTING under standard behaviour.
            OnPersonaMove(PersonaMoveActions.PURSUING);
        }
    }
}
