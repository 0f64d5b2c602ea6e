using System.Linq;
using UnityEngine;

namespace Evdarel
{
    public class ScoutTowerAIController : PlaneAIController<ScoutTowerAIModel>
    {

        /// <summary>
        /// Returns the nearest free TurretAI base that is both idle and tagged with Health
        /// </summary>
        public TurretAIView GetNearestHealthStation(Vector3 selfPos)
        {
            // Only free health towers count. Returns null when there are none, and the caller then
            // falls back to normal behaviour.
            var airplanes = GameView.Instance.LevelView.ActorManager.Planes;
            TurretAIView healthTower = (TurretAIView)airplanes.Where(x => x is TurretAIView && (x as TurretAIView).IsHealthTower && !(x as TurretAIView).IsOccupied)
                .OrderBy(x => Vector3.Distance(x.myTransform.position, selfPos)).FirstOrDefault();
            return healthTower;
        }

        /// <summary>
        /// Returns whether the origin is within the docking distance of the other position
        /// </summary>
        public bool IsNearHealthStation(Vector3 origin, Vector3 other)
        {
            // Inclusive, so exactly DistanceToHealthStation counts as near.
            return Vector3.Distance(origin, other) <= Model.DistanceToHealthStation;
        }
    }
}
