/*
 * Scans the area around the fisher plane for boids and picks the closest one as its next target.
 */
using UnityEngine;
using Evdarel.AI.Personas;
using Evdarel.Interfaces;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Evdarel
{
    public class FisherAIController : PlaneAIController<FisherAIModel>
    {

        /// <summary>
        /// Returns the nearest IBoid within FishScanRange and, through fishCount, how many were
        /// found. When there are none, fishCount is 0 and selfTrans itself is returned. Counting is
        /// per collider, so a boid with several colliders is counted more than once.
        /// </summary>
        internal Transform FigureOutNearestFish(Transform selfTrans, out int fishCount)
        {
            Collider[] colliders = Physics.OverlapSphere(selfTrans.position, Model.FishScanRange);
            Transform nearest = selfTrans;
            int fishc = 0;
            foreach (Collider coll in colliders)
            {
                IBoid boid = coll.gameObject.GetComponent<IBoid>();
                if (boid != null)
                {
                    fishc++;
                    // selfTrans serves as the "nothing found yet" marker, so the first boid is
                    // taken without a distance comparison.
                    if (nearest == selfTrans)
                    {
                        nearest = boid.GameObject.transform;
                    }
                    else
                    {
                        if (Vector3.Distance(boid.GameObject.transform.position, selfTrans.position) < Vector3.Distance(nearest.position, selfTrans.position))
                        {
                            nearest = boid.GameObject.transform;
                        }
                    }
                }
            }
           
            fishCount = fishc;
            return nearest;
        }


    }
}
