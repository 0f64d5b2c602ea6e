/*
 * Each tick, pulls up to MaxAttractedFishes nearby boids of the listed actor types toward this
 * boid by lerping their direction. Boids carrying their own attractor, including this one, are
 * excluded.
 */
using System.Linq;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [System.Serializable]
    public class BoidAttractorModel : BaseBehaviorModel
    {
        [SerializeField]
        private int _maxAttractedFishes;
        [SerializeField]
        private ActorType[] _attractedActors;
        [Header("Attraction")]
        [SerializeField]
        private float _attractionStrength = 1.2f;
        [SerializeField]
        private float _attractionRadius = 40;

        public float AttractionStrength { get { return _attractionStrength; } }
        public float AttractionRadius { get { return _attractionRadius; } }
        public int MaxAttractedFishes { get { return _maxAttractedFishes; } }
        public ActorType[] AttractedActors { get { return _attractedActors; } }
    }

    public class BoidAttractorView : BaseBehaviorView<BoidAttractorModel, BoidAttractorController>
    {
        public override void OnUpdateBoid()
        {
            var allBoids = boidCtrl.GetAllIBoids(Model.AttractionRadius)
                .Where(boid => boid.GameObject.GetComponent<BoidAttractorView>() == null)
                .Select(boid => new { boid, view = boid.GameObject.GetComponent<FishAIView>() })
                .Where(a => Model.AttractedActors.Contains(a.view.ActorType))
                .Select(a => a.boid);
            // Take keeps the first matches in overlap order, not the nearest ones.
            foreach(var flocker in allBoids.Take(Model.MaxAttractedFishes))
            {
                var dir = (boidCtrl.position - flocker.position).normalized;
                // The lerp factor is strength times tick interval; for example, 1.2 × 0.5 = 0.6
                // moves the heading 60% of the way each tick, and Vector3.Lerp clamps factors
                // above 1.
                flocker.direction = Vector3.Lerp(flocker.direction, dir,
                    Model.AttractionStrength * boidCtrl.Model.TickInterval);
            }
        }
    }

    public class BoidAttractorController : BaseController<BoidAttractorModel>
    {
    }
}
