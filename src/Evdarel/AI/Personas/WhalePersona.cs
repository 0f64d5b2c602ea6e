/*
 * Whale persona that travels peacefully until it is hit. A hit sets gotAttacked and switches to
 * pursuing. While the flag is set, spotting an enemy makes it attack; otherwise sightings leave it
 * travelling. DoStandardBehaviour, which InitPersona and FailedOrder also reach, clears the flag
 * again.
 */
namespace Evdarel.AI.Personas
{
    public class WhalePersona : Persona
    {
        private bool gotAttacked;
        
        public WhalePersona()
        {
        }

        public bool GotAttacked
        {
            get { return gotAttacked; }
        }

        public override void DoStandardBehaviour()
        {
            // Clearing the flag here means a failed order also forgives earlier attacks.
            gotAttacked = false;
            
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage)
        {
            gotAttacked = true;
            AddEnemy(attacker);
            ProcessAttack(attacker, damage);
        }

        /// <summary>
        /// Pursues without attacking. ATTACKING is raised only by the next ScoutedAnEnemy while
        /// gotAttacked is true.
        /// </summary>
        public override void ProcessAttack(ISkyActorView attacker, float damage)
        {
            base.ProcessAttack(attacker, damage);
            OnPersonaMove(PersonaMoveActions.PURSUING);
            OnPersonaAction(PersonaAttackActions.SCOUTING);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            
            if (gotAttacked)
            {
                OnPersonaMove(PersonaMoveActions.PURSUING);
                OnPersonaAction(PersonaAttackActions.ATTACKING);
                return;
            }
            
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        /// <summary>
        /// This override is empty, so straying from home triggers no return trip.
        /// </summary>
        public override void TooFarFromHome()
        {
        }

        public override void RequestRoaming()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public override void TravelTargetReached()
        {
            // Only the move changes to FLEEING; the attack action stays as it was.
            OnPersonaMove(PersonaMoveActions.FLEEING);
        }

        public override void FailedOrder()
        {
            DoStandardBehaviour();
        }
    }
}
