/*
 * Adds the three flocking steering terms to a boid's direction, each scaled by its own model
 * factor: a push from neighbours within minDistanceBetweenBoids, a pull toward the neighbours'
 * mean position, and a share of their mean heading. Each method only adds to f.direction, and the
 * caller normalizes and flattens the sum afterwards.
 */
using CydaNix.Util;
using Evdarel.Interfaces;
using System.Linq;
using UnityEngine;
using System;

namespace Evdarel
{
    public class AIFlockingController : BaseController<AIFlockingModel>
    {
        public AIFlockingController() { }

        internal void CalculateSeparation(Interfaces.IBoid f, Interfaces.IBoid[] boundingFlockers)   //seperation: all boids that are too near are pushed away
        {
            foreach (var b in boundingFlockers)
            {
                if (Vector3.Distance(b.position, f.position) <= Model.minDistanceBetweenBoids)
                {
                    Vector3 d = b.position - f.position;
                    d = d.Invert();
                    d *= Model.seperationF;
                    f.direction += d;
                }
            }
        }

        internal void CalculateCohesion(Interfaces.IBoid f, Interfaces.IBoid[] boundingFlockers)
        {
            Vector3 avrg = Vector3.zero;
            foreach (var b in boundingFlockers)
            {
                avrg += b.position;
            }
            // The array can hold the boid itself, since each view lists itself in allFlockers, so
            // its own position pulls the mean toward it.
            avrg /= boundingFlockers.Count();
            {
                Vector3 d = avrg - f.position;
                d *= Model.cohesionF;
                f.direction += d;
            }
        }

        internal void CalculateAlignment(Interfaces.IBoid f, Interfaces.IBoid[] boundingFlockers)
        {
            Vector3 avrg = Vector3.zero;
            foreach (var b in boundingFlockers)
            {
                avrg += b.direction;
            }
            // Example: neighbour directions (1,0,0) and (0,0,1) average to (0.5,0,0.5), which is
            // then scaled by alignmentF.
            avrg /= boundingFlockers.Count();
            avrg *= Model.alignmentF;
            f.direction += avrg;
        }
    }
}
