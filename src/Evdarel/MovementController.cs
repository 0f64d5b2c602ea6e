/*
 * Turns view input and dive setup into values on the shared MovementModel and applies no forces
 * itself. SetupDiving switches to DIVE, which also swaps the collider's physic material, and
 * stores the end point, the allowed radius and the unit direction from the current position to the
 * end. Stick input becomes unit planar vectors for dive and crash steering, or a yaw angle in
 * degrees for standard steering.
 */
namespace Evdarel
{
    using UnityEngine;

    public class MovementController : BaseController<MovementModel>
    {
        public void SetupDiving(DiveManagerModel.DiveMode diveMode, Vector3 endPos, float distToCenter, Vector3 currentPos) 
        {
            this.SetMovementType(MovementModel.MovementType.DIVE);
            this.Model.DivingMode = diveMode;
            this.Model.DivingEndPos = endPos;
            this.Model.DiveDistToCenter = distToCenter;
            // If endPos equals currentPos the difference is zero, and normalized then returns a
            // zero vector.
            Vector3 dist = endPos - currentPos;
            this.Model.DivingDirection = dist.normalized;
            this.Model.DiveCurrentRot = Quaternion.LookRotation(this.Model.DivingDirection);
            // Clears any steering left over from an earlier dive until the next stick input
            // arrives.
            this.Model.DiveTargetPos = Vector3.zero;
            this.Model.CanMove = true;
        }

        public void CalculateDiveTargetPos(Vector2 input)
        {
            Vector3 v = new Vector3(input.x, input.y, 0);
            // Normalizing drops the stick's magnitude, so any tilt steers at full strength; a zero
            // stick stays zero.
            this.Model.DiveTargetPos = v.normalized;
            
        }

        public void SetCrashSteering(Vector2 input)
        {
            Vector3 v = new Vector3(input.x, input.y, 0);
            this.Model.CrashDir = v.normalized;
        }

        public void CalculateRotationAbsolute(float horizontal, float vertical)
        {
            // Angle measured from the stick's up axis toward its right, converted to degrees:
            // (0,1) gives 0, (1,0) gives 90, (0,-1) gives 180.
            this.Model.TargetYRotation = Mathf.Atan2(horizontal, vertical) * 57.29578f;
        }

        public void SetMovementAbility(bool newAbility)
        {
            this.Model.CanMove = newAbility;
        }

        public void SetMovementType(MovementModel.MovementType type)
        {
            this.Model.MyMovementType = type;
            // DIVE uses DivingPhysics; NONE and STANDARD both fall back to the material captured
            // at startup.
            this.Model.CollisionShape.sharedMaterial = type != MovementModel.MovementType.DIVE ? this.Model.StandardPhysics : this.Model.DivingPhysics;
        }

        public void SetAnimationLock(bool newLock)
        {
            this.Model.AnimLock = newLock;
        }
    }
}
