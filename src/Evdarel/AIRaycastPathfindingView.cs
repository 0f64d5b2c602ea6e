/*
 * Steers an AI ship each physics step by casting rays to either side of its heading and choosing a
 * temporary steer point away from obstacles. Otherwise it heads straight for the real target. The
 * controller turns the body toward that point by a capped angle, and a forward force is applied
 * along the new heading. Two optional child objects then turn toward the rigidbody velocity and
 * roll with sideways motion. The hitSomething field persists between steps, so a randomly chosen
 * dodge side holds until the rays come back clear. Separate calls park the ship under a parent for
 * an upward animation and later set it down one layer higher.
 */
using System;
using CydaNix.Util;
using UnityEngine;
using Rewired;
using Evdarel.Helpers;

namespace Evdarel
{
    /// <summary>
    /// Awake reads the Rigidbody with GetComponent, so Unity must guarantee one is present.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class AIRaycastPathfindingView : BaseView<AIRaycastPathfindingModel, AIRaycastPathfindingController>
    {
        /// <summary>
        /// FAN sweeps rays at widening angles on each side, while WALL casts only along the current
        /// forward direction.
        /// </summary>
        public enum RayCastShapeEnum
        {
            FAN,
            WALL,
        }

        /// <summary>
        /// Chooses the ray routine in CheckRays; any value outside the two cases falls back to the
        /// fan.
        /// </summary>
        public RayCastShapeEnum RayCastShape;
        /// <summary>
        /// Set by CheckRays and the ray routines during a step and read at the start of the next
        /// one to decide whether to re-pick the dodge side.
        /// </summary>
        private bool hitSomething;

        #region properties

        /// <summary>
        /// Forwards to the model, and FixedUpdate does nothing at all while this is false.
        /// </summary>
        public bool CanMove
        {
            get { return Model.CanMove; }
            set { Model.CanMove = value; }
        }

        /// <summary>
        /// This is the per-step degree cap that the controller and RotateGraphics both pass to
        /// RotateTowards.
        /// </summary>
        public float RotationSpeed => Model.maxTurnAngle;

        #endregion

        #region events

        /// <summary>
        /// Raised from FixedUpdate once the target is within the controller's reach distance;
        /// without any subscriber, the ship keeps moving.
        /// </summary>
        public event Action OnEndOfPathReached;

        #endregion

        #region globalVar

        private Rigidbody _rigidbody;
        private Transform _transform;

        /// <summary>
        /// Rotated toward the velocity direction in RotateGraphics; StartUpwardsAnim dereferences
        /// it without a null check.
        /// </summary>
        public GameObject shipModelTurner;
        public GameObject shipModelSwayer;
        /// <summary>
        /// Holds the local scale from StartUpwardsAnim so that StopUpwardsAnim can restore it.
        /// </summary>
        private Vector3 scaleSaver;

        #endregion

        #region unity callbacks

        public override void Awake()
        {
            base.Awake();
            _rigidbody = GetComponent<Rigidbody>();
            _transform = transform;
            CanMove = true;
            // Mathf.Log with one argument is the natural log, so maxTurnAngle 1, fanWideness 10
            // and minFanWideness 2 give ln(4)·10+2 ≈ 15.9 degrees between neighbouring fan rays.
            preRayTurnAngle =
                Mathf.Log(3 * Model.maxTurnAngle + 1) * Model.fanWideness
                + Model.minFanWideness;
        }

        public void SetSpeed(float speed)
        {
            Model.Speed = speed;
        }

        public void SetTarget(VecOrTrans targetPos)
        {
            Model.TargetPos = targetPos;
        }

        /// <summary>
        /// Either -1 or 1, selecting the side used when both sides are blocked equally.
        /// </summary>
        private int randomPosNeg = 1;

        #region rayCast

        /// <summary>
        /// Updates the TempTargetPos. Uses raycassting to determine, where enemys should fly to avoid
        /// the obstacels.
        /// </summary>
        private void CheckRays()
        {
            // The side is re-rolled only after a step with no hits, so a dodge does not flip sides
            // from one step to the next.
            if (hitSomething == false)
            {
                randomPosNeg = (RealRandom.Next() > 0.5f) ? -1 : 1;
            }

            hitSomething = false;
            int hitSomethingLeft;
            int hitSomethingRight;
            switch (RayCastShape)
            {
                case RayCastShapeEnum.FAN:
                    hitSomethingLeft = RayFan(false);
                    hitSomethingRight = RayFan(true);
                    break;
                case RayCastShapeEnum.WALL:
                    hitSomethingLeft = RayWall(false);
                    hitSomethingRight = RayWall(true);
                    break;
                default:
                    hitSomethingLeft = RayFan(false);
                    hitSomethingRight = RayFan(true);
                    break;
            }

            // A larger index means a hit nearer straight ahead, so the steer point is placed one
            // ray length to the opposite side; a right hit moves it to the left.
            if (hitSomethingRight > hitSomethingLeft)
            {
                Model.TempTargetPos = transform.position - transform.right * Model.rayLenght;
            }
            else if (hitSomethingRight < hitSomethingLeft)
            {
                Model.TempTargetPos = transform.position + transform.right * Model.rayLenght;
            }
            else if (hitSomethingRight == hitSomethingLeft &&
                     hitSomethingRight > Model.nrOfRays - Model.nrOfRays / 2f)
            {
                // Equal hits count only when above half the ray count; with 4 rays both sides must
                // report 3 or 4, that is, the two innermost rays.
                Model.TempTargetPos = transform.position + randomPosNeg * transform.right * Model.rayLenght;
            }
            else
            {
                // This covers both sides being clear (0 and 0) and equal but wide hits.
                Model.TempTargetPos = Model.TargetPos.Position;
            }
        }

        private int RayFan(bool isRight)
        {
            int hitSomethingAt = 0;
            for (int i = Model.nrOfRays; i >= 1; i--)
            {
                int sign = (!isRight) ? -1 : 1;
                // The angle is sign·preRayTurnAngle·(nrOfRays − i + 0.5); with 4 rays at 10° this
                // gives i=4→5°, i=3→15°, i=2→25° and i=1→35°. The loop therefore runs from the
                // centre outward.
                Quaternion tRot = _transform.rotation *
                                  Quaternion.AngleAxis(
                                      sign
                                      *
                                      ((preRayTurnAngle *
                                        Model.nrOfRays) - /*Max-Angle*/
                                       (i * preRayTurnAngle) +
                                       preRayTurnAngle / 2f /*Relation of i - Angle*/),
                                      Vector3.up);
                Vector3 direction = tRot * Vector3.forward;
                if (CalculateRay(direction))
                {
                    hitSomethingAt = i;
                    hitSomething = true;
                    // Stops at the innermost blocked ray, so the result shows how close to the
                    // heading the obstacle lies, and 0 means clear.
                    break;
                }
            }

            return hitSomethingAt;
        }

        private int RayWall(bool isRight)
        {
            int hitSomethingAt = 0;
            Vector3 position = _transform.forward;
            // Every pass casts the same forward ray, so the result is nrOfRays on a hit and 0
            // otherwise.
            for (int i = Model.nrOfRays; i >= 1; i--)
            {
                if (CalculateRay(position))
                {
                    hitSomethingAt = i;
                    hitSomething = true;
                    break;
                }
            }

            return hitSomethingAt;
        }

        private bool CalculateRay(Vector3 direction)
        {
            bool hitSomething = false;
            // A mask of 0 selects no layers, so with no current settings every raycast misses.
            LayerMask raycastMask = (GameModeSettings.Current == null) ? 0 : GameModeSettings.Current.AIPathFindingRaycastMask;
            Transform currentTarget = Model.TargetPos.Transform;
            RaycastHit hit;
            if (Physics.Raycast(_transform.position, direction, out hit, Model.rayLenght, raycastMask))
            {
                Transform hitObjectTransform = hit.transform;
                // The current target itself never counts as an obstacle.
                if (currentTarget == null || (hitObjectTransform != currentTarget))
                {
                    // Shots and trigger colliders are also ignored.
                    if (!hitObjectTransform.CompareTag("Shot") && !hit.collider.isTrigger)
                    {
                        hitSomething = true;
                    }
                }
            }

            Color rayColor = (!hitSomething) ? Color.green : Color.red;
            Debug.DrawRay(_transform.position, direction * Model.rayLenght, rayColor);
            return hitSomething;
        }

        #endregion

        #region Movement/Rotation

        private float preRayTurnAngle;

        /// <summary>
        /// Makes the controll over the rotation using the view
        /// </summary>
        private void SetRotation()
        {
            // CheckRays must run first, because the controller turns toward the TempTargetPos that
            // CheckRays has just written.
            _transform.rotation = Controller.TargetRotation(transform.position, transform.rotation);
        }

        public void SetManualRotation(Quaternion rot)
        {
            _transform.rotation = rot;
        }

        #endregion

        private void RotateGraphics()
        {
            // Remains zero when there is no turner, which makes the sway roll below zero as well.
            var velocityDirection = Vector3.zero;
            if (shipModelTurner != null)
            {
                var turnThisTransform = shipModelTurner.transform;
                velocityDirection = turnThisTransform.forward;
                // LookRotation cannot use a zero vector, so the turner keeps its heading while the
                // ship is at rest.
                if (_rigidbody.velocity != Vector3.zero)
                {
                    var targetRotation = Quaternion.LookRotation(_rigidbody.velocity, Vector3.up);
                    turnThisTransform.rotation = Quaternion.RotateTowards(turnThisTransform.rotation, targetRotation,
                        Model.maxTurnAngle);
                }
            }

            if (shipModelSwayer != null)
            {
                var forwardDirection = _transform.right;
                var turnThisTransform = shipModelSwayer.transform;
                var aoV = Vector3.zero;
                var dot = Vector3.Dot(velocityDirection, forwardDirection);

                // A dead zone of ±0.02 stops tiny sideways drift from rolling the model.
                if (dot > 0.02f || dot < -0.02f)
                {
                    // The roll is 80 degrees times the dot product, so a dot of 0.5 gives a
                    // 40-degree roll.
                    aoV = new Vector3(0, 0, 80 * dot);
                }

                // This steps from the target roll toward the current roll by at most 20°, so the
                // result always ends within 20° of the target roll.
                turnThisTransform.localRotation =
                    Quaternion.RotateTowards(Quaternion.Euler(aoV), turnThisTransform.localRotation, 20f);
            }
        }

        #region updateStuff

        public void FixedUpdate()
        {
            var thisTransform = _transform;
            var pos = thisTransform.position;
            // Ships at a planar distance of 180 units or more from the camera (32400 squared) are
            // skipped unless AlwaysProcess is set.
            if (CanMove == false || (!Model.AlwaysProcess && GameView.Instance.LevelView.Controller.GetPlanarSquareDistanceToCam(pos) >= Mathf.Pow(180.0f, 2.0f))) return;
            if (Controller.CheckEndOfPath(pos) && OnEndOfPathReached != null)
            {
                OnEndOfPathReached();
                return;
            }

            CheckRays();
            SetRotation();
            // The force acts along local z, so it follows the rotation set just above.
            _rigidbody.AddRelativeForce(0, 0, Model.Speed);
            RotateGraphics();
        }

        #endregion

        #region animation

        public void SetAnimationLock(bool newLock)
        {
            Controller.SetAnimationLock(newLock);
        }

        public void StartUpwardsAnim(GameObject newParent)
        {
            // The scale is saved before reparenting, because setting parent keeps the world
            // transform and can change localScale.
            scaleSaver = _transform.localScale;
            _transform.position = newParent.transform.position;
            _transform.rotation = newParent.transform.rotation;
            shipModelTurner.transform.localRotation = Quaternion.identity;
            shipModelSwayer.transform.localRotation = Quaternion.identity;
            _transform.localScale = scaleSaver;
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;

            // The ship is reparented last, after the pose and velocities have been reset in world
            // space.
            _transform.parent = newParent.transform;
        }

        public void StopUpwardsAnim()
        {
            // Without a level view, the ship's pose and scale stay unchanged.
            if (GameView.Instance.LevelView == null) return;
            _transform.rotation = Quaternion.identity;
            // The y value is one layer above the current one; with an interval of 10 and layer 2,
            // y becomes 30.
            _transform.position = new Vector3
                (transform.position.x + RealRandom.Next(0, 2 * 14) - 14,
                    PlayerSettings.Level_Y_Interval * (GameView.Instance.LevelView.CurrentLayer + 1) ,
                    transform.position.z + RealRandom.Next(0, 2 * 14) - 14);
            _transform.localScale = scaleSaver;
        }

        #endregion

        #endregion
    }
}
