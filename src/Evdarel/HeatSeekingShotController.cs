using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class HeatSeekingShotController : ShotController<HeatSeekingShotModel>
    {
        /// <summary>
        /// Picks the nearest live candidate, stopping early at one within minDistance; removes
        /// destroyed entries from the list as it goes.
        /// </summary>
        public void SeekTarget(List<ISkyActorView> nearActors, Transform ownTrans, float currentTime)
        {
            int count = nearActors.Count;
            if (count <= 0 || Model.MissileTarget != null)
                return;

            Vector3 ownPos = ownTrans.position;

            // remove all in front that are dead or null
            while (nearActors.Count > 0 && nearActors[0].IsDestroyed())
                nearActors.RemoveAt(0);

            // assure there are any left
            count = nearActors.Count;
            if (count <= 0)
                return;

            // optimistically take first
            Transform bestSoFar = nearActors[0].myTransform;
            Vector3 diff = ownPos - bestSoFar.position;
            // Squared distances avoid a square root; comparisons keep the same order.
            float sqrDistanceToBestSoFar = (diff.x * diff.x) + (diff.y * diff.y) + (diff.z * diff.z);

            // compute sqr of minimal distance
            float sqrMinDist = Model.minDistance * Model.minDistance;

            // if the first in near list is already really close -> go for that
            if (sqrDistanceToBestSoFar < sqrMinDist)
            {
                // assign it
                Model.MissileTarget = bestSoFar;
                
                // set new scan time and target
                Model.NextScanTime = currentTime + Model.scanningInterval;
                return;
            }

            // iterate backwards because nulls may appear during iteration, 0 included
            for (int i = count - 1; i >= 0; i--)
            {
                if (nearActors[i].IsDestroyed())
                {
                    nearActors.RemoveAt(i);
                    continue;
                }

                Transform current = nearActors[i].myTransform;
                diff = ownPos - current.position;
                float sqrDistance = (diff.x * diff.x) +
                                    (diff.y * diff.y) +
                                    (diff.z * diff.z);

                if (sqrDistance < sqrDistanceToBestSoFar)
                {
                    sqrDistanceToBestSoFar = sqrDistance;
                    bestSoFar = nearActors[i].myTransform;

                    // if we are already really close take it and dont search for other candidates
                    if (sqrDistanceToBestSoFar <= sqrMinDist)
                        break;
                }
            }

            // assign it
            Model.MissileTarget = bestSoFar;
            
            // set new scan time
            Model.NextScanTime = currentTime + Model.scanningInterval;
        }

        /// <summary>
        /// Turns at most rotationAmount degrees per call toward the target, on the horizontal plane
        /// only.
        /// </summary>
        public Quaternion CalculateRotation(Vector3 currentPos, Vector3 targetPos, Quaternion currentRot)
        {
            Vector3 direction = targetPos - currentPos;
            // A target straight above or below leaves a zero vector, which LookRotation cannot use
            // as a heading.
            direction.y = 0; // reset y-position to ignore angular influence
            Quaternion desiredRotation = Quaternion.LookRotation(direction);
            return Quaternion.RotateTowards(currentRot, desiredRotation, Model.rotationAmount);
        }
    }
}
