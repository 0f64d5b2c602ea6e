/*
 * At start, points the swim behavior at the nearest object tagged Rock, overwriting its origin and
 * max distance. It does no per-tick work.
 */
using System;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [System.Serializable]
    public class BoidIslandObsessionModel : BaseBehaviorModel
    {
        public float maxDistToIsland = 50f;
    }

    public class BoidIslandObsessionView : BaseBehaviorView<BoidIslandObsessionModel, BoidIslandObsessionController>
    {
        protected override void Start()
        {
            base.Start();

            // Without a swim behavior or without any Rock, the swim settings stay unchanged.
            var swim = GetComponent<BoidSwimView>();
            if(swim == null)
                return;

            var islands = GameObject.FindGameObjectsWithTag("Rock");
            if(islands.Length == 0)
                return;
            
            // Seeded with the first island; the loop checks it again, but it can only be replaced
            // by a strictly closer one.
            var closestIsland = islands[0];
            float closestIslandDist = Vector3.Distance(boidCtrl.position, closestIsland.transform.position);

            foreach(var island in islands)
            {
                var dist = Vector3.Distance(boidCtrl.position, island.transform.position);
                if(dist < closestIslandDist)
                {
                    closestIsland = island;
                    closestIslandDist = dist;
                }
            }

            swim.Model.origin = closestIsland.transform.position;
            swim.Model.maxDistToOrigin = Model.maxDistToIsland;
        }

        /// <summary>
        /// Empty, because all the work happens once in Start.
        /// </summary>
        public override void OnUpdateBoid()
        {

        }
    }

    public class BoidIslandObsessionController : BaseController<BoidIslandObsessionModel>
    {
    }
}
