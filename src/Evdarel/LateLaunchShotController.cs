/*
 * Picks the nearest of the given transforms when no target is set and schedules the next scan. It
 * also turns a rotation toward a target by at most rotationAmount degrees per call.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public class LateLaunchShotController : ShotController<LateLaunchShotModel>
    {
        public void SeekTarget(Transform[] nearActors, Transform ownTrans, float currentTime)
        {
            // The next scan time advances by scanningInterval even when the array is empty or a
            // target already exists.
            if (nearActors.Length > 0)
            {
                if (Model.MissileTarget == null)
                {
                    // Sorts the caller's array in place by squared distance, so index 0 is the
                    // nearest; squaring keeps the order without square roots.
                    Array.Sort(nearActors, (pos1, pos2) => SqrDistance(pos1.position, ownTrans.position).CompareTo(SqrDistance(pos2.position, ownTrans.position)));

                    Model.MissileTarget = nearActors[0];
                }
            }

            //set new scan time
            Model.NextScanTime = currentTime + Model.scanningInterval;
        }

        private float SqrDistance(Vector3 pos1, Vector3 pos2)
        {
            return (pos1 - pos2).sqrMagnitude;
        }

        public Quaternion CalculateRotation(Vector3 currentPos, Vector3 targetPos, Quaternion currentRot)
        {
            Vector3 direction = targetPos - currentPos;
            // Unlike HeatSeekingShotController, this keeps the vertical component, so the shot can
            // climb or dive.
            Quaternion desiredRotation = Quaternion.LookRotation(direction);
            return Quaternion.RotateTowards(currentRot, desiredRotation, Model.rotationAmount);
        }
    }
}
