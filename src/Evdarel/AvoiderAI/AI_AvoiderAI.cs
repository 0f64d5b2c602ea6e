/*
 * Plane AI that, while pursuing, keeps out of the target's line of fire. Each update it checks the
 * target's primary weapons. If one points at this plane within PlayerThreatAngle, the plane steers
 * sideways off that weapon's heading; otherwise it holds a point AvoidDistance beyond the target
 * on its own side. The chosen point goes to pathfinding at the aggro repath rate.
 */
using UnityEngine;
using System.Linq;

namespace Evdarel.AvoiderAI
{
    [System.Serializable]
    public class AvoiderAIModel : PlaneAIModel
    {
        /// <summary>
        /// Angle in degrees between a weapon's forward direction and the target-to-plane direction
        /// below which that weapon counts as a threat.
        /// </summary>
        [Header("Avoider")]
        public float PlayerThreatAngle = 30f;
        /// <summary>
        /// Distance used both for the sideways dodge and for the hold-off point.
        /// </summary>
        public float AvoidDistance = 40f;
    }

    public class AvoiderAIView : GenericPlaneAIViewInverseProxy<AvoiderAIModel, AvoiderAIController>
    {
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (Model.currentPersonaMovement != AI.Personas.Persona.PersonaMoveActions.PURSUING || Model.ActionTarget == null)
                return;

            Vector3 targetPos = Model.ActionTarget.myTransform.position;
            // Points from the target toward this plane, so a weapon aimed at the plane gives an
            // angle near 0.
            Vector3 aimVec = (transform.position - targetPos).normalized;

            IWeaponView[] weapons = Model.ActionTarget.myTransform.GetComponentsInChildren<IWeaponView>().Where(w => w.WeaponSlot == WeaponModel.WeaponSlot.PRIMARY).ToArray();
            int currentThreatIndex = -1;
            // Starts above 180, the largest result Vector3.Angle can give, so the first weapon
            // under the threshold always replaces it.
            float lowestAngle = 360;
            for (int i = 0; i < weapons.Length; i++)
            {
                IWeaponView weapon = weapons[i];
                float angle = Vector3.Angle(weapon.Transform.forward, aimVec);
                if (angle < Model.PlayerThreatAngle)
                {
                    if (angle < lowestAngle)
                    {
                        currentThreatIndex = i;
                        lowestAngle = angle;
                    }
                }
            }

            if (currentThreatIndex >= 0)
            {
                Vector3 threat = weapons[currentThreatIndex].Transform.forward;
                // y is kept, so only the horizontal part of the heading is turned. For a threat of
                // (0,0,1), right is (1,0,0) and left is (-1,0,0).
                Vector3 threatRight = new Vector3(threat.z, threat.y, -threat.x); // Rotate 90°
                Vector3 threatLeft = new Vector3(-threat.z, threat.y, threat.x); // Rotate -90°

                float angleRight = Vector3.Angle(transform.forward, threatRight);
                float angleLeft =  Vector3.Angle(transform.forward, threatLeft);

                // Picks the side farther from the current heading. Facing (1,0,0) gives angleRight
                // 0 and angleLeft 180, so threatLeft (-1,0,0) is used.
                threat = angleRight < angleLeft ? threatLeft : threatRight;

                targetPos = transform.position + (threat * Model.AvoidDistance);
                Debug.DrawLine(transform.position, targetPos, Color.magenta);

            }
            else
            {
                // With no threat, this gives a point AvoidDistance from the target along aimVec,
                // on this plane's side of the target.
                targetPos += aimVec * Model.AvoidDistance;
            }

            StartPathfinding(new Helpers.VecOrTrans(targetPos), Model.aggroRepathRate);

        }

    }

    public class AvoiderAIController : PlaneAIController<AvoiderAIModel>
    {
        
    }
}
