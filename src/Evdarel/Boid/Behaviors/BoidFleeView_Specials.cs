/*
 * Holds three flee variants. The first plays a particle fire trail while fleeing and reports a
 * per-particle damage value. The second looks for nearby shot objects and sends the flock away
 * from their centre. The third stays still until a collision makes it flee away from what it hit.
 */
using System;
using Evdarel.Interfaces;

using UnityEngine;

namespace Evdarel.Boid.Behaviors {
    public class BoidFleeFiretrail : BoidFleeView, IParticleDamage {
        [Header("FireFish")]
        public ParticleSystem FireTrail;
        public float    ParticleDamage = .5f;

        /// <summary>
        /// Stops the base flee visuals first, then the fire trail.
        /// </summary>
        protected override void StopFleeVisuals() {
            base.StopFleeVisuals();
            FireTrail.Stop();
        }

        public override void Flee(Vector3 direction) {
            base.Flee(direction);
            FireTrail.Play();
        }

        public float DamagePerParticle {
            get { return ParticleDamage; }
        }
    }

    public class BoidFleeFromFightsView : BoidFleeProxy<BoidFleeModel, BoidFleeController<BoidFleeModel>> {
        public override void OnUpdateBoid() {
            
            // While a flee is running, only the fleeing step runs and the shot scan is skipped.
            if (isFleeing) {
                OnFleeing();
                return;
            }
            
            
            // get middlepoint of gunflashes around me
            var flashMiddle = Vector3.zero;
            var count = 0;
            // Averages the positions of every collider within FleeDist whose object carries an
            // IShotView; for example, shots at (10,0,0) and (20,0,0) give (15,0,0).
            var hits = Physics.OverlapSphere(boidCtrl.position, Model.FleeDist);
            foreach (var col in hits) {
                if (col.transform.GetComponent<IShotView>() != null) {
                    flashMiddle += col.transform.position;
                    count++;
                }
            }
            if (count > 0)
                flashMiddle /= count;
            
            // A zero vector means no shot objects were found, so nothing happens.
            if (flashMiddle != Vector3.zero) {
                
                // lets flee!
                var dir = (flashMiddle - boidCtrl.position).normalized * -1f;
                // Each flocker that has a BoidFleeView gets the same escape direction.
                foreach (var boid in boidCtrl.AllFlockers) {
                    var b = boid.getBehavior(typeof(BoidFleeView));
                    if (b != null)
                        ((BoidFleeView) b).Flee(dir);
                    Flee(dir);
                }
            }
        }
    }

    public class BoidFleeOnBump : BoidFleeProxy<BoidFleeModel, BoidFleeController<BoidFleeModel>> {
        public override void OnUpdateBoid() {

            // if we do not flee, do not move.
            if (isFleeing) {
                // Movement is switched on only while fleeing, so the boid sits still until it is
                // bumped.
                boidCtrl.Model.DoesMove = true;
                base.OnUpdateBoid();
            }
            else {
                boidCtrl.Model.DoesMove = false;
            }
        }

        public void OnCollisionEnter(Collision collision) {
            
            // A collision during a flee does not restart it.
            if(isFleeing) return;
            
            var dir = collision.transform.position - boidCtrl.transform.position;
            dir.Normalize();
            // The vertical part is zeroed after normalizing, and the vector is then negated so it
            // points away from the collider.
            dir.y = 0;
            dir *= -1;
            Flee(dir);
        }
    }
}
