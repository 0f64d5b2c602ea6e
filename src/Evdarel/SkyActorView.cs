/*
 * Unity view for a flying actor that sits between the scene and a model and controller pair.
 * Collisions, triggers and particle hits are filtered here and then forwarded to the controller,
 * while health, armor and special modes are read from the model or changed through the controller.
 * Awake captures the transform, rigidbody, colliders, original speed and collision damage,
 * subscribes to the model's death and health events and registers for state and update callbacks,
 * and OnDestroy undoes these. The boost ramp in OnFixedUpdate and the speed-over-time coroutine
 * change speed through SetSpeed, while the dive coroutine writes Model.speed directly. A short
 * attacker history is kept newest first, and the dive and vanish coroutines end the actor's flight
 * by steering it down and then destroying it or parking it below the level.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Actors.Interfaces;
using Actors.AI;
using Evdarel;
using Evdarel.Interfaces;
using Evdarel.Items;
using UnityEngine;
using Utils;

#endregion

namespace Evdarel
{
    public class SkyActorView<M, C> : BaseView<M, C>, ISkyActorView
        where M : SkyActorModel
        where C : SkyActorController<M>, new()
    {
        public event EventHandler<EventArgs<Sprite, float>> OnWeaponChanged;

        public event EventHandler<EventArgs<ISkyActorView>> OnBeingDestroyed;

        public event EventHandler<EventArgs<Collision>> OnBeingHit;

        public event EventHandler<EventArgs<ISkyActorView>> OnBeingShot;

        public event EventHandler<EventArgs<ISkyActorView>> OnFriendlyFire;

        /// <summary>
        ///     Bool sent is targetted or not
        /// </summary>
        public event EventHandler<EventArgs<bool>> OnHooked;

        public event EventHandler<EventArgs<float>> OnHealthChanged;

        private Transform _transform;
        private bool _isDestroyed;
        /// <summary>
        /// Rigidbody isKinematic as captured in Awake; IsHooked restores it when the actor is
        /// released.
        /// </summary>
        private bool _wasKinematic;
        private bool _hooked;
        private HarpoonGunView hookedBy;
        private float originalDealingCollisionDamage;
        protected float originalSpeed;
        private TrailRenderer[] trails;
        /// <summary>
        /// Each trail's original time, captured in iniTrails, so lockTrails can restore it after it
        /// has been set to infinity.
        /// </summary>
        private float[] trailTimes;
        private List<Collider> myColliders;
        /// <summary>
        /// Boost ramp state shared by SetBoosting and OnFixedUpdate: boostStarted marks the rising
        /// phase, boostTime counts seconds along the ramp, and boostLerp is the 0..1 position used
        /// to blend between originalSpeed and originalSpeed * boostFactor.
        /// </summary>
        private bool boostStarted;
        private float boostTime;
        private float durationToReach;
        private float boostFactor;
        private float boostLerp;
        /// <summary>
        /// Handle of the coroutine started by GoDive, kept so StopDive can stop it.
        /// </summary>
        private Coroutine diveRoutine;

        [SerializeField]
        private bool _isDraggable = true;

        [SerializeField]
        protected float CollisionRotation = 2f;

        /// <summary>
        /// Copied from the transform in every OnUpdate, so it holds the position from the most
        /// recent update rather than the live value.
        /// </summary>
        public Vector3 Position { get; private set; }

        public Transform myTransform
        {
            // Returns null once OnDestroy has run, so handlers invoked during destruction see no
            // transform.
            get { return _isDestroyed ? null : _transform; }
        }

        public ActorType ActorType
        {
            get { return Model.myType; }
        }

        public SkyActorModel.AdditionalActorInformation AdditionalActorType
        {
            get { return Model.AdditionalActorInfo; }
        }

        public bool IsDraggable
        {
            get { return _isDraggable; }
        }

        public bool IsHooked
        {
            get { return _hooked; }
            // Acts only on a real change: OnHooked is raised only for draggable actors, and on
            // release the kinematic flag saved in Awake is put back.
            set
            {
                if (_hooked == value)
                    return;

                _hooked = value;

                if (OnHooked != null && IsDraggable)
                    OnHooked(this, new EventArgs<bool>(value));

                if (!value && myRigidbody != null)
                    myRigidbody.isKinematic = _wasKinematic;
            }
        }

        /// <summary>
        /// Besides releasing the hook, turns all cached colliders back on.
        /// </summary>
        public void Unhook()
        {
            IsHooked = false;
            SetColliders(true);
        }

        public UIHealthCircleFollower UIHealthCircle { get; set; }

        public HarpoonGunView HookedBy
        {
            get { return hookedBy; }
            set { hookedBy = value; }
        }

        public Rigidbody myRigidbody { get; private set; }

        public MovementView Movement
        {
            get { return null; }
        }

        public float MaxHealth
        {
            get { return Model.healthSystem.MaxHealth; }
        }

        public float CurrentHealth
        {
            get { return Model.healthSystem.Health; }
        }

        public bool IsInvulnerable
        {
            get { return Model.IsInvulnerable; }
            set { Model.IsInvulnerable = value; }
        }

        public float DealingCollisionDamage
        {
            get { return Model.DealingCollisionDamage; }
            set { Model.DealingCollisionDamage = value; }
        }

        public bool Dived { get; set; }

        public List<Collider> MyColliders
        {
            get { return myColliders; }
            set { myColliders = value; }
        }

        public bool IsBoosting { get; private set; }

        public bool IsGasing { get; private set; }

        /// <summary>
        /// -1 means no layer assigned; OnEnable fills it from the level's current layer only while
        /// it is -1, and GoDive sets it back to -1.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int currentLayer = -1;

        public int CurrentLayer
        {
            get { return currentLayer; }
        }

        /// <summary>
        /// AddAttacker trims while the count is at least this value, so the history holds at most
        /// one less; with 20 it keeps 19 attackers.
        /// </summary>
        public int LastHitHistoryLength = 20;
        /// <summary>
        /// Multiplies damage this actor receives in GotAttackedBy; StartRage sets it and EndRage
        /// returns it to 1.
        /// </summary>
        public float ownDamageMultiplier = 1f;

        public virtual void SetUpDataFromGoogle()
        {
        }

        /// <summary>
        /// On switches armor to the model's base armor, off sets it to 0.
        /// </summary>
        public void ToggleArmor(bool armortoggle)
        {
            if (armortoggle)
                Model.SetArmor(Model.baseArmor);
            else
                Model.SetArmor(0);
        }

        /// <summary>
        ///     Will boost the actor with the given factor over time.
        /// </summary>
        /// <param name="isBoosting">Target Boost state</param>
        /// <param name="_boostfactor">Target Boost Factor</param>
        /// <param name="_durationToReach">Duration in sec to reach the boost state</param>
        public void SetBoosting(bool isBoosting, float _boostfactor, float _durationToReach)
        {
            // A second start request while the ramp is still rising is ignored. Starting again
            // during the ramp-down resumes from the current boostTime rather than from zero.
            if (isBoosting)
            {
                if (boostStarted)
                    return;

                boostStarted = true;
                durationToReach = _durationToReach;
                boostFactor = _boostfactor;
            }
            else if (boostStarted)
            {
                boostStarted = false;
                boostLerp = -1;

                SetSpeed(originalSpeed);
                boostTime = 0;
            }

            IsBoosting = isBoosting;
        }

        /// <summary>
        /// Has no effect while hooked or after a previous dive. Dived and IsInvulnerable stay true
        /// afterwards, since nothing in this class clears them.
        /// </summary>
        public virtual void GoDive(float duration, bool destroy = true)
        {
            if (IsHooked)
                return;

            if (Dived)
                return;

            currentLayer = -1;
            Dived = true;
            IsInvulnerable = true;

            if (UIHealthCircle != null)
                UIHealthCircle.gameObject.SetActive(false);

            // Unfreezes the body and hands it to gravity so the forces added in GoDiveRoutine move
            // it freely.
            myRigidbody.constraints = RigidbodyConstraints.None;
            myRigidbody.isKinematic = false;
            myRigidbody.useGravity = true;

            diveRoutine = StartCoroutine(GoDiveRoutine(duration, destroy));
        }

        public void SetColliders(bool active)
        {
            if (myColliders == null)
                return;

            foreach (Collider col in myColliders)
            {
                if (col == null)
                    continue;

                col.enabled = active;
            }
        }

        /// <summary>
        /// Compares squared extent lengths, so no square root is needed. The strict comparison
        /// keeps the first collider on ties, and an empty list returns null.
        /// </summary>
        public Collider GetLargestCollider()
        {
            var maxSQr = 0f;
            Collider mxC = null;

            foreach (Collider col in myColliders)
                if (col.bounds.extents.sqrMagnitude > maxSQr)
                {
                    maxSQr = col.bounds.extents.sqrMagnitude;
                    mxC = col;
                }

            return mxC;
        }

        /// <summary>
        /// Mesh renderers are hidden at once, while VanishRoutine fades the trails and then
        /// destroys the GameObject.
        /// </summary>
        public void Vanish(float duration)
        {
            var mr = GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer meshRenderer in mr)
                meshRenderer.enabled = false;
            StartCoroutine(VanishRoutine(duration));
        }

        private IEnumerator VanishRoutine(float duration)
        {
            // The start and end colours of the first trail drive the fade for every trail, so all
            // trails end at those colours with alpha 0.
            if (trails != null && trails.Length > 0 && trails[0] != null)
            {
                Color startIniColor = trails[0].startColor;
                Color endIniColor = trails[0].endColor;

                Color startTargetColor = startIniColor;
                startTargetColor.a = 0.0f;
                Color endTargetColor = endIniColor;
                endTargetColor.a = 0.0f;

                var t = 0f;
                for (float c = 0; c < duration; c += Time.deltaTime)
                {
                    t = Mathf.InverseLerp(0f, duration, c);

                    foreach (var tr in trails)
                    {
                        tr.startColor = Color.Lerp(startIniColor, startTargetColor, t);
                        tr.endColor = Color.Lerp(endIniColor, endTargetColor, t);
                    }

                    yield return null;
                }

                // Sets the exact target colours, because the loop stops before t reaches 1.
                foreach (var tr in trails)
                {
                    tr.startColor = startTargetColor;
                    tr.endColor = endTargetColor;
                }

                yield return null;
            }
            else
            {
                // Without trails there is nothing to fade, so the routine just waits the same
                // duration before destroying.
                yield return new WaitForSeconds(duration);
            }

            Destroy(gameObject);
        }

        public void StopDive()
        {
            // Stops the routine that GoDive started, if there is one.
            if (diveRoutine != null)
                StopCoroutine(diveRoutine);
        }

        /// <summary>
        /// First eases speed and rotation toward a target for duration seconds, then keeps pushing
        /// forward until the actor drops below the target height, and finally vanishes it or parks
        /// it.
        /// </summary>
        private IEnumerator GoDiveRoutine(float duration, bool destroy = true)
        {
            float initalSpeed = Model.speed;

            Quaternion origRot = transform.rotation;

            // This first target comes from the landing hinge object, but each loop step below
            // replaces it with the dummy actor's position, or the origin when there is no dummy.
            Vector3 targetPos =
                GameObjectHolder.Instance.RequestGameObject(GameObjectHolder.GameObjectType.LandingAirplaneHinge)
                    .transform.position;
            Vector3 dirToGranaria = targetPos - myTransform.position;
            Quaternion targetRot = Quaternion.LookRotation(dirToGranaria);

            myRigidbody.velocity = Vector3.zero;

            for (float c = 0; c < duration; c += Time.deltaTime)
            {
                // Waiting inside the loop body keeps c from advancing while the game is paused, so
                // the dive timing only counts unpaused frames.
                while (GameView.Instance.Paused)
                    yield return null;

                targetPos = SkyActorModel.DummySkyActor == null
                    ? Vector3.zero
                    : SkyActorModel.DummySkyActor.myTransform.position;
                dirToGranaria = targetPos - myTransform.position;
                targetRot = Quaternion.LookRotation(dirToGranaria);

                var t = Mathf.InverseLerp(0f, duration, c);
                float tsin = 0;

                // A missing curve, or one that evaluates to about zero at both 0 and 1, falls back
                // to an exponential ease-in.
                if (Model.DiveEasing == null ||
                    Math.Abs(Model.DiveEasing.Evaluate(0)) < Mathf.Epsilon &&
                    Math.Abs(Model.DiveEasing.Evaluate(1)) < Mathf.Epsilon)
                    tsin = Ease.GetEase(Ease.EaseFunctions.ExponentialEaseIn, t, 0f, 1f);
                else
                    tsin = Ease.GetEase(Model.DiveEasing, t, 0f, 1);

                // With initial speed 10, FinalDiveSpeed 50 and an eased value of 0.5, the model
                // speed becomes 30 for this frame.
                Model.speed = Mathf.Lerp(initalSpeed, Model.FinalDiveSpeed, tsin);
                transform.rotation = Quaternion.Lerp(origRot, targetRot, tsin);
                myRigidbody.AddRelativeForce(Vector3.forward * Model.speed, ForceMode.Acceleration);
                yield return null;
            }

            transform.rotation = targetRot;
            // The exit test uses the last target taken inside the loop, so the descent ends just
            // below that height.
            while (myTransform.position.y >= targetPos.y)
            {
                while (GameView.Instance.Paused)
                    yield return null;

                myRigidbody.AddRelativeForce(Vector3.forward * Model.speed);

                // Within 200 units above the target the actor shrinks by 5% each frame, for
                // example scale 1 becomes 0.95, then 0.9025.
                if (myTransform.position.y < targetPos.y + 200)
                    if (myTransform.localScale.x > 0.0f)
                        myTransform.localScale *= 0.95f;

                yield return null;
            }

            if (destroy)
            {
                Vanish(2);
            }
            else
            {
                // Ends every coroutine on this component, including this one and any pending
                // vanish or damage reset, before moving the actor to y -400 with a reset body.
                StopAllCoroutines();
                Vector3 v = transform.position;
                v.y = -400f;
                transform.position = v;
                ResetRigidbody();
            }
        }

        /// <summary>
        /// Restores level flight: no gravity, no pitch or roll, fixed height and no remaining
        /// motion.
        /// </summary>
        protected void ResetRigidbody()
        {
            myRigidbody.useGravity = false;
            myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ |
                                      RigidbodyConstraints.FreezePositionY;

            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// _transform is set before anything else, so myTransform is already valid when the
        /// colliders are collected below.
        /// </summary>
        public override void Awake()
        {
            _transform = transform;
            base.Awake();
            originalSpeed = Model.speed;

            Model.OnDeath += OnDeath;

            // Every health change runs UpdateParticleSystems, which raises OnHealthChanged and
            // feeds the damage shower.
            Model.healthSystem.OnHealthChanged += UpdateParticleSystems;

            RegisterGameState();
            RegisterUpdate();

            // Only the player receives fixed updates, so the boost ramp and the velocity clamp in
            // OnFixedUpdate run only for a PlayerView; OnDestroy checks the same condition when
            // unregistering.
            if (this is PlayerView)
                RegisterFixedUpdate();

            myRigidbody = GetComponent<Rigidbody>();

            originalDealingCollisionDamage = Model.DealingCollisionDamage;

            lastHitStack = new LinkedList<ISkyActorView>();

            myColliders = myTransform.gameObject.GetComponentsInChildren<Collider>().ToList();

            // Captured only when a rigidbody exists; otherwise _wasKinematic stays false.
            if (myRigidbody != null)
                _wasKinematic = myRigidbody.isKinematic;
        }

        public virtual void Start()
        {
            if (GameView.Instance != null && GameView.Instance.LevelView != null)
                GameView.Instance.LevelView.ActorManager.Register(this);
        }

        /// <summary>
        /// Replaces any existing health circle with a new one from the item manager's prefab and
        /// subscribes it to health changes. Within this class only SetBaseHealth calls it, for a
        /// PlayerView.
        /// </summary>
        protected void setUphealthBar()
        {
            if (ItemManagerView.Instance == null ||
                Model.NoHealthBar)
                return;

            // The old circle is unsubscribed and its GameObject removed from the scene.
            if (UIHealthCircle != null)
            {
                Model.healthSystem.OnHealthChanged -= UIHealthCircle.OnHealthChanged;
                Destroy(UIHealthCircle.gameObject);
            }

            GameObject go = Instantiate(ItemManagerView.Instance.Model.UIHealthCircle.gameObject,
                                        transform.position,
                                        Quaternion.identity);

            UIHealthCircle = go.GetComponent<UIHealthCircleFollower>();
            // The collision damage in force at this point becomes the value that
            // ResetDealingDamage restores later.
            originalDealingCollisionDamage = Model.DealingCollisionDamage;

            UIHealthCircle.SetUp(transform, Model.HealthBarSize, Model.HealthBarThickness,
                                 Model.HealthBarLinearSegmentPadding);

            Model.healthSystem.OnHealthChanged += UIHealthCircle.OnHealthChanged;
        }

        /// <summary>
        /// A delay of zero or less restores the damage and ends the boost at once; otherwise
        /// ResetDealingDamageRoutine waits for the delay.
        /// </summary>
        public void ResetDealingDamage(float delay)
        {
            if (delay <= 0)
            {
                DealingCollisionDamage = originalDealingCollisionDamage;
                SetBoosting(false, 1f, delay);
            }
            else
            {
                StartCoroutine(ResetDealingDamageRoutine(delay));
            }
        }

        private IEnumerator ResetDealingDamageRoutine(float delay)
        {
            var time = Time.time;
            float pauseTime = 0;

            bool pauseTimeSet = false;

            // Counts the delay only while the state is LEVEL. Time spent elsewhere is added to the
            // start time once LEVEL returns, so with a 3 second delay and a 2 second pause in the
            // middle, the reset happens 5 seconds after the call.
            yield return new WaitUntil(() =>
                                       {
                                           var isLevel = GameView.Instance.CurrentState == GameModel.State.LEVEL;

                                           if (!isLevel)
                                           {
                                               if (pauseTimeSet)
                                                   return false;

                                               pauseTimeSet = true;
                                               pauseTime = Time.time;
                                               return false;
                                           }

                                           if (pauseTimeSet)
                                           {
                                               var td = Time.time - pauseTime;
                                               time += td;
                                               pauseTimeSet = false;
                                           }

                                           var t = Time.time - time;
                                           var isInTime = t >= delay;
                                           return isInTime;
                                       });

            DealingCollisionDamage = originalDealingCollisionDamage;
            SetBoosting(false, 1f, 0.4f);
        }

        /// <summary>
        /// Runs once; later calls return early, so trails added after the first OnEnable are not
        /// tracked.
        /// </summary>
        private void iniTrails()
        {
            if (trails != null)
                return;

            trails = myTransform.gameObject.GetComponentsInChildren<TrailRenderer>();
            trailTimes = new float[trails.Length];
            for (int i = 0; i < trails.Length; i++)
                trailTimes[i] = trails[i].time;
        }

        private void lockTrails(bool lockIt)
        {
            if (trails == null || trails.Length <= 0)
                return;

            for (int i = 0; i < trails.Length; i++)
            {
                // An infinite time keeps every trail segment visible, which freezes the trail
                // while the game is paused or on a story screen.
                if (lockIt)
                    trails[i].time = Mathf.Infinity;
                else
                    trails[i].time = trailTimes[i];
            }
        }

        public void Outline(bool outline)
        {
        }

        /// <summary>
        /// Sends the missing share of health as a percentage to the particle shower; with a
        /// Percentage of 0.25 the shower receives 75.
        /// </summary>
        public void UpdateParticleSystems()
        {
            if (OnHealthChanged != null)
                OnHealthChanged.Invoke(this, new EventArgs<float>(CurrentHealth));

            if (GetComponent<ParticleLifeShower>() != null)
            {
                var currentHealthInPercent = 100f - 100f * Model.healthSystem.Percentage;

                GetComponent<ParticleLifeShower>().UpdateParticleSystems(currentHealthInPercent);
            }
        }

        protected virtual void OnDisable()
        {
            if (UIHealthCircle != null)
                UIHealthCircle.Hide();
        }

        public virtual void OnEnable()
        {
            // Takes the level's current layer only while no layer has been assigned yet.
            if (currentLayer == -1 && GameView.Instance != null &&
                GameView.Instance.LevelView != null)
                currentLayer = GameView.Instance.LevelView.CurrentLayer;

            Outline(false);

            // Trails are captured on the first enable, so lockTrails has data once the view has
            // been enabled.
            iniTrails();

            if (UIHealthCircle != null)
                UIHealthCircle.Show();
        }

        public override void OnDestroy()
        {
            // Set first so myTransform and IsDestroyed already report destruction to
            // OnBeingDestroyed handlers.
            _isDestroyed = true;
            if (UIHealthCircle != null)
            {
                Model.healthSystem.OnHealthChanged -= UIHealthCircle.OnHealthChanged;
                Destroy(UIHealthCircle.gameObject);
            }

            if (OnBeingDestroyed != null)
                OnBeingDestroyed(this, new EventArgs<ISkyActorView>(this));

            UnregisterGameState();
            UnregisterUpdate();

            if (this is PlayerView)
                UnregisterFixedUpdate();

            CancelInvoke();
            Model.OnDeath -= OnDeath;

            if (GameView.Instance != null && GameView.Instance.LevelView != null)
                GameView.Instance.LevelView.ActorManager.Unregister(this);

            if (UIHealthCircle != null)
                Destroy(UIHealthCircle.gameObject);
            else if (!(this is FishAIView))
                LogHelpers.Print(() => name + " to destroy UI Circle", target: DebugTargets.UICircle,
                                 level: DebugLevels.ERROR);

            base.OnDestroy();
        }

        /// <summary>
        /// PAUSE and STORY_SCREEN deactivate the controller and freeze trails; every other state,
        /// listed or default, reactivates the controller and restores the trail times.
        /// </summary>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            bool setActive, outlined;

            switch (e.Value)
            {
                case GameModel.State.LEVEL:
                case GameModel.State.DIVE:
                case GameModel.State.LEVEL_RISE:
                    outlined = false;
                    setActive = true;
                    break;
                case GameModel.State.PAUSE:
                case GameModel.State.STORY_SCREEN:
                    setActive = false;
                    outlined = true;
                    break;
                default:
                    outlined = false;
                    setActive = true;
                    break;
            }

            lockTrails(outlined);
            SetActive(setActive);
        }

        public override void OnUpdate()
        {
            Position = myTransform.position;
        }

        public override void OnFixedUpdate()
        {
            if (GameView.Instance.Paused)
                return;

            // Rising phase: with durationToReach 1 and boostFactor 2, half a second in gives
            // boostLerp 0.5 and a speed of 1.5 times originalSpeed. Reaching 1 ends the rising
            // phase, but IsBoosting stays true until SetBoosting(false) is called.
            if (boostStarted)
            {
                boostTime += Time.deltaTime;
                boostLerp = durationToReach > 0 ? Mathf.InverseLerp(0, durationToReach, boostTime) : 1f;

                var lerpSpeed = Mathf.Lerp(originalSpeed, originalSpeed * boostFactor, boostLerp);

                SetSpeed(lerpSpeed);

                if (boostLerp >= 1)
                    boostStarted = false;
            }
            else if (boostLerp > 0) // and we are not Boosting started anymore 
            {
                // The ramp-down runs 1.4 times faster than the rise, so a 1 second rise takes
                // about 0.71 seconds to fall back. InverseLerp clamps at 0, which ends this branch
                // once boostTime drops below zero.
                boostTime -= 1.4f * Time.deltaTime;
                boostLerp = Mathf.InverseLerp(0, durationToReach, boostTime);
                float lerpSpeed = Mathf.Lerp(originalSpeed, originalSpeed * boostFactor, boostLerp);

                SetSpeed(lerpSpeed);
            }
            else if (boostStarted)
            {
                boostLerp = -1;
                boostTime = 0;
                SetSpeed(originalSpeed);
                boostStarted = false;
                IsBoosting = false;
            }

            Rigidbody rb = myRigidbody;

            Vector3 vl = rb.velocity;

            // 1 << 18 is 262144, the square of 512 (1 << 9), so any velocity above 512 is scaled
            // back to exactly 512 in the same direction.
            if (vl.sqrMagnitude > 1 << 18)
            {
                vl.Normalize();
                rb.velocity = vl * (1 << 9);
            }
        }

        private void SetActive(bool isActive)
        {
            var c = Controller;
            c.SetActive(isActive);
        }

        /// <summary>
        /// Against static or kinematic bodies, turns the actor CollisionRotation degrees about Y on
        /// every physics step while contact lasts, 2 degrees by default.
        /// </summary>
        public virtual void OnCollisionStay(Collision other)
        {
            if (other.rigidbody == null || other.rigidbody.isKinematic)
                transform.rotation = Quaternion.Euler(0, CollisionRotation, 0) * transform.rotation;
        }

        public virtual void OnCollisionEnter(Collision collision)
        {
            // Bumping
            if (!Model.IsActive ||
                GameView.Instance.Paused ||
                transform == null)
                return;

            if (OnBeingHit != null)
                OnBeingHit(this, collision);

            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpAirplane,
                                                     collision.contacts[0].point);

            // Rocks, bodies without a rigidbody and kinematic bodies push the actor back from the
            // contact with force 4000; dynamic actors with one of the listed tags push with 3000.
            if (collision.transform.CompareTag("Rock") ||
                collision.rigidbody == null ||
                collision.rigidbody.isKinematic)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpRock,
                                                         collision.contacts[0].point);

                var dir = transform.position - collision.contacts[0].point;
                Vector3 a = dir.normalized;
                myRigidbody.AddForce(a * 4000);
            }
            else
            {
                if (collision.contacts.Length > 0)
                {
                    if (collision.transform.CompareTag("Enemy") ||
                        collision.transform.CompareTag("Player") ||
                        collision.transform.CompareTag("Detachable") ||
                        collision.transform.CompareTag("FortuneHunter") ||
                        collision.transform.CompareTag("Fisher"))
                    {
                        var dir = transform.position - collision.contacts[0].point;
                        myRigidbody.AddForce(dir.normalized * 3000);
                    }
                }
            }

            // The friendly-fire check comes after the bump force and OnBeingHit, so same-type
            // actors still bounce but the controller is not told when the model ignores friendly
            // fire.
            var havingActor = collision.gameObject.GetComponentInChildren<ISkyActorView>();

            if (havingActor != null && havingActor.ActorType == ActorType &&
                Model.DontCountFriendlyFire)
                return;

            var c = Controller;
            c.OnCollision(collision, myRigidbody, IsHooked);
        }

        public virtual void OnTriggerEnter(Collider other)
        {
            if (!Model.IsActive || GameView.Instance.Paused)
                return;

            // Small fish only count when this actor is not a small fish itself, and fish that
            // carry an ICannotCollect component are passed over.
            if (other.gameObject.CompareTag("SmallFish") && !gameObject.CompareTag("SmallFish"))
            {
                FishAIView f = other.gameObject.GetComponent<FishAIView>();
                ICannotCollect cc = other.gameObject.GetComponent<ICannotCollect>();

                if (f != null)
                {
                    if (cc == null)
                    {
                        var c = Controller;
                        c.FishCollected(f);
                        f.CollisionWithActor(this);
                    }
                }
                else
                {
                    Debug.LogError("Flew into a Fish, but can't get FishAIView on: " + other.gameObject, null);
                }
            }
            else if (other.gameObject.CompareTag("Portal"))
            {
                // Portal and pickup handling is left to subclasses; the hooks here do nothing.
                UsePortal(other.gameObject);
            }
            else if (other.gameObject.CompareTag("Pickup"))
            {
                PickupView puv = other.gameObject.GetComponent<PickupView>();
                if (puv != null)
                    PickupPickup(puv);
                else
                    Debug.LogError("Tried to pick up Pickup '" + other.gameObject + "' but it has no PickUpView!",
                                   null);
            }
        }

        /// <summary>
        /// Fish do not damage fish. The hit counts only when the particle's parents carry both a
        /// damage source and an actor, and it goes straight to the controller, skipping the friend,
        /// pause, invulnerability and damage-multiplier steps of GotAttackedBy.
        /// </summary>
        public void OnParticleCollision(GameObject other)
        {
            IParticleDamage pd = other.GetComponentInParent<IParticleDamage>();
            ISkyActorView pirate = other.GetComponentInParent<ISkyActorView>();
            if (this is FishAIView && pirate is FishAIView)
                return;
            if (pd != null && pirate != null)
            {
                AddAttacker(pirate);
                var c = Controller;
                c.GotAttackedBy(pirate, pd.DamagePerParticle, myRigidbody);
            }
        }

        public virtual void UsePortal(GameObject portal)
        {
        }

        public virtual void PickupPickup(PickupView puv)
        {
        }

        /// <summary>
        /// Only pirates spawn an explosion. The health circle is always removed, and the GameObject
        /// is destroyed unless the model prevents it.
        /// </summary>
        public virtual void OnDeath()
        {
            if (ActorType == ActorType.Pirate)
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion,
                                                         transform.position);

            if (UIHealthCircle != null)
                Destroy(UIHealthCircle.gameObject);

            if (Model.PreventGameObjectDestruction == false)
                Destroy(gameObject);
        }

        public IWeaponView[] GetWeapons()
        {
            IWeaponView[] weapons = GetComponentsInChildren<IWeaponView>();
            return weapons;
        }

        public virtual void RemoveWeapon(IWeaponView wpn)
        {
        }

        public virtual void ClearQueue()
        {
        }

        protected LinkedList<ISkyActorView> lastHitStack;

        public bool IsDestroyed()
        {
            return _isDestroyed;
        }

        /// <summary>
        /// Newest attacker goes first. The trim keeps the count below LastHitHistoryLength, so with
        /// 20 the oldest entry is dropped when the 20th arrives.
        /// </summary>
        public void AddAttacker(ISkyActorView sav)
        {
            lastHitStack.AddFirst(sav);

            while (lastHitStack.Count >= LastHitHistoryLength)
                lastHitStack.RemoveLast();
        }

        public ISkyActorView GetLastAttacker()
        {
            return lastHitStack.Count == 0 ? null : lastHitStack.First.Value;
        }

        public ISkyActorView[] GetLastAttackers(int len = -1)
        {
            if (ReferenceEquals(lastHitStack, null))
                return new ISkyActorView[0];

            // A negative len, or one not smaller than the history, returns the whole history
            // newest first.
            if (len < 0 || lastHitStack.Count <= len)
                return lastHitStack.ToArray();

            var arr = new List<ISkyActorView>();

            // This branch walks from First forwards, so it returns the newest len attackers,
            // newest first. With len 2 and history [C, B, A] (newest first) the
            // result is [C, B].
            LinkedListNode<ISkyActorView> n = lastHitStack.First;
            foreach (int i in Enumerable.Range(0, len))
            {
                arr.Add(n.Value);
                n = n.Next;
            }

            return arr.ToArray();
        }

        /// <summary>
        /// True only when there are at least lasthitCount entries and the newest ones are all the
        /// same reference; with 3, a history of [A, A, A, B] gives true and [A, B, A] gives false.
        /// </summary>
        protected virtual bool SameLastAttackers(int lasthitCount)
        {
            var la = GetLastAttackers(lasthitCount);
            if (la.Length < lasthitCount)
                return false;

            ISkyActorView first = la[0];
            foreach (ISkyActorView hit in la)
            {
                if (hit != first)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Events fire before the pause and invulnerability checks, so OnBeingShot can be raised
        /// even for a hit that then deals no damage.
        /// </summary>
        public virtual void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false)
        {
            if (attacker != null)
            {
                if (!FractionMatrix.Instance.CheckForFriend(ActorType, attacker.ActorType))
                {
                    if (OnBeingShot != null)
                        OnBeingShot(this, new EventArgs<ISkyActorView>(attacker));
                }
                else
                {
                    // When friendly fire is not counted, the hit is dropped, whether or not
                    // someone subscribes to OnFriendlyFire.
                    if (Model.DontCountFriendlyFire)
                        return;

                    if (OnFriendlyFire != null)
                        OnFriendlyFire(this, new EventArgs<ISkyActorView>(attacker));
                }
            }

            // With ownDamageMultiplier 1.5 from StartRage, a 10 point hit reaches the controller
            // as 15.
            damage = damage * ownDamageMultiplier;

            if (GameView.Instance != null && GameView.Instance.Paused ||
                Model.IsInvulnerable && !overrideInvulnerability)
                return;

            // A null attacker, such as environmental damage, still deals damage but is not
            // recorded in the history.
            if (attacker != null)
                AddAttacker(attacker);

            var c = Controller;
            c.GotAttackedBy(attacker, damage, myRigidbody, overrideInvulnerability);
        }

        public virtual void SetSpeed(float newSpeed)
        {
            var c = Controller;
            c.SetSpeed(newSpeed);
        }

        /// <summary>
        /// Blends linearly from the model's current speed to finalSpeed; with 10 to 20 over 2
        /// seconds the speed is 15 after 1 second. The last SetSpeed lands exactly on finalSpeed,
        /// because the loop stops short of it.
        /// </summary>
        private IEnumerator adjustSpeedOverTimeRoutine(float finalSpeed, float duration)
        {
            var t = 0f;
            var startSpeed = Model.speed;
            var newSpeed = 0f;

            for (float c = 0; c < duration; c += Time.deltaTime)
            {
                t = Mathf.InverseLerp(0f, duration, c);
                newSpeed = Mathf.Lerp(startSpeed, finalSpeed, t);

                SetSpeed(newSpeed);
                yield return null;
            }

            SetSpeed(finalSpeed);
        }

        // returns planed Speed, not the real one
        public virtual float GetSpeed()
        {
            var c = Controller;
            return c.GetSpeed();
        }

        /// <summary>
        /// Measured from the rigidbody's velocity, unlike GetSpeed, which asks the controller.
        /// </summary>
        public virtual float GetRealSpeed()
        {
            return myRigidbody.velocity.magnitude;
        }

        /// <summary>
        /// The parameter is the opposite of the model flag: true makes the actor vulnerable.
        /// </summary>
        public void SetVulnearability(bool vulnearable)
        {
            Model.IsInvulnerable = !vulnearable;
        }

        /// <summary>
        /// Only the player gets a rebuilt health bar after its start health changes.
        /// </summary>
        public void SetBaseHealth(float newHealth)
        {
            var c = Controller;
            c.SetStartHealth(newHealth);

            if (this is PlayerView)
                setUphealthBar();
        }

        public virtual void SetTurnSpeed(float newTurnSpeed)
        {
        }

        public virtual void SetDiveSpeed(float speedRatio)
        {
        }

        public void AddTempWeapon(IWeaponView weapon)
        {
            ((object) this as PlayerView).AddTempWeapon(weapon);
        }

        public void AddHealth(float amount)
        {
            var c = Controller;
            c.AddHealth(amount);
        }

        public float CurrentArmor
        {
            get { return Model.CurrentArmor; }
        }

        public void AddArmorChange(string key, float amount)
        {
            var c = Controller;
            c.AddArmorChange(key, amount);
        }

        public void RemoveArmorChange(string key)
        {
            var c = Controller;
            c.RemoveArmorChange(key);
        }

        public void StartOverdrive(float amplifier, float cooldown, bool deactivation)
        {
            var c = Controller;
            c.SetupOverdrive(amplifier, cooldown, deactivation);
        }

        /// <summary>
        /// The second amplifier scales damage this actor takes, through GotAttackedBy; the first
        /// goes to the controller together with the duration.
        /// </summary>
        public void StartRage(float amplifier, float ownDamageAmplifier, float duration)
        {
            ownDamageMultiplier = ownDamageAmplifier;
            var c = Controller;
            c.SetupRage(amplifier, duration);
        }

        /// <summary>
        /// Sets the damage multiplier back to 1 before the controller ends rage.
        /// </summary>
        public void EndRage()
        {
            ownDamageMultiplier = 1f;

            var c = Controller;
            c.DeactivateRage();
        }

        public void EndOverdrive()
        {
            var c = Controller;
            c.DeactivateOverdrive();
        }
        public void SetReflection(bool reflecting)
        {
            var c = Controller;
            c.SetReflection(reflecting);
        }

        public bool ReflectsBullets{ get { return Model.ReflectingBullets; } }

        public void SetBumpDamage(bool getsBumpDamage)
        {
            var c = Controller;
            c.SetBumpDamage(getsBumpDamage);
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Copies the handler into a local first, so the null check and the call use the same
        /// delegate.
        /// </summary>
        protected virtual void WeaponChangedEvent(EventArgs<Sprite, float> e)
        {
            EventHandler<EventArgs<Sprite, float>> handler = OnWeaponChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the component lookup of this
        /// GameObject.
        /// </summary>
        T ISkyActorView.GetComponent<T>()
        {
            return GetComponent<T>();
        }
    }
}
