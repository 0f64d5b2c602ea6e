/*
 * Drives an AI actor's behaviour through its model. It promotes queued persona movement and action
 * choices to current ones and schedules the next recalculation. It marks the actor active only
 * while its own level layer matches a changed layer, and picks random roaming and flee points.
 * Hits are forwarded to the current persona while health stays above a low-health threshold. All
 * state is read and written through Model, and positions are passed in on every call.
 */
using Evdarel.AI.Personas;
using CydaNix.Util;
using UnityEngine;
using UnityEngine.AI;

namespace Evdarel
{
    public class AIController<M> : SkyActorController<M> where M : AIModel
    {
        public void UpdatePersonaActions()
        {
            // Stamping the time first sets when the persona is next reconsulted; for example, at
            // Time.time 10 with recalculationFrequency 0.5 the next pass is due at 10.5.
            Model.NextRecalculationTime = Time.time + Model.recalculationFrequency;

            if (Model.nextPersonaMovement != Model.currentPersonaMovement)
                Model.currentPersonaMovement = Model.nextPersonaMovement;

            if (Model.nextPersonaAction != Model.currentPersonaAction)
                Model.currentPersonaAction = Model.nextPersonaAction;
        }

        public void SetLayer(int layer)
        {
            Model.LevelLayer = layer;
            Model.IsReallyActive = true;
        }

        public void LayerChanged(int layer)
        {
            if (Model.LevelLayer == layer)
            {
                Model.IsReallyActive = true;
            }
            else
            {
                Model.IsReallyActive = false;
            }
        }

        public bool CheckForReturnHome(Vector3 currentPos, Vector3 homePoint)
        {
            // Comparing squared lengths avoids a square root; with aggroRadius 10 this returns
            // true once the actor is more than 10 units (100 squared) from homePoint.
            return Vector3.SqrMagnitude(currentPos - homePoint) > Mathf.Pow(Model.aggroRadius, 2);
        }

        public void CalculateRoamingTarget(Vector3 currentPos, Vector3 homePoint)
        {
            float randomAngle = RealRandom.Next(0f, 360f);
            float randomRadius = RealRandom.Next(0f, Model.roamingRadius);

            Vector3 roamingTarget = currentPos;

            // The target keeps currentPos's height and lies randomRadius from homePoint in the x/z
            // plane; Mathf.Cos and Mathf.Sin read randomAngle as radians.
            roamingTarget.x = homePoint.x + randomRadius * Mathf.Cos(randomAngle);
            roamingTarget.z = homePoint.z + randomRadius * Mathf.Sin(randomAngle);

            Model.RoamingTarget = roamingTarget;
        }

        public bool SetFleeingPos(Vector3[] dangerPoints, Vector3 currentPos)
        {
            if (dangerPoints.Length > 0)
            {
                Vector3 combFleeDir = Vector3.zero;

                foreach (Vector3 danger in dangerPoints)
                {
                    Vector3 dangerVec = currentPos - danger;
                    // Each danger adds a unit vector pointing away from it, so near and far
                    // dangers weigh the same; dangers at (10,0,0) and (0,0,10) seen from the
                    // origin sum to (-1,0,-1).
                    combFleeDir += dangerVec.normalized;
                }

                // make sure flee dir is on same plane
                combFleeDir.y = 0f;
                
                // The flattened direction is normalized and scaled by 100, so FleePos is 100 units
                // away horizontally; if the danger vectors cancel out, the normalized vector is
                // zero and FleePos equals currentPos.
                Model.FleePos = currentPos + combFleeDir.normalized * 100;
                return true;
            }
            else
            {
                // With no dangers, a persona that is currently FLEEING is told its order failed;
                // false in either branch means FleePos was left unchanged.
                if (dangerPoints.Length <= 0 &&
                    Model.currentPersonaMovement == Persona.PersonaMoveActions.FLEEING)
                {
                    Model.CurrentPersona.FailedOrder();
                    return false;
                }

                return false;
            }
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage, Rigidbody rigidbody,
            bool overrideInvulnerability = false)
        {
            base.GotAttackedBy(attacker, damage, rigidbody, overrideInvulnerability);
            // The base call applies the damage first, so Percentage already reflects this hit;
            // below lowHealthPercentage the persona is not notified.
            if (Model.healthSystem.Percentage > Model.lowHealthPercentage)
            {
                Model.CurrentPersona.GotAttackedBy(attacker, damage);
            }
        }
    }
}
