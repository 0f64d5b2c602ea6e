/*
 * Casts a fan of rays from the boid in each update. It counts obstacle hits on the first and
 * second halves of the fan as left and right severity, and tracks the squared distance to the
 * closest hit point. Hits on fish, boids and particle triggers are ignored. Other behaviours can
 * read the counts and the distance.
 */
namespace Evdarel.Boid.Behaviors {
    using Evdarel.Interfaces;
    using UnityEngine;

    public class BoidObstableRaycasterView : BaseBehaviorView<BoidObstableRaycasterModel, BoidObstableRaycasterController> {
        int    _rightSeverity = 0;
        int    _leftSeverity = 0;

        public int rightSeverity {
            get { return _rightSeverity; }
        }

        public int leftSeverity {
            get { return _leftSeverity; }
        }

        Ray[] rays;

        Transform _transform;
        LayerMask _layer;
        /// <summary>
        /// Stays at positive infinity when no ray hits an obstacle during an update.
        /// </summary>
        float _sqrMinDistToObstacle = float.PositiveInfinity;

        public float SqrMinDistToObstacle {
            get { return _sqrMinDistToObstacle; }
        }
        
        protected virtual void OnDrawGizmos() {
            if (Model.visualize) {
                Gizmos.color = Color.green;
                foreach (var ray in rays) {
                    Gizmos.DrawRay(ray.origin, ray.direction * Model.rayLength);
                }
            }
        }

        public override void Awake() {
            base.Awake();

            // Only layers in the game mode's pathfinding raycast mask are tested.
            _layer = GameModeSettings.Current.AIPathFindingRaycastMask;

            _transform = transform;
            // The rays are allocated once here and rewritten in each update, so Awake must run
            // before OnUpdateBoid.
            rays = new Ray[Model.rayCount];
            for (int i = 0; i < rays.Length; i++) {
                rays[i] = new Ray();
            }
        }

        public override void OnUpdateBoid() {
            // Angles step by |2·startRotDeg|/rayCount. With -50 and 8 rays the step is 12.5,
            // giving -50, -37.5, -25, -12.5, 0, 12.5, 25 and 37.5 degrees around the up axis.
            float alpha = Model.startRotDeg;
            var p = _transform.position;
            var f = _transform.forward;
            for (int i = 0; i < rays.Length; i++) {
                rays[i].origin = p;
                rays[i].direction = Quaternion.AngleAxis(alpha, Vector3.up) * f;
                alpha += Mathf.Abs(2 * Model.startRotDeg) / rays.Length;
            }

            // The counters are reset each update, so they reflect only this update's hits.
            _rightSeverity = 0;
            _leftSeverity = 0;
            _sqrMinDistToObstacle = float.PositiveInfinity;
            // The first half of the rays, starting at startRotDeg, counts toward left severity.
            for (int i = 0; i < rays.Length / 2; i++) {
                RaycastHit hit;
                if (Physics.Raycast(rays[i], out hit, Model.rayLength, (int) _layer)) {
                    Transform objectHit = hit.transform;
                    // Fish, boids and particle triggers are not counted as obstacles.
                    if (objectHit.GetComponent<FishAIView>() != null || objectHit.GetComponent<IBoid>() != null ||
                        objectHit.GetComponent<ParticleTrigger>() != null) {
                        continue;
                    }
                    _leftSeverity++;
                    getDist(hit.point);
                }
            }

            // The remaining rays, walked from the last one down to the middle, count toward right
            // severity.
            for (int i = rays.Length - 1; i >= rays.Length / 2; i--) {
                RaycastHit hit;
                if (Physics.Raycast(rays[i], out hit, Model.rayLength, (int) _layer)) {
                    Transform objectHit = hit.transform;
                    if (objectHit.GetComponent<FishAIView>() != null || objectHit.GetComponent<IBoid>() != null ||
                        objectHit.GetComponent<ParticleTrigger>() != null) {
                        continue;
                    }
                    _rightSeverity++;
                    getDist(hit.point);
                }
            }
        }

        /// <summary>
        /// Keeps the smallest squared distance from the boid to any counted hit point; squared
        /// values avoid a square root.
        /// </summary>
        void getDist(Vector3 point) {
            var v = Vector3.SqrMagnitude(boidCtrl.transform.position - point);
            if (v < _sqrMinDistToObstacle) {
                _sqrMinDistToObstacle = v;
            }
        }
    }
}
