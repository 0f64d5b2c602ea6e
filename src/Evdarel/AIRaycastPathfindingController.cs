using UnityEngine;

namespace Evdarel
{
    public class AIRaycastPathfindingController : BaseController<AIRaycastPathfindingModel>
    {
        #region controller

        /// <summary>
        /// Checks if the the distance to the target is usable found
        /// </summary>
        /// <param name="currentPos">Transform.position of Model | should be on small updates (create additional variable)</param>
        public bool CheckEndOfPath(Vector3 currentPos)
        {
            var sqrRange = (Model.TargetPos.Position - currentPos).sqrMagnitude;
            bool targetGotReached = ((sqrRange <= 5f /*_toReachDistance*/) ? true : false);
            return targetGotReached;
        }
        public void SetAnimationLock(bool newLock)
        {
            Model.AnimLock = newLock;
        }

        /// <summary>
        /// Controlls the rotation
        /// </summary>
        public Quaternion TargetRotation(Vector3 currentPos, Quaternion currentRot)
        {
            //calculates the direction to the target
            Vector3 toTarget = Model.TempTargetPos - currentPos;
            // Flattened so only the yaw follows the target. If the target sits straight above or
            // below, the vector becomes zero and LookRotation gets no direction.
            toTarget.y = 0;
            toTarget.Normalize();

            //rotation to the target direction
            Quaternion toTargetRot = Quaternion.LookRotation(toTarget);
            //Euler angles to target direction rotation
            Vector3 eToTarget = toTargetRot.eulerAngles;

            //current Euler angles
            var eulerAngles = currentRot.eulerAngles;

            //maintaining current rotation and adjusting y rotation to face target
            Vector3 targetRotation = new Vector3(eulerAngles.x, eToTarget.y, currentRot.eulerAngles.z);
            //rotating towards the rotation needed to face the target (rotation value is capped at maxTurnAngle)
            return Quaternion.RotateTowards(currentRot, Quaternion.Euler(targetRotation), Model.maxTurnAngle);
        }

        #endregion
    }
}
