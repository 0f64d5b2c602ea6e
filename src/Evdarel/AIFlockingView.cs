/*
 * Moves one flocking boid. Start gathers same-type views within initCollectRange and starts
 * coroutines that repeatedly steer Model.direction (flocking rules or a return toward the origin),
 * cast a ray fan to steer around obstacles that are not boids, flip the speed drift, pick a random
 * yaw and, if enabled, merge and split flock members. OnFixedUpdate moves the boid forward at a
 * clamped speed and turns it toward Model.direction and the random yaw. The coroutines share state
 * through Model.direction and the isOutOfBound and isAvoiding flags. While the boid is avoiding,
 * the flocking tick is skipped so that the obstacle steering is not overwritten.
 */
using CydaNix.Util;
using Evdarel.Interfaces;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Implements IBoid, so other views and the controller read and write this boid's position and
    /// direction through that interface.
    /// </summary>
    public class AIFlockingView : BaseView<AIFlockingModel, AIFlockingController>, IBoid
    {
        public System.Action OnEndReached;

        /// <summary>
        /// Same-type boids this one flocks with. Entries for destroyed objects are removed when the
        /// helpers below meet them, and the merge coroutine adds and drops members.
        /// </summary>
        private System.Collections.Generic.List<Interfaces.IBoid> allFlockers;

        /// <summary>
        /// Stays empty until AvoidObstacles allocates rayCount rays, so gizmos drawn before then
        /// show no rays.
        /// </summary>
        private Ray[] rays = new Ray[0];
        /// <summary>
        /// Yaw-only target rotation, chosen by addRandomRotation and blended in by OnFixedUpdate
        /// when not avoiding.
        /// </summary>
        private Quaternion rndRot;

        /// <summary>
        /// Set by updateBoid. When true, OnFixedUpdate uses the overflow speed range.
        /// </summary>
        private bool isOutOfBound;
        /// <summary>
        /// Set by AvoidObstacles. While true, the flocking tick and the random yaw are skipped and
        /// turning is faster.
        /// </summary>
        private bool isAvoiding;

        public AIFlockingView() { }
        public bool CanMove { get; set; }

        public float ExternalSpeed { get => Speed;
            set
            {
                Speed = value;
            }
        }
        public float Speed { get; set; }

        public void SetTarget(Helpers.VecOrTrans targetPos)
        {
        }

        public void SetSpeed(float speed)
        {
        }

        public override void Awake()
        {
            RegisterFixedUpdate();
            base.Awake();
        }




        // Use this for initialization
        public void Start()
        {
            Model.TargetPos = new Helpers.VecOrTrans(new Vector3(90, 174, 81));
            Model.direction = transform.forward;
            // Collected once. The boid is at distance 0 from itself and has its own type, so it is
            // always in its own list.
            allFlockers = FindObjectsOfType(typeof(AIFlockingView)).Select(x => (Interfaces.IBoid)x).Where(x => Vector3.Distance(this.transform.position, x.position) <= Model.initCollectRange && x.type == Model.type).ToList();
            Speed = RealRandom.Next(Model.minMaxSpeed.x,Model.minMaxSpeed.y);
            StartCoroutine(addRandomRotation());
            StartCoroutine(changeSpeed());
            StartCoroutine(updateBoid());
            StartCoroutine(AvoidObstacles());
            // The merge coroutine runs only when mergeSameType is set.
            if (Model.mergeSameType) { StartCoroutine(mergeSeparateSameType()); }
        }

        void OnDrawGizmos()
        {
            if (Model.visualizeAvoidance)//visualize ray
            {
                Gizmos.color = Color.green;
                foreach (Ray ray in rays)
                {
                    Gizmos.DrawRay(ray.origin, ray.direction * Model.rayLength);
                }
            }

            if (Model.visualizeDirection)//visualize forward
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, transform.position + Model.direction * 30);
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(transform.position, transform.position + transform.forward * 30);
            }

            if (Model.visualizeSeparation)//visualize separation
            {
                Gizmos.color = Color.black;
                Gizmos.DrawWireSphere(transform.position, Model.separationRange);
            }

            if (Model.visualizeMerge)//visualize merge
            {
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(transform.position, Model.mergeRadius);
            }

            if (Model.visualizeScanRange)//visualize scanrange
            {
                Gizmos.color = Color.grey;
                Gizmos.DrawWireSphere(transform.position, Model.scanRange);
            }
            // The origin marker is drawn at the boid's own height, matching the horizontal
            // distance check in updateBoid.
            if (Model.visualizeOrigin && Model.origin != null)
            {
                Gizmos.color = Color.magenta;
                var t = Model.origin.position;
                t.y = transform.position.y;
                Gizmos.DrawSphere(t, 6);
            }
        }

        /// <summary>
        /// Example with minMaxSpeed (5,10) and overflowMinMaxSpeed (12,20): when out of bounds at
        /// speed 8, the range becomes (5,20) because 8 &lt; 12, so the boid is not snapped up to
        /// 12. When in bounds at speed 15, the range becomes (5,20), so the boid is not snapped
        /// down to 10.
        /// </summary>
        public override void OnFixedUpdate()
        {
            var r = Model.minMaxSpeed;
            if (isOutOfBound)//if out of bounds return with full forse
            {
                r = Model.overflowMinMaxSpeed;
                if(Speed< r.x)
                {
                    r.x = Model.minMaxSpeed.x;
                }
            }
            else
            {
                r = Model.minMaxSpeed;
                if (Speed > Model.minMaxSpeed.y)
                {
                    r.y = Model.overflowMinMaxSpeed.y;
                }
            }
            // rndSpeedChange changes sign periodically in changeSpeed, so the speed ramps up and
            // down within the chosen range.
            Speed = Mathf.Clamp(Speed + Model.rndSpeedChange * Time.fixedDeltaTime, r.x,r.y);
            transform.Translate(0,0,Speed*Time.fixedDeltaTime);
            var rotF = Model.rotationF;
            if (isAvoiding)
            {
                rotF = Model.avoidanceRotMultiplier * Model.rotationF;
            }
            // LookRotation needs a non-zero vector, so a zero direction leaves the rotation
            // unchanged.
            if (Model.direction != Vector3.zero)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Model.direction, Vector3.up), rotF * Time.fixedDeltaTime);
            }

            if (!isAvoiding)
            {
                // Runs after the direction lerp in the same step, so both pulls act on the
                // rotation.
                transform.rotation = Quaternion.Lerp(transform.rotation, this.rndRot, Model.rndRotSpeed * Time.fixedDeltaTime);
            }
        }

        /// <summary>
        /// Runs every tickInterval and picks one of three steering cases, in priority order: too
        /// far from the origin, too few neighbours, or normal flocking.
        /// </summary>
        IEnumerator updateBoid()
        {
            while (true)
            {
                // Skipped while avoiding, so the obstacle turn made by AvoidObstacles keeps
                // control of Model.direction.
                if (!isAvoiding)
                {
                    var boundingFlockers = getFlockersInRange();
                    // The origin is lifted to the boid's height, so only the horizontal distance
                    // counts against maxDistToOrigin.
                    var t = Model.origin.position;
                    t.y = transform.position.y;
                    if (Vector3.Distance(this.transform.position, t) > Model.maxDistToOrigin)
                    {
                        //if max dist is reached boid comes to target
                        Model.direction = (t)- transform.position;
                        isOutOfBound = true;
                    }
                    else if (boundingFlockers.Count() < Model.minBoidsBeforeReturning)
                    {
                        //if there are too few boids around, try to find better neighboors
                        Model.direction = getAvrgPosOfAllFlockers()-transform.position;
                        // Too few neighbours within scanRange also counts as out of bounds, so the
                        // boid uses the overflow speed range while it heads for the mean position
                        // of all known flockers.
                        isOutOfBound = true;
                    }
                    else//or move as boid -> StormOfZarkov Rules
                    {
                        //calulated rules of stom of zarkov
                        Controller.CalculateSeparation(this, boundingFlockers);
                        //aligining to same direction as flock
                        Controller.CalculateAlignment(this, boundingFlockers);
                        //moving towards center of flock

                        Controller.CalculateCohesion(this, boundingFlockers);
                        // Only the flocking branch clears the flag, which puts the normal speed
                        // range back.
                        isOutOfBound = false;
                    }
                    // Normalizing before zeroing y keeps movement horizontal. The length can then
                    // drop below 1, which LookRotation ignores.
                    Model.direction.Normalize();
                    Model.direction.y = 0;
                }
                yield return new WaitForSeconds(Model.tickInterval);
            }
        }

        #region PropertySettingForIBoid

        public Vector3 direction
        {
            get { return Model.direction; }
            set { Model.direction = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value;
            }
        }

        public Vector3 forward => transform.forward;

        public int type => Model.type;

        /// <summary>
        /// Uses Unity's overloaded equality, which reports a destroyed object as null even though
        /// the C# reference still exists.
        /// </summary>
        public bool isDestroyed()
        {
            return this == null;
        }

        /// <summary>
        /// Looks up the component on every access.
        /// </summary>
        public ISkyActorView SkyActorView => GetComponent<ISkyActorView>();

        public bool IsActive()
        {
            return true;
        }

        public IBoidBehavior getBehavior(System.Type behavior)
        {
            return null;
        }
        public GameObject GameObject => gameObject;

        public bool CanBeHarpooned => true;

        #endregion


        #region helpermethods
        /// <summary>
        /// Iterates over a copy so that destroyed entries can be removed during the loop. The
        /// division comes after pruning, so removed entries do not count.
        /// </summary>
        private Vector3 getAvrgPosOfAllFlockers()
        {
            Vector3 avrg= Vector3.zero;
            foreach(var f in allFlockers.ToArray())
            {
                if (f.isDestroyed())
                {
                    allFlockers.Remove(f);
                    continue;
                }
                avrg += f.position;
            }
            avrg /= allFlockers.Count();
            return avrg;
        }

        /// <summary>
        /// The predicate removes destroyed entries from allFlockers while filtering the copy made
        /// by ToArray. Neighbours count only when strictly inside scanRange.
        /// </summary>
        private Interfaces.IBoid[] getFlockersInRange()
        {
            return allFlockers.ToArray().Select(x => x).Where(x =>
            {
                if (x.isDestroyed())
                {
                    allFlockers.Remove(x);
                    return false;
                }
                else
                {
                    return Vector3.Distance(this.transform.position, x.position) < Model.scanRange;
                }
            }).ToArray();
        }

        IEnumerator addRandomRotation()
        {
            while (true)
            {
                // Picks a yaw between rndRot.x and rndRot.y degrees and keeps it for a random time
                // in rndRotChangeInterval.
                rndRot = Quaternion.Euler(0, RealRandom.Next(Model.rndRot.x, Model.rndRot.y), 0);
                rndRot.x = 0;
                rndRot.z = 0;
                yield return new WaitForSeconds(RealRandom.Next(Model.rndRotChangeInterval.x, Model.rndRotChangeInterval.y));

            }
        }


        IEnumerator changeSpeed()
        {
            while (true)
            {
                // Flips the sign of the drift at random intervals in rndSpeedChangeInterval, so
                // the speed rises for a while and then falls.
                Model.rndSpeedChange *= -1;
                yield return new WaitForSeconds(RealRandom.Next(Model.rndSpeedChangeInterval.x, Model.rndSpeedChangeInterval.y));
            }
        }

        public IEnumerator AvoidObstacles()
        {
            // Ray directions are set from the current facing, in a fan starting at
            // startRotDeg and stepping by 2·|startRotDeg|/rayCount. Example: startRotDeg -30 and 6
            // rays give -30, -20, ..., 20. Origins and directions are refreshed every tick.
            rays = new Ray[Model.rayCount];
            // Counts of blocked rays in the first and second halves of the fan, reset on each
            // tick.
            int left;
            int right;
            while (true)
            {
                left = 0;
                right = 0;
                float rot = Model.startRotDeg;
                for (int i = 0; i < rays.Length; i++)
                {
                    rays[i] = new Ray(transform.position, Quaternion.AngleAxis(rot, Vector3.up) * transform.forward);
                    rot += Mathf.Abs(2f * Model.startRotDeg) / rays.Length;
                }
                // With an odd ray count the middle ray falls in the second half. Example: 5 rays
                // give indices 0–1 and 2–4.
                for (var i = 0; i < rays.Length / 2; i++)
                {
                    if (Physics.Raycast(rays[i], out var hit, Model.rayLength))
                    {
                        // Hits on objects carrying an IBoid component are ignored, so flockmates
                        // never trigger avoidance.
                        if(hit.transform.GetComponent(typeof(IBoid)))
                        {
                            continue;
                        }
                        left++;
                    }
                }

                for (var i = rays.Length - 1; i >= rays.Length / 2; i--)
                {
                    if (Physics.Raycast(rays[i], out var hit, Model.rayLength))
                    {
                        if (hit.transform.GetComponent(typeof(IBoid)))
                        {
                            continue;
                        }
                        right++;
                    }
                }
                if (left == 0 && right == 0)
                {
                    isAvoiding = false;
                }
                else
                {
                    isAvoiding = true;
                    // A zero direction is replaced so that the rotation has a vector to turn, and
                    // y is cleared again below.
                    if (Model.direction == Vector3.zero)
                    {
                        Model.direction = Vector3.one;
                    }
                    // Ties, including one hit on each side, turn by +avoidanceRotDegStep.
                    if (left >= right)
                    {
                        Model.direction = Quaternion.AngleAxis(Model.avoidanceRotDegStep, Vector3.up) * Model.direction;
                    }
                    else
                    {
                        // Turning by 360 minus the step is the same as turning by minus the step
                        // about the up axis.
                        Model.direction = Quaternion.AngleAxis(360-Model.avoidanceRotDegStep, Vector3.up) * Model.direction;
                    }
                    Model.direction.y = 0;
                }
                // Avoidance uses its own interval, separate from the flocking tickInterval.
                yield return new WaitForSeconds(Model.avoidingTickInterval);
            }
        }

        /// <summary>
        /// Every mergeSeparationInterval, adds same-type views inside mergeRadius to the flock.
        /// Then, only while the flock has more than minBoidsInSwarm members, it drops members
        /// farther away than separationRange. Example: with minBoidsInSwarm 5, a flock of 6 is
        /// pruned and a flock of 5 is not. The boid is at distance 0 from itself, so it is never
        /// dropped. Destroyed entries are skipped here and removed by the other helpers.
        /// </summary>
        private IEnumerator mergeSeparateSameType()
        {
            while (true)
            {
                Collider[] collidersMerge = Physics.OverlapSphere(transform.position, Model.mergeRadius);

                foreach (var c in collidersMerge)
                {
                    if (c.GetComponent(typeof(AIFlockingView)) != null)
                    {
                        if (Model.type == ((IBoid)c.GetComponent(typeof(AIFlockingView))).type)
                        {
                            if (!allFlockers.Contains((IBoid)c.GetComponent(typeof(AIFlockingView))))
                            {
                                allFlockers.Add((IBoid)c.GetComponent(typeof(AIFlockingView)));
                            }
                        }
                    }
                }

                if (allFlockers.Count > Model.minBoidsInSwarm)
                {
                    foreach (var f in allFlockers.ToArray())
                    {
                        if (f.isDestroyed())
                        {
                            continue;
                        }
                        if (Vector3.Distance(f.position, transform.position) > Model.separationRange)
                        {
                            allFlockers.Remove(f);
                        }
                    }
                }
                yield return new WaitForSeconds(Model.mergeSeparationInterval);
            }
        }
        #endregion
    }
}
