/*
 * Holds movement state shared by MovementController, which writes most of it, and MovementView,
 * which reads it every physics step. Public fields are inspector tuning values for dive and crash
 * motion, while properties carry runtime state such as the collider, its original physic material,
 * the current mode and the dive geometry. Owner can only be assigned through SetOwner.
 */
namespace Evdarel
{
    using System;
    using UnityEngine;

    [Serializable]
    public class MovementModel : BaseModel
    {
        public int PlayerID;

        public bool CanMove { get; set; }
        public bool AnimLock { get; set; }
        public bool SwayLock { get; set; }

        public MovementType MyMovementType { get; set; }
        private ISkyActorView owner;

        [Header("Dive Physics")]
        public PhysicMaterial DivingPhysics;
        /// <summary>
        /// Filled in MovementView.Awake from the collider's original material, so leaving DIVE
        /// restores that material.
        /// </summary>
        public PhysicMaterial StandardPhysics { get; set; }
        public Collider CollisionShape { get; set; }

        public float RelativeTurnSpeedFactor = 0.5f;

        public float CollisionSlowDown = 0.4f;
        [Header("Dive")]
        public float DiveMoveSpeed = 3000;

        /// <summary>
        /// In the view's rubber-band factor this scales the squared max radius: a smaller value
        /// makes the pull back toward the center build up faster once the ship is outside.
        /// </summary>
        public float DiveRubberBanding = 0.5f;
        public AnimationCurve RubberBandingCurve = AnimationCurve.EaseInOut(0, 0, 1f, 1f);

        public DiveManagerModel.DiveMode DivingMode { get; set; }
        public Vector3 DivingEndPos { get; set; }
        public Vector3 DivingDirection { get; set; }
        public Vector3 DiveTargetPos { get; set; }
        public Quaternion DiveCurrentRot { get; set; }
        /// <summary>
        /// Allowed dive radius; the view squares it and compares it with the squared sideways
        /// distance from DivingCenter.
        /// </summary>
        public float DiveDistToCenter { get; set; }
        /// <summary>
        /// Set by the view to the ship's position when a DIVE starts.
        /// </summary>
        public Vector3 DivingCenter { get; set; }

        [Header("Crash")]
        public float CrashMaxAngle = 20;

        /// <summary>
        /// The view uses this both to scale the crash roll wobble and as the limit passed to
        /// RotateTowards for the crash heading.
        /// </summary>
        public float CrashMaxAngleChange = 5f;
        public float CrashAngleSpeed = 2;
        public float CrashMoveSpeed = 4000;

        /// <summary>
        /// Fraction of the way the crash heading moves toward its target on each step.
        /// </summary>
        public float AngleSlerpValue = 0.04f;

        public float DiveSpeed { get; set; }
        public Vector3 CrashDir { get; set; }

        public ISkyActorView Owner
        {
            get { return this.owner; }
        }

        public void SetOwner(ISkyActorView a)
        {
            this.owner = a;
        }

        public enum MovementType
        {
            NONE,
            STANDARD,
            DIVE
        }

        public float Speed { get; set;}
        public float TurnSpeed { get; set;}
        public float TargetYRotation { get; set; }
    }
}
