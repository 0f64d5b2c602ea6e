/*
 * Flocking steering terms for separation, cohesion and alignment. Each adds a weighted vector to a
 * boid's direction, computed from a list of neighbouring boids.
 */
namespace Evdarel.Boid.Behaviors {
    using System.Collections.Generic;
    using System.Linq;

    using Evdarel.Interfaces;

    using UnityEngine;

    public class BoidSwimController : BaseController<BoidSwimModel> {
        internal void CalculateSeparation(IBoid f, List<IBoid> boundingFlockers) {
            var vcentre = f.position;
            foreach (var otherBoid in boundingFlockers) {
                var vposition = otherBoid.position;
                // Every neighbour within minDistanceBetweenBoids adds its offset from this boid,
                // passed through Invert and scaled by seperationF.
                if (Vector3.Distance(vposition, vcentre) <= Model.minDistanceBetweenBoids) {
                    var alignment = vposition - vcentre;
                    alignment = alignment.Invert();
                    alignment *= Model.seperationF;
                    f.direction = f.direction + alignment;
                }
            }
        }

        
        
        internal void CalculateCohesion(IBoid f, List<IBoid> boundingFlockers) {
            var centroid = Vector3.zero;
            int flockLen = boundingFlockers.Count;
            int j;
            for (j = 0; j < flockLen; j++) {
                var tempFlocker = boundingFlockers[j];
                centroid += tempFlocker.position;
            }

            // Divides by the neighbour count, so the list must not be empty. For a centroid at
            // (10,0,0), a boid at the origin and cohesionF 0.16, this adds (1.6,0,0).
            centroid /= boundingFlockers.Count();
            var cohesiveness = centroid - f.position;
            cohesiveness *= Model.cohesionF;
            f.direction = f.direction + cohesiveness;
        }

        internal void CalculateAlignment(IBoid f, List<IBoid> boundingFlockers) {
            var averageDirection = Vector3.zero;
            int flockLen = boundingFlockers.Count;
            int j;
            for (j = 0; j < flockLen; j++) {
                var tempFlocker = boundingFlockers[j];
                averageDirection += tempFlocker.direction;
            }

            // With alignmentF 5, two neighbours heading (1,0,0) and (0,0,1) add (2.5,0,2.5).
            averageDirection /= boundingFlockers.Count();
            averageDirection *= Model.alignmentF;
            f.direction = f.direction + averageDirection;
        }
    }
}
