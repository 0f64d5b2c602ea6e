/*
 * Aggressive plane that flees when it spots an enemy. At low health it heads for the queued
 * friend's transform; with no friend queued it falls back to FailedOrder, which roams and scouts.
 */
using System.Linq;
using Evdarel.Helpers;

namespace Evdarel.AI.Personas
{
    public class ScoutFleePersona : AggresivePlanePersona
    {
        private bool hasFled;

        public ScoutFleePersona()
        {
        }

        public override void LowHealth()
        {
            if (hasFled)
            {
                return;
            }

            // Either an empty queue or a null entry counts as having no friend to flee to.
            if (FriendQueue.Count <= 0 || FriendQueue.SingleOrDefault() == null)
            {
                FailedOrder();
                return;
            }

            TravelTarget = new VecOrTrans(FriendQueue.SingleOrDefault().myTransform);
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public override void ScoutedAnEnemy(ISkyActorView enemy)
        {
            AddEnemy(enemy);
            
            // Only the movement changes; the attack action set earlier stays as it was.
            OnPersonaMove(PersonaMoveActions.FLEEING);
        }
    }
}
