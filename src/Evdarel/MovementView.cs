/*
 * Moves a Rigidbody ship from stick input and physics ticks, with MovementController writing state
 * into MovementModel. Stick input only arrives when the owner is a PlayerView: in standard mode it
 * rotates the transform directly, while in dive mode it only stores a steering vector. Each fixed
 * step then applies forward thrust, dive steering with a rubber-band pull back toward the dive
 * center, or crash drift, and afterwards rotates the child ship graphics. Camera visibility events
 * switch CanMove, and while the ship is off screen a coroutine can turn it back. SetupDiving must
 * run before dive motion so the center, direction and mode are set.
 */
namespace Evdarel
{
    using System.Collections;
    using UnityEngine;
    using Evdarel.AbstractPlayerPrefs;

    [RequireComponent(typeof(Rigidbody))]
    public class MovementView : BaseView<MovementModel, MovementController>, IMovementView
    {
        public GameObject shipModelTurner;
        public GameObject shipModelSwayer;
        /// <summary>
        /// Steering and auto-return settings are re-read on every enable, so a changed preference
        /// takes effect after the component is re-enabled.
        /// </summary>
        private string savedSteering;
        private string autoreturn;

        /// <summary>
        /// Accumulated time fed to Perlin noise so the crash roll wobbles smoothly instead of
        /// jumping.
        /// </summary>
        private float _crashTime;
        /// <summary>
        /// Heading from the previous crash step; SetupDiving seeds it and each crash step smooths
        /// from it.
        /// </summary>
        private Vector3 _prevCrashForward;

        private Transform _cameraTransform;

        private Rigidbody _rigidbody;

        /// <summary>
        /// Local scale saved by StartUpwardsAnim and restored after reparenting and again after
        /// unparenting.
        /// </summary>
        private Vector3 scaleSaver;

        public void OnEnable()
        {
            this.savedSteering = SingletonPlayerPrefs.Instance.GetString("steering", "absolute");
            this.autoreturn = SingletonPlayerPrefs.Instance.GetString("autoreturn", "on");
        }

        public override void Awake()
        {
            base.Awake();
            // A Collider is needed on this object; its current material must be captured before
            // SetMovementType below, which reads StandardPhysics.
            this.Model.CollisionShape = this.GetComponent<Collider>();
            this.Model.StandardPhysics = this.Model.CollisionShape.sharedMaterial;
            this.RegisterFixedUpdate();
            this.RegisterGameState();
            this.Controller.SetMovementAbility(true);
            // AnimLock starts on, so in the default single-player style inputLoop does nothing and
            // the graphics stay still until SetAnimationLock(false) is called.
            this.Model.AnimLock = true;
            this.Controller.SetMovementType(MovementModel.MovementType.STANDARD);
            this._rigidbody = this.GetComponent<Rigidbody>();
            // Camera.main must exist at Awake; absolute steering reads its yaw.
            this._cameraTransform = Camera.main.transform;
        }

        public void Start()
        {
            // Only ships owned by a PlayerView subscribe to stick and visibility events; any other
            // owner gets no input through this view.
            if (this.Model.Owner is PlayerView)
            {
                PlayerView pV = this.Model.Owner as PlayerView;
                pV.OnLeftStickAxis += this.OnLeftStick;
                PlayerCameraComponent.OnPlayerVisible += this.OnPlayerVisible;
                PlayerCameraComponent.OnPlayerInvisible += this.OnPlayerInvisible;
                // Calls the visible handler once with its own transform so movement starts enabled
                // without waiting for a camera event.
                this.OnPlayerVisible(this, new EventArgs<Transform>(this.transform));
            }
        }

        /// <summary>
        /// Set on every DIVE step: 0 unless the rubber band acted, otherwise between 0 and 2.
        /// </summary>
        public float RubberFactor { get; set; }
        public float Speed
        {
            get
            {
                return this.Model.Speed;
            }

            set
            {
                this.Model.Speed = value;
            }
        }
        public float TurnSpeed
        {
            get
            {
                return this.Model.TurnSpeed;
            }

            set
            {
                this.Model.TurnSpeed = value;
            }
        }

        public float DiveSpeed
        {
            get
            {
                return this.Model.DiveSpeed;
            }

            set
            {
                this.Model.DiveSpeed = value;
            }
        }

        public void SetOwner(ISkyActorView owner)
        {
            this.Model.SetOwner(owner);
        }

        public override void OnDestroy()
        {
            UnregisterFixedUpdate();
            // Undoes the subscriptions made in Start; the PlayerCameraComponent events are static,
            // so a missed unsubscribe would keep this destroyed view in their delegate lists.
            if (Model.Owner is PlayerView)
            {
                PlayerView pV = this.Model.Owner as PlayerView;
                pV.OnLeftStickAxis -= this.OnLeftStick;
                PlayerCameraComponent.OnPlayerVisible -= this.OnPlayerVisible;
                PlayerCameraComponent.OnPlayerInvisible -= this.OnPlayerInvisible;
            }
            base.OnDestroy();
        }

        public override void OnFixedUpdate()
        {
            this.inputLoop(Time.fixedDeltaTime);
        }

        private void inputLoop(float timeStep)
        {
            // Skips the whole step while movement is disabled, or while the animation lock is on
            // in the default single-player style.
            if ((GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT && this.Model.AnimLock) || !this.Model.CanMove)
            {
                return;
            }

            // In standard mode Speed is applied as a plain relative force with no timeStep or mass
            // scaling; the dive branches below scale by both.
            Vector3 forwardVel = Vector3.forward * this.Model.Speed;

            if (this.Model.MyMovementType == MovementModel.MovementType.DIVE)
            {
                // SetupDiving resets DiveSpeed to 0, so there is no forward push in a dive until
                // something raises DiveSpeed.
                forwardVel = Vector3.forward * this.Model.DiveSpeed * timeStep;
                if (this.Model.DivingMode == DiveManagerModel.DiveMode.DIVE)
                {
                    Vector3 distFromCenter = this.Model.DivingCenter - this._rigidbody.position;
                    // Keeps only the part of the offset at right angles to the ship's forward, so
                    // progress along the dive path does not count as drifting from the center.
                    distFromCenter = Vector3.ProjectOnPlane(distFromCenter, this.transform.forward);
                    float currentRadius = distFromCenter.sqrMagnitude;
                    // Both sides are squared so the comparison needs no square root.
                    float maxRadius = this.Model.DiveDistToCenter*this.Model.DiveDistToCenter;
                    Vector3 targetVelocity = this.Model.DiveTargetPos * this.Model.DiveMoveSpeed * timeStep;
                    // DiveTargetPos is the unit stick direction in local space; VelocityChange
                    // makes it independent of mass, e.g. DiveMoveSpeed 3000 with a 0.02 step adds
                    // 60 units/s of sideways speed per step.
                    this._rigidbody.AddRelativeForce(targetVelocity, ForceMode.VelocityChange);
                    this._rigidbody.AddRelativeForce(forwardVel * this._rigidbody.mass);

                    this.RubberFactor = 0f;
                    distFromCenter.Normalize();
                    Vector3 relVelocity = Vector3.ProjectOnPlane(this._rigidbody.velocity, this.transform.forward);
                    float rubberFac;
                    // distFromCenter now points toward the center, so a dot below -0.6 means the
                    // sideways velocity points largely away from it; the band acts only outside
                    // the radius and only while moving outward.
                    if (currentRadius > maxRadius && Vector3.Dot(relVelocity.normalized, distFromCenter) < -0.6f )
                    {
                        // Factor = (r² - R²) / (R² * DiveRubberBanding), capped at 2. E.g. R = 10,
                        // r² = 125, banding 0.5: 25 / 50 = 0.5. With a zero radius the division
                        // gives infinity and the cap yields 2.
                        rubberFac = Mathf.Min(2, (currentRadius - maxRadius)/(maxRadius*this.Model.DiveRubberBanding));
                        // Takes out the sideways velocity, adds a pull toward the center of the
                        // same speed times the factor, then puts it back; the forward velocity is
                        // untouched. With factor 1 and purely outward motion, the sideways drift
                        // cancels out.
                        this._rigidbody.velocity -= relVelocity;
                        float relMag = relVelocity.magnitude;
                        relVelocity += (distFromCenter * relMag*rubberFac);
                        this._rigidbody.velocity += relVelocity;
                        this.RubberFactor = rubberFac;
                    }
                }
                else if (this.Model.DivingMode == DiveManagerModel.DiveMode.CRASH)
                {
                    // Stick crash steering is added to the forward push, and both are scaled by
                    // mass so the resulting acceleration does not depend on the ship's mass.
                    Vector3 crashForce = this.Model.CrashDir * this.Model.CrashMoveSpeed * timeStep;
                    forwardVel += crashForce;
                    this._rigidbody.AddRelativeForce(forwardVel * this._rigidbody.mass);
                }
            }
            else
            {
                this._rigidbody.AddRelativeForce(forwardVel);
            }
            
            // Graphics are rotated after the forces of this step have been applied.
            this.RotateGraphics();
        }


        private void OnPlayerVisible(object sender, EventArgs<Transform> e)
        {
            // The camera events fire for any tracked transform, so each view reacts only to its
            // own.
            if (e.Value.Equals(this.transform))
            {
                this.Controller.SetMovementAbility(true);
            }
        }

        private void OnPlayerInvisible(object sender, EventArgs<Transform> e)
        {
            if (e.Value.Equals(this.transform))
            {
                this.Controller.SetMovementAbility(false);
                // Auto-return is on unless the saved setting is exactly "off"-like, i.e. anything
                // other than "on" disables it.
                if (this.autoreturn == "on" && this.Model.Owner is PlayerView)
                {
                    this.GoBackToLevel();
                }
            }
        }

        public void SetMovementAbility(bool val)
        {
            this.Controller.SetMovementAbility(val);
        }

        private void RotateGraphics()
        {
            // Either lock freezes all graphic rotation, in standard and dive mode alike.
            if (!this.Model.AnimLock && !this.Model.SwayLock)
            {
                if (this.Model.MyMovementType == MovementModel.MovementType.STANDARD)
                {
                    Vector3 turnerForward = Vector3.zero;
                    if (this.shipModelTurner != null)
                    {
                        turnerForward = this.shipModelTurner.transform.forward;
                        // Without this check a zero velocity would give LookRotation a zero
                        // vector.
                        if (this._rigidbody.velocity != Vector3.zero)
                        {
                            Quaternion targetRotation = Quaternion.LookRotation(this._rigidbody.velocity, Vector3.up);
                            // TurnSpeed is used here as a maximum number of degrees per call, with
                            // no time scaling.
                            this.shipModelTurner.transform.rotation = Quaternion.RotateTowards(this.shipModelTurner.transform.rotation, targetRotation, this.Model.TurnSpeed);
                        }
                    }
                    Vector3 swayerSwayRot = Vector3.zero;
                    // A dead zone of ±0.02 keeps tiny sideways headings from tilting the ship.
                    if (Vector3.Dot(turnerForward, this.transform.right) > 0.02f || Vector3.Dot(turnerForward, this.transform.right) < -0.02f)
                    {
                        // Bank angle is 80° times the sideways part of the heading, e.g. a heading
                        // fully along the right axis gives 80° of roll, and a half-sideways one
                        // gives 40°.
                        swayerSwayRot = new Vector3(0, 0, 80f * Vector3.Dot(turnerForward, this.transform.right));
                    }
                    // Starts from the target bank and moves at most 20° toward the current
                    // rotation, so the result is never more than 20° from the target.
                    this.shipModelSwayer.transform.localRotation = Quaternion.RotateTowards(Quaternion.Euler(swayerSwayRot), this.shipModelSwayer.transform.localRotation, 20f);
                }
                else if (this.Model.MyMovementType == MovementModel.MovementType.DIVE)
                {
                    // In a dive the child models go back to neutral, and only the body transform
                    // is rotated.
                    this.shipModelSwayer.transform.localRotation = Quaternion.identity;
                    if (this.shipModelTurner != null)
                    {
                        this.shipModelTurner.transform.localRotation = Quaternion.identity;
                    }
                    if (this.Model.DivingMode == DiveManagerModel.DiveMode.CRASH)
                    {
                        this._crashTime += Time.deltaTime;
                        // Noise in roughly 0..1 is mapped to about -1..1 and scaled by
                        // CrashMaxAngleChange, giving a slow roll wobble in degrees around the
                        // forward axis.
                        float randomAng = (2f * Mathf.PerlinNoise(63149, this._crashTime) - 1f) * this.Model.CrashMaxAngleChange;
                        Quaternion randomQ = Quaternion.AngleAxis(randomAng, Vector3.forward);
                        // The wobbled up vector is turned into local space and used as the up hint
                        // for the final look rotation.
                        Vector3 randomDir = transform.InverseTransformDirection(randomQ * Vector3.up);
                        Vector3 targetEuler = this.Model.CrashDir * this.Model.CrashMaxAngle;
                        // The heading starts as straight down and is tilted by stick input:
                        // CrashDir.y pitches about x and CrashDir.x rolls about z, e.g. a stick
                        // fully right with CrashMaxAngle 20 tilts the heading 20° about z.
                        Vector3 targetAngle = Quaternion.Euler(targetEuler.y, 0, -targetEuler.x) * Vector3.down;
                        // Smoothed twice: first by a partial slerp from the last heading, then
                        // held within CrashMaxAngleChange of it by RotateTowards.
                        targetAngle = Vector3.Slerp(this._prevCrashForward, targetAngle, this.Model.AngleSlerpValue);
                        targetAngle = Vector3.RotateTowards(this._prevCrashForward, targetAngle, this.Model.CrashMaxAngleChange, 0).normalized;
                        this._prevCrashForward = targetAngle;
                        this.transform.rotation = Quaternion.LookRotation(targetAngle, randomDir);
                    }
                }
            }
        }

        private void OnLeftStick(Vector2 axis)
        {
            // Input is dropped while the game is paused or movement is disabled.
            if (GameView.Instance.Paused)
            {
                return;
            }
            if (!Model.CanMove)
            {
                return;
            }
            if (this.Model.MyMovementType == MovementModel.MovementType.STANDARD)
            {
                // Any stored value other than "relative", including "absolute", uses absolute
                // steering.
                if (this.savedSteering == "absolute")
                {
                    this.levelSteeringAbsolute(axis);
                }
                else if (this.savedSteering == "relative")
                {
                    this.levelSteeringRelative(axis);
                }
                else
                {
                    this.levelSteeringAbsolute(axis);
                }
            }
            else if (this.Model.MyMovementType == MovementModel.MovementType.DIVE)
            {
                // In a dive the stick only stores a steering vector; inputLoop turns it into
                // forces on the next fixed step.
                if (this.Model.DivingMode == DiveManagerModel.DiveMode.DIVE)
                {
                    this.Controller.CalculateDiveTargetPos(axis);
                }
                else if (this.Model.DivingMode == DiveManagerModel.DiveMode.CRASH)
                {
                    this.Controller.SetCrashSteering(axis);
                }
            }
        }

        public void GoBackToLevel()
        {
            // StartCoroutine needs an active, enabled component, so an inactive ship gets no
            // return routine.
            if (this.isActiveAndEnabled)
            {
                this.StartCoroutine(this.GoBackToLevelRoutine());
            }
        }

        IEnumerator GoBackToLevelRoutine()
        {
            // A constant full-right input turns the ship every frame until a visibility event sets
            // CanMove again; inputLoop adds no thrust in that time, so the ship only turns.
            Vector2 planarDir = new Vector2(1, 0);
            while (!this.Model.CanMove)
            {
                this.LevelSteeringRelative(planarDir);
                yield return null;
            }
        }

        public void LevelSteeringAbsolute(Vector2 args)
        {
            this.levelSteeringAbsolute(args);
        }

        private void levelSteeringAbsolute(Vector2 args)
        {
            Controller.CalculateRotationAbsolute(args.x, args.y);
            // Target yaw is the stick angle plus the camera's yaw, so pushing up steers toward
            // where the camera faces; pitch and roll stay as they are.
            Vector3 targetRotation = new Vector3(transform.eulerAngles.x, this.Model.TargetYRotation + this._cameraTransform.eulerAngles.y, transform.eulerAngles.z);
            // Turns at most TurnSpeed degrees per second toward that yaw.
            this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, Quaternion.Euler(targetRotation), this.Model.TurnSpeed * Time.deltaTime);
        }

        public void LevelSteeringRelative(Vector2 args)
        {
            this.levelSteeringRelative(args);
        }

        private void levelSteeringRelative(Vector2 args)
        {
            Controller.CalculateRotationAbsolute(args.x, args.y);
            Vector3 keepRotation = this.transform.rotation.eulerAngles;
            // Turn rate from the stick's x only, e.g. TurnSpeed 180, factor 0.5, x = 1, step 0.02
            // gives 1.8° per call.
            keepRotation.y += args.x * this.Model.TurnSpeed * this.Model.RelativeTurnSpeedFactor * Time.deltaTime;
            this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, Quaternion.Euler(keepRotation), this.Model.TurnSpeed * Time.deltaTime);
        }
        
        public void SetupDiving(Vector3 endTarget, Vector3 goalTarget, DiveManagerModel.DiveMode diveMode, float distToCenter)
        {
            // Runs first because it sets DivingMode and DivingDirection, which the branches below
            // read.
            this.Controller.SetupDiving(diveMode, endTarget, distToCenter, this.transform.position);
            this.Model.DiveSpeed = 0f;
            if (this.Model.DivingMode == DiveManagerModel.DiveMode.DIVE)
            {
                // The dive center is the ship's position at dive start; the rubber band measures
                // from it.
                this.Model.DivingCenter = this.transform.position;
                this.transform.LookAt(endTarget);
            }
            else if (this.Model.DivingMode == DiveManagerModel.DiveMode.CRASH)
            {
                Vector3 myRotation = goalTarget - this.transform.position;
                myRotation.y = 0;
                // Forward follows the dive direction, and the up hint is the flat direction to
                // goalTarget, so the ship's top faces the goal.
                Quaternion goalRotation = Quaternion.LookRotation(this.Model.DivingDirection, myRotation);
                this.transform.rotation = goalRotation;
                // Seeds the crash smoothing with the starting heading.
                this._prevCrashForward = this.transform.forward;
            }
            this._rigidbody.velocity = Vector3.zero;
            // Physics can no longer spin the ship; from here its rotation is set only by code.
            this._rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }

        public void GotShot(Vector3 direction)
        {
            // direction is used as a world point: the ship gets an impulse of 50 pointing away
            // from it.
            this._rigidbody.AddForce(-(direction - this.transform.position).normalized * 50f, ForceMode.Impulse);
        }

        public void SetAnimationLock(bool newLock)
        {
            this.Controller.SetAnimationLock(newLock);
        }

        public void StartUpwardsAnim(GameObject newParent)
        {
            // Snaps to the new parent's pose and zeroes the child model rotations; after
            // reparenting the local scale is written back, because setting parent keeps the world
            // scale and so changes the local one.
            this.scaleSaver = this.transform.localScale;
            // The lock stops graphic rotation and, in the default single-player style, the whole
            // physics step.
            this.SetAnimationLock(true);
            this.transform.position = newParent.transform.position;
            this.transform.rotation = newParent.transform.rotation;
            if (this.shipModelTurner != null)
            {
                this.shipModelTurner.transform.localRotation = Quaternion.identity;
            }
            this.shipModelSwayer.transform.localRotation = Quaternion.identity;
            this.transform.parent = newParent.transform;
            this.transform.localScale = this.scaleSaver;
            this._rigidbody.velocity = Vector3.zero;
            this._rigidbody.angularVelocity = Vector3.zero;
        }

        public void StopUpwardsAnim()
        {
            this.SetAnimationLock(false);
            this.transform.parent = null;
            this.transform.rotation = Quaternion.identity;
            // Height snaps to the current layer, e.g. layer 2 with an interval of 50 gives y =
            // 100.
            this.transform.position = new Vector3(transform.position.x, GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval, transform.position.z);
            // Relies on StartUpwardsAnim having run first; otherwise scaleSaver is still the zero
            // vector.
            this.transform.localScale = this.scaleSaver;
        }
    }
}
