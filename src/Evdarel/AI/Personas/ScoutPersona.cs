/*
 * Aggressive plane that, at low health, travels to the queued friend's transform with attacks
 * idle. With no friend queued it falls back to FailedOrder, which roams and scouts.
 */
using System.Linq;
using Evdarel.Helpers;

namespace Evdarel.AI.Personas
{
    public class ScoutPersona : AggresivePlanePersona
    {
        private bool hasFled;

        public ScoutPersona()
        {
        }

        public override void LowHealth()
        {
            // hasFled starts as false and gates the retreat.
            if (hasFled)
            {
                return;
            }

            if (FriendQueue.Count <= 0 || FriendQueue.SingleOrDefault() == null)
            {
                FailedOrder();
                return;
            }

            TravelTarget = new VecOrTrans(FriendQueue.SingleOrDefault().myTransform);
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }
    }
}
