/*
 * Drone that retreats at low health toward the queued friend in the TRAVEL_TO_ENFORCER state. In
 * that state, DronePersona's ProcessAttack leaves the course alone.
 */
using System.Linq;
using Evdarel.Helpers;

namespace Evdarel.AI.Personas
{
    public class SecurityDronePersona : DronePersona
    {
        private bool hasFled;

        public SecurityDronePersona()
        {
        }

        public override void LowHealth()
        {
            if (hasFled)
            {
                return;
            }

            if (FriendQueue.Count <= 0 || FriendQueue.SingleOrDefault() == null)
            {
                // This calls DoStandardBehaviour directly rather than FailedOrder, which in the
                // ATTACKING state would pursue again. droneState is left unchanged here.
                DoStandardBehaviour();
                return;
            }

            TravelTarget = new VecOrTrans(FriendQueue.SingleOrDefault().myTransform);
            SwitchDroneState(DroneState.TRAVEL_TO_ENFORCER);
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }
    }
}
