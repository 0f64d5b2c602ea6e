/*
 * Runs a portal that opens when no threatening actors are near and closes otherwise, and that
 * lifts a player, a pathfinding AI or a sky actor upward with an animation. OnFixedUpdate runs
 * CheckForSafety at a fixed interval, and it switches between OpenUp and CloseDown. Those toggle
 * the trigger collider, effects and animator flag, and fade the emission through one cached
 * coroutine. The delayed StartAnimation overloads record the mover and set InTransition, then call
 * the immediate overloads that scale and play UpwardsAnim. StopAnimation ends every transfer and,
 * for the player, returns the game to LEVEL. ManualCloseDown blocks all automatic open and close
 * changes until ManualOpenUp runs.
 */
namespace Evdarel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Actors.ActionAI;
    using AbstractPlayerPrefs;
    using Evdarel.Utilities;
    using UnityEngine;
    using static GameModel;

    public class PortalManagerView : BaseView<PortalManagerModel, PortalManagerController>
    {
        /// <summary>
        /// Enabled only for player transfers; StopAnimation disables it again.
        /// </summary>
        [Header("Camera")]
        public GameObject RiseCamera;

        [Header("Effects")]
        public GameObject ParticleEffectParent;
        public GameObject GetInEffect;
        public GameObject GetOutEffect;

        [Header("Animation")]
        public Animator PortalAnimator;
        public GameObject AnimatedCube;
        public Animation UpwardsAnim;

        [Header("Trigger")]
        public SphereCollider PortalCollider;
        public GameObject Hinge;
        /// <summary>
        /// Seconds the cube must accumulate within 2 units of its starting height during LEVEL_RISE
        /// before a safety tick ends the transfer.
        /// </summary>
        public float SafeTime = 1f;

        [HideInInspector]
        public bool currentlySafe;

        /// <summary>
        /// Set by ManualCloseDown and cleared only by ManualOpenUp; while set, CheckForSafety,
        /// OpenUp, CloseDown and ShutDown return without changes.
        /// </summary>
        private bool manuallyControlled = false;
        /// <summary>
        /// Absolute Time.time at which the next safety check runs; each check adds one interval to
        /// it instead of setting it from the current time.
        /// </summary>
        private float nextCheck;
        /// <summary>
        /// The three lists hold the movers being lifted; they reject duplicate starts and let
        /// StopAnimation stop each one.
        /// </summary>
        private List<IMovementView> currentPlayers = new List<IMovementView>();
        private List<AIRaycastPathfindingView> currentAIs = new List<AIRaycastPathfindingView>();
        private List<AISkyActor> currentActors = new List<AISkyActor>();

        /// <summary>
        /// Both gate the story screen in OnFixedUpdate and are set when a player transfer starts;
        /// CUSTOMISATION clears portalTransferStarted.
        /// </summary>
        private bool portalTransferStarted;
        private bool storySeen;
        //used for camera
        private float _timer;
        private float _startPlayerY;
        /// <summary>
        /// Static, so it is shared by every portal; each successful RegisterPortal raises it with
        /// that portal's transform.
        /// </summary>
        static event Action<Transform> OnPortalChoose;
        private bool inTransition;
        public bool InTransition
        {
            get
            {
                return inTransition;
            }

            set
            {
                inTransition = value;
            }
        }
        /// <summary>
        /// Keeps the story from showing twice in one transfer; CUSTOMISATION clears it.
        /// </summary>
        private bool storyTriggered;

        public MeshRenderer[] EmissiveMaterials;
        public float TransitionDuration = 1f;
        public AnimationCurve TransitionEasing;

        /// <summary>
        /// Holds the one running emission fade, so starting a new fade stops the old one and two
        /// fades never write at once.
        /// </summary>
        private IEnumerator emissionTransitionCache;

        /// <summary>
        /// e from 0 to 1 goes from black to white, so 0.5 gives mid grey. Reading Renderer.material
        /// gives each renderer its own material instance to change.
        /// </summary>
        private void setEmission(float e)
        {
            Color emission =  Color.Lerp(Color.black, Color.white, e);
            for (int i = 0; i < EmissiveMaterials.Length; i++)
            {
                EmissiveMaterials[i].material.SetColor("_EmissionColor", emission);


            }
        }

        /// <summary>
        /// Skips when the collider is already off, meaning already closed, or when the component is
        /// inactive and cannot run coroutines. CloseDown therefore calls this before it disables
        /// the collider.
        /// </summary>
        private void transitionToBlackEmission(float duration)
        {
            if (!PortalCollider.enabled || !isActiveAndEnabled)
                return;
            if (emissionTransitionCache!=null)
                StopCoroutine(emissionTransitionCache);
            emissionTransitionCache = transitionToBlackEmissionRoutine(duration);
            StartCoroutine(emissionTransitionCache);
        }

        /// <summary>
        /// Mirror of the black fade: skips when the collider is already on, so OpenUp calls this
        /// before enabling it.
        /// </summary>
        private void transitionToWhiteEmission(float duration)
        {
            if (PortalCollider.enabled || !isActiveAndEnabled)
                return;
            if (emissionTransitionCache != null)
                StopCoroutine(emissionTransitionCache);
            emissionTransitionCache = transitionToWhiteEmissionRoutine(duration);
            StartCoroutine(emissionTransitionCache);
        }


        /// <summary>
        /// t01 runs from 1 down to 0. With duration 1, at t = 0.25 it is 0.75, and that value goes
        /// through the curve. The loop ends before t reaches duration, so the final setEmission(0)
        /// lands exactly on black; a duration of 0 or less jumps straight there.
        /// </summary>
        private IEnumerator transitionToBlackEmissionRoutine(float duration)
        {
            for (float t = 0; t < duration; t+=Time.deltaTime)
            {
                float t01 = 1 - Mathf.InverseLerp(0, duration, t);
                var value = TransitionEasing.Evaluate(t01);
                setEmission(value);
                yield return null;
            }
            setEmission(0);
        }


        /// <summary>
        /// Same as the black fade with t01 running from 0 to 1, and it ends at exactly 1.
        /// </summary>
        private IEnumerator transitionToWhiteEmissionRoutine(float duration)
        {
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                float t01 = Mathf.InverseLerp(0, duration, t);
                var value = TransitionEasing.Evaluate(t01);
                setEmission(value);
                yield return null;
            }
            setEmission(1);
        }


        /// <summary>
        /// Start reads IsTutorialLevel from this, so it must be assigned before Start runs.
        /// </summary>
        public Level PortalLevel { get; set; }

        /// <summary>
        /// Entering LEVEL re-registers only a portal on the current layer, and checks safety unless
        /// a lift is running. DIVE hides a tutorial portal from radar. The home and menu states
        /// bring back the particles that ShutDown hides.
        /// </summary>
        public override void OnGameStateChanged(object sender, EventArgs<State> e)
        {
            switch (e.Value)
            {
                case State.LEVEL:

                    if (MyLayer == GameView.Instance.LevelView.CurrentLayer)
                    {
                        RegisterPortal();
                        if (!inTransition)
                            CheckForSafety();
                    }

                    break;
                case State.CUSTOMISATION:
                    storyTriggered = false;
                    portalTransferStarted = false;
                    break;
                case State.DIVE:
                    if (Model.IsTutorialPortal)
                    {
                        UnregisterPortal();
                    }
                    break;
                case State.MAIN_MENU:
                case State.RETURN_HOME:
                case State.CRASH_HOME:
                    ParticleEffectParent.SetActive(true);
                    break;
                case State.START:
                    break;
                case State.ENCYCLOPEDIA:
                    break;
            }
            base.OnGameStateChanged(sender, e);
        }

        /// <summary>
        /// Handlers are kept on the static event until removed and hear from every portal.
        /// </summary>
        public static void RegisterOnPortalChoose(Action<Transform> m)
        {
            OnPortalChoose += m;
        }
        public static void UnregisterOnPortalChoose(Action<Transform> m)
        {
            OnPortalChoose -= m;
        }
        /// <summary>
        /// The portal starts open; nextCheck is first set to the interval as an absolute time.
        /// </summary>
        public virtual void Start()
        {
            nextCheck = Model.SafetyCheckInterval;
            OpenUp();
            RegisterGameState();
            Model.IsTutorialPortal = PortalLevel.IsTutorialLevel;
        }
        public virtual void OnEnable()
        {
            RegisterPortal();
            RegisterFixedUpdate();
        }
        public virtual void OnDisable()
        {
            UnregisterFixedUpdate();
            UnregisterPortal();
        }
        /// <summary>
        /// CloseDown here still does nothing while the portal is manually controlled.
        /// </summary>
        public override void OnDestroy()
        {
            UnregisterGameState();
            UnregisterPortal();
            StopAnimation();
            CloseDown();
            base.OnDestroy();
        }

        public float PortalSaveDistanceMin
        {
            get
            {
                return Model.portalSaveDistanceMin;
            }
        }

        public float PortalSaveDistanceMax
        {
            get
            {
                return Model.portalSaveDistanceMax;
            }
        }

        /// <summary>
        /// Portals off the current layer return at once. Otherwise the level view receives this
        /// transform, the radar sender is enabled and OnPortalChoose subscribers are told.
        /// </summary>
        public void RegisterPortal()
        {
            if (MyLayer != GameView.Instance.LevelView.CurrentLayer)
                return;
            GameView.Instance.LevelView.UpdatePortalTransform(gameObject.transform);
            GetComponent<RadarSender>().enabled = true;
            if (OnPortalChoose != null)
            {
                OnPortalChoose(transform);
            }
        }

        /// <summary>
        /// Only disables radar; the level view keeps the last portal transform it was given.
        /// </summary>
        public void UnregisterPortal()
        {
            GetComponent<RadarSender>().enabled = false;
        }

        /// <summary>
        /// Rejects the call while any transfer runs, while inactive, or for a mover already listed.
        /// InTransition is set before the delay, so a second call during the wait is rejected too.
        /// </summary>
        public void StartAnimation(MovementView playerMovement, float delay, bool isPlayer = true)
        {
            if (InTransition || !isActiveAndEnabled || currentPlayers.Contains(playerMovement))
            {
                return;
            }

            InTransition = true;
            currentPlayers.Add(playerMovement);
            Model.targetIsPlayer = isPlayer;

            if (delay > 0)
            {
                // Without a delay this picks the IMovementView overload, so the call does not recurse
                // into this delayed overload.
                StartCoroutine(CoroutineUtils.ExecuteDelayed(() => { StartAnimation(playerMovement, isPlayer); }, delay));
            }
            else
            {

                StartAnimation(playerMovement, isPlayer);
            }
        }

        /// <summary>
        /// Same guard and delay handling for a pathfinding AI, which defaults to a non-player
        /// target.
        /// </summary>
        public void StartAnimation(AIRaycastPathfindingView aiMovement, float delay, bool isPlayer = false)
        {
            if (InTransition || !isActiveAndEnabled || currentAIs.Contains(aiMovement))
            {
                return;
            }

            InTransition = true;
            currentAIs.Add(aiMovement);
            Model.targetIsPlayer = isPlayer;
            if (delay > 0)
            {
                StartCoroutine(CoroutineUtils.ExecuteDelayed(() => { StartAnimation(aiMovement, isPlayer); }, delay));
            }
            else
            {

                StartAnimation(aiMovement, isPlayer);
            }
        }

        /// <summary>
        /// The actor's rigidbody is made kinematic and its script disabled at once, even before the
        /// delay. Nothing in this class turns them back.
        /// </summary>
        public void StartAnimation(AISkyActor aiActor, float delay, bool isPlayer = false)
        {
            if (InTransition || !isActiveAndEnabled || currentActors.Contains(aiActor))
            {
                return;
            }

            InTransition = true;
            currentActors.Add(aiActor);
            aiActor.myRigidbody.isKinematic = true;
            aiActor.enabled = false;
            Model.targetIsPlayer = isPlayer;


            if (delay > 0)
            {
                StartCoroutine(CoroutineUtils.ExecuteDelayed(() => { StartAnimation(aiActor, isPlayer); }, delay));
            }
            else
            {

                StartAnimation(aiActor, isPlayer);
            }
        }

        /// <summary>
        /// Records the cube's height for the OnFixedUpdate checks. A non-player closes the portal.
        /// A player switches the game to LEVEL_RISE, marks the transfer started, reads whether the
        /// story pref is above 0, and turns on RiseCamera.
        /// </summary>
        public void StartAnimation(IMovementView playerMovement, bool isPlayer = true)
        {
            //used for camera
            _timer = 0;
            _startPlayerY = AnimatedCube.transform.position.y;

            if (isPlayer.Equals(false))
            {
                CloseDown();
            }
            Model.targetIsPlayer = isPlayer;
            if (Model.targetIsPlayer)
            {
                GameView.Instance.SetGameState(GameModel.State.LEVEL_RISE);
            }
            PortalAnimator.SetBool("BoostAirPlane", true);
            if (Model.targetIsPlayer)
            {
                portalTransferStarted = true;
                storySeen = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt(Model.PPKEY.ToString(), 0) > 0;
                RiseCamera.SetActive(true);
            }
            // 0.0033333334 is 1/300. With a Level_Y_Interval of 600, UpwardsAnim's Y scale is 2
            // and the cube's Z scale is 300/600 = 0.5.
            UpwardsAnim.transform.localScale = new Vector3(1, 0.0033333334f * PlayerSettings.Level_Y_Interval, 1);
            AnimatedCube.transform.localScale = new Vector3(1, 1, 1 / PlayerSettings.Level_Y_Interval * 300);

            playerMovement.StartUpwardsAnim(AnimatedCube);
            SafeResetAndPlayAnimation();
            if (GetComponent<RadarSender>() != null)
            {
                // Only a player transfer hides this portal from radar.
                if (isPlayer)
                {
                    GetComponent<RadarSender>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Always closes the portal, whatever isPlayer is.
        /// </summary>
        public void StartAnimation(AIRaycastPathfindingView aiMovement, bool isPlayer = false)
        {
            Model.targetIsPlayer = isPlayer;
            CloseDown();
            PortalAnimator.SetBool("BoostAirPlane", true);

            UpwardsAnim.transform.localScale = new Vector3(1, 0.0033333334f * PlayerSettings.Level_Y_Interval, 1);
            AnimatedCube.transform.localScale = new Vector3(1, 1, 1 / PlayerSettings.Level_Y_Interval * 300);
            aiMovement.StartUpwardsAnim(AnimatedCube);
            SafeResetAndPlayAnimation();
        }

        /// <summary>
        /// Closes the portal only for a non-player target.
        /// </summary>
        public void StartAnimation(AISkyActor aiActor, bool isPlayer = false)
        {
            Model.targetIsPlayer = isPlayer;
            if (!isPlayer)
                CloseDown();

            PortalAnimator.SetBool("BoostAirPlane", true);

            UpwardsAnim.transform.localScale = new Vector3(1, 0.0033333334f * PlayerSettings.Level_Y_Interval, 1);
            AnimatedCube.transform.localScale = new Vector3(1, 1, 1 / PlayerSettings.Level_Y_Interval * 300);
            aiActor.StartUpwardsAnim(AnimatedCube);
            SafeResetAndPlayAnimation();
        }

        /// <summary>
        /// Stopping the animation, toggling the component, rewinding and setting WrapMode.Once
        /// replays the clip from its start, even if it was mid-play.
        /// </summary>
        private void SafeResetAndPlayAnimation()
        {
            UpwardsAnim.Stop();
            UpwardsAnim.enabled = false;
            UpwardsAnim.enabled = true;
            UpwardsAnim.wrapMode = WrapMode.Once;
            UpwardsAnim.Rewind();
            UpwardsAnim.Play();
        }

        /// <summary>
        /// Clears InTransition first, stops every listed mover in reverse order and empties all
        /// three lists.
        /// </summary>
        public void StopAnimation()
        {
            InTransition = false;

            for (int i = currentPlayers.Count - 1; i >= 0; i--)
                currentPlayers[i].StopUpwardsAnim();

            for (int i = currentAIs.Count - 1; i >= 0; i--)
                currentAIs[i].StopUpwardsAnim();

            for (int i = currentActors.Count - 1; i >= 0; i--)
                currentActors[i].StopUpwardsAnim();

            currentPlayers.Clear();
            currentActors.Clear();
            currentAIs.Clear();

            if (Model.targetIsPlayer)
            {
                RiseCamera.SetActive(false);
                // Return-home, crash-home and dive are left as they are; any other current state
                // goes back to LEVEL.
                if (GameView.Instance.CurrentState != GameModel.State.RETURN_HOME && GameView.Instance.CurrentState != GameModel.State.CRASH_HOME && GameView.Instance.CurrentState != GameModel.State.DIVE)
                {
                    GameView.Instance.SetGameState(GameModel.State.LEVEL);
                }
            }
            PortalAnimator.SetBool("BoostAirPlane", false);
            UpwardsAnim.Stop();
        }

        public override void OnFixedUpdate()
        {
            //used for camera
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE)
            {
                // _timer grows only while the cube stays within 2 units of its recorded start
                // height.
                if (Mathf.Abs(_startPlayerY - AnimatedCube.transform.position.y) < 2)
                {
                    _timer += Time.fixedDeltaTime;
                }
            }

            // Runs on the interval tick: a safety check when idle, otherwise the LEVEL_RISE
            // progress check.
            if (Time.time >= nextCheck)
            {
                nextCheck += Model.SafetyCheckInterval;
                if (!InTransition)
                {
                    CheckForSafety();
                }
                else
                {
                    //used for camera
                    if (GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE && Mathf.Abs(_startPlayerY - AnimatedCube.transform.position.y) < 2)
                    {
                        // Replays the lift while the cube is still near its start, and ends it
                        // once _timer passes SafeTime. If the model has a story, the pref is
                        // marked seen first.
                        UpwardsAnim.Play();
                        if (_timer > SafeTime)
                        {
                            _timer = 0;
                            if (Model.StoryToShow != StoryPanelTypeEnum.NONE)
                            {
                                SingletonPlayerPrefs.Instance.SetInt(Model.PPKEY.ToString(), 1);
                                SingletonPlayerPrefs.Instance.Save();
                            }
                            StopAnimation();
                        }
                    }
                }
            }
            base.OnFixedUpdate();
            // Shows the story once per transfer after the first animation state passes half its
            // length. With a length of 4 s, a time of 2.1 s triggers it, and the pref is saved so
            // later transfers count it as seen.
            if (!storySeen && portalTransferStarted && GameModeSettings.Current.ShowStoryScreen
                && UpwardsAnim.isPlaying && Model.StoryToShow != StoryPanelTypeEnum.NONE
                && !storyTriggered)
            {
                float time = 0;
                float duration = 0;
                foreach (AnimationState state in UpwardsAnim)
                {
                    time = state.time;
                    duration = state.length;
                    break;
                }
                if (time > duration / 2f)
                {
                    storyTriggered = true;
                    SingletonPlayerPrefs.Instance.SetInt(Model.PPKEY.ToString(), 1);
                    SingletonPlayerPrefs.Instance.Save();
                    StoryScreenPanel.Instance.ShowStory(Model.StoryToShow, GameModel.State.LEVEL_RISE,-1);
                }
            }
        }

        /// <summary>
        /// Runs only in LEVEL without manual control. The portal closes if any near plane has an
        /// excluded actor type, is a hostile AISkyActor or a hostile FortuneHunterAIView, or if any
        /// near zeppelin is a Pirate. It opens otherwise, including when nothing is near.
        /// </summary>
        public void CheckForSafety()
        {
            if (GameView.Instance.CurrentState != GameModel.State.LEVEL || manuallyControlled)
            {
                return;
            }

            ISkyActorView[] planes;
            ISkyActorView[] zeppelins;
            Vector3 pos = this.transform.position;

            if (currentlySafe)
            {
                planes = GameView.Instance.LevelView.ActorManager.GetNearPlanes(pos, Model.portalSaveDistanceMin, this, true);
                zeppelins = GameView.Instance.LevelView.ActorManager.GetNearZeppelins(pos, Model.portalSaveDistanceMin);
            }
            else
            {
                planes = GameView.Instance.LevelView.ActorManager.GetNearPlanes(pos, Model.portalSaveDistanceMax, this, true);
                zeppelins = GameView.Instance.LevelView.ActorManager.GetNearZeppelins(pos, Model.portalSaveDistanceMax);
            }

            bool goCloseDown = true;
            for (int i = 0; i < planes.Length; i++)
            {
                AISkyActor planeAI = planes[i] as AISkyActor;
                if (Model.ExcludeActorTypes.Contains(planes[i].ActorType) || (planeAI != null && planeAI.IsHostile))
                {
                    goCloseDown = false;
                    break;
                }
                if (planes[i].ActorType == ActorType.FortuneHunter)
                {
                    FortuneHunterAIView fortuneHunter = planes[i] as FortuneHunterAIView;
                    if (fortuneHunter != null && fortuneHunter.Model.IsHostile)
                    {
                        goCloseDown = false;
                        break;
                    }
                }
            }

            for (int i = 0; i < zeppelins.Length; i++)
            {
                if (zeppelins[i].ActorType == ActorType.Pirate)
                {
                    goCloseDown = false;
                    break;
                }
            }

            if (goCloseDown == true)
            {
                OpenUp();
            }
            else
            {
                CloseDown();
            }
        }

        /// <summary>
        /// Sets the animator flag, clears currentlySafe, disables the trigger and swaps the in
        /// effect for the out effect.
        /// </summary>
        private void CloseDown()
        {
            if (manuallyControlled)
                return;
            transitionToBlackEmission(TransitionDuration);
            PortalAnimator.SetBool("OpenOK", false);
            currentlySafe = false;

            PortalCollider.enabled = false;

            GetInEffect.SetActive(false);
            GetOutEffect.SetActive(true);
        }

        /// <summary>
        /// Same changes as CloseDown, but it sets manuallyControlled, so it runs even while that
        /// flag is already set and then holds the portal closed.
        /// </summary>
        public void ManualCloseDown()
        {
            manuallyControlled = true;
            transitionToBlackEmission(TransitionDuration);
            PortalAnimator.SetBool("OpenOK", false);
            currentlySafe = false;

            PortalCollider.enabled = false;

            GetInEffect.SetActive(false);
            GetOutEffect.SetActive(true);
        }

        /// <summary>
        /// Clears the manual flag before opening, so automatic checks take over again.
        /// </summary>
        public void ManualOpenUp()
        {
            manuallyControlled = false;
            transitionToWhiteEmission(TransitionDuration);
            PortalAnimator.SetBool("OpenOK", true);
            currentlySafe = true;

            PortalCollider.enabled = true;

            GetInEffect.SetActive(true);
            GetOutEffect.SetActive(false);
        }

        private void OpenUp()
        {
            if (manuallyControlled)
                return;
            transitionToWhiteEmission(TransitionDuration);
            PortalAnimator.SetBool("OpenOK", true);
            currentlySafe = true;

            PortalCollider.enabled = true;

            GetInEffect.SetActive(true);
            GetOutEffect.SetActive(false);
        }

        /// <summary>
        /// Unlike CloseDown, it hides both effects and the particle parent and leaves the animator
        /// flag and currentlySafe unchanged.
        /// </summary>
        private void ShutDown()
        {
            if (manuallyControlled)
                return;
            transitionToBlackEmission(TransitionDuration);

            PortalCollider.enabled = false;

            GetInEffect.SetActive(false);
            GetOutEffect.SetActive(false);

            ParticleEffectParent.SetActive(false);
        }

        /// <summary>
        /// The layer is height divided by Level_Y_Interval, rounded; a y of 1150 with an interval
        /// of 600 gives 1.92, so layer 2.
        /// </summary>
        public int MyLayer
        {
            get
            {
                return Mathf.RoundToInt(this.transform.position.y / PlayerSettings.Level_Y_Interval);
            }
        }
    }
}
