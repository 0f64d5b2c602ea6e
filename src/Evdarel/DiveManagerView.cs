/*
 * Runs the descent phase. On Awake it takes the level's first player, turns the island parent
 * toward the player's start and fetches the cameras and the landing hinge from the object holder.
 * SetupMovement sets the starting speed, records the mode, raises OnDiveModeChanged, places the
 * camera hinge and gives the player its targets. Each frame OnUpdate moves the camera hinge,
 * adjusts the speed and runs the controller's end tests, which switch the game state to
 * RETURN_HOME, CRASH_HOME or GAME_OVER. Islands the player hits are hidden until this view is
 * destroyed, and ReportCollision defers CRASH_HOME to the next update.
 */
#pragma warning disable 0414, 0219, 0067, 0649
using System.Collections.Generic;
using UnityEngine;
using Evdarel.Items;
using Evdarel.Data;
using Evdarel.Items.Crafting;
using System.Linq;
using Actors.ActionAI;
using Cinemachine;

namespace Evdarel
{
    public class DiveManagerView : BaseView<DiveManagerModel, DiveManagerController>
    {
        public DiveManagerModel.DiveMode DiveManagerMode { get { return Model.diveMode; } }
        public float InitalDiveSpeed { get { return Model.InitalDiveSpeed; } }
        /// <summary>
        /// Raised from SetupMovement with the mode that was just set.
        /// </summary>
        public event System.EventHandler<EventArgs<DiveManagerModel.DiveMode>> OnDiveModeChanged;

        /// <summary>
        /// Set by ReportCollision and cleared by the next unpaused OnUpdate, which then requests
        /// CRASH_HOME once.
        /// </summary>
        bool reportEnd;

        /// <summary>
        /// Reparented under islandParent in SetupMovement and moved every frame by
        /// CalculateTargetPos.
        /// </summary>
        public Transform cameraHinge;
        public Transform islandParent;


        MovementView playerMovement;
        public GameObject diveCam, crashCam;

        PlayerView player;

        [Header("EndAnimation Dive")]
        public GameObject diveAnimationPlayerHinge;

        public GameObject prefabDummyPlayer;

        public GameObject prefabExplosionProxy;
        public CinemachineVirtualCamera crashHomeCamera, diveHomeCamera;

        /// <summary>
        /// Unit vector from the player toward endPos, fixed when SetupMovement runs;
        /// CalculateTargetPos projects the dive center back along it.
        /// </summary>
        Vector3 _diveDirection;

        /// <summary>
        /// Seconds spent in CRASH mode, reset in SetupMovement and used to sample the crash speed
        /// curve.
        /// </summary>
        float _currentCrashTime;
        public override void Awake()
        {
            base.Awake();

            // Created before the collision handler is attached, so OnPlayerCollided always has a
            // set to add to.
            Model.CrashedIslands = new HashSet<Island>();


            // The level's first player must already exist when this view wakes.
            player = GameView.Instance.LevelView.Player0;
            playerMovement = player.GetComponent<MovementView>();

            player.OnPlayerCollided += OnPlayerCollided;

            // The start position is stored first because islandParent is turned to face it on the
            // next step.
            Controller.SetStartPos(player.transform.position);

            islandParent.LookAt(Model.StartPos);

            RegisterUpdate();

            // The inspector values of both cameras are replaced only when the holder returns an
            // object.
            GameObject cm = GameObjectHolder.Instance.RequestGameObject(GameObjectHolder.GameObjectType.CrashCineMachine);
            if (cm != null)
            {
                crashHomeCamera = cm.GetComponent<CinemachineVirtualCamera>();
            }

            GameObject cm2 = GameObjectHolder.Instance.RequestGameObject(GameObjectHolder.GameObjectType.DiveCineMachine);
            if (cm2 != null)
            {
                diveHomeCamera = cm2.GetComponent<CinemachineVirtualCamera>();
            }

            diveAnimationPlayerHinge = GameObjectHolder.Instance.RequestGameObject(GameObjectHolder.GameObjectType.LandingAirplaneHinge);
        }

        public override void OnDestroy()
        {
            // Every island hidden by a collision during this descent is switched back on.
            foreach (Island isle in Model.CrashedIslands)
            {
                isle.gameObject.SetActive(true);
            }

            // Removes the handler added in Awake so the player no longer calls into a destroyed
            // view.
            player.OnPlayerCollided -= OnPlayerCollided;

            base.OnDestroy();
        }

        public void SetupMovement(DiveManagerModel.DiveMode mode)
        {
            // Coming back from a pause leaves the running descent as it is instead of resetting
            // speed, mode and cameras.
            if (GameView.Instance.LastState == GameModel.State.PAUSE)
                return;

            player.SetDiveSpeed(Model.InitalDiveSpeed);
            // Time.time is stored as the crash start time.
            Controller.SetMode(mode, Time.time);

            OnDiveModeChanged?.Invoke(this, new EventArgs<DiveManagerModel.DiveMode>(mode));

            cameraHinge.SetParent(islandParent);

            cameraHinge.position = player.myTransform.position;


            // The hinge faces from the player toward endPos, using world forward as its up vector.
            cameraHinge.rotation = Quaternion.LookRotation((Model.endPos - player.myTransform.position).normalized, Vector3.forward);

            _diveDirection = (Model.endPos - player.myTransform.position).normalized;
            _currentCrashTime = 0;

            // In DIVE the player aims at endPos itself; in CRASH it aims straight down to endPos
            // height, e.g. a player at (30, 500, -20) with endPos.y 0 gets (30, 0, -20).
            var crashPos = Model.endPos;

            if (mode == DiveManagerModel.DiveMode.CRASH)
            {
                crashPos = player.transform.position;
                crashPos.y = Model.endPos.y;
            }

            // Model.diveMode already equals mode here, because the controller set it above.
            if (Model.diveMode== DiveManagerModel.DiveMode.DIVE)
            {
                diveCam.SetActive(true);
            }
            else if (Model.diveMode == DiveManagerModel.DiveMode.CRASH)
            {
                crashCam.SetActive(true);
            }
            player.SetupDive(crashPos, Model.endPos,Model.diveMode,Model.planeDistance);
        }

        public override void OnUpdate()
        {
            if (GameView.Instance.Paused)
                return;

            // Handles a collision reported on an earlier frame; the rest of this update still
            // runs.
            if (reportEnd == true)
            {
                reportEnd = false;
                GameView.Instance.SetGameState(GameModel.State.CRASH_HOME);

            }

            // The camera hinge is placed first, then the speed is updated, then the end tests run
            // on the player's current position.
            CalculateTargetPos();
            CalculateSpeed();
            CheckForEnd();

        }

        void CalculateSpeed()
        {
            // The speed is read back from the player each frame, so the DIVE ramp continues from
            // whatever the player holds.
            float currentSpeed = player.Movement.DiveSpeed;

            if (Model.diveMode == DiveManagerModel.DiveMode.DIVE)
            {
                // A linear ramp capped at MaxDiveSpeed, e.g. speed 10 with step 5 and a 0.02 s
                // frame becomes 10.1.
                currentSpeed += Model.DiveSpeedStep * Time.deltaTime;
                currentSpeed = Mathf.Min(currentSpeed, Model.MaxDiveSpeed);
            }
            else if (Model.diveMode == DiveManagerModel.DiveMode.CRASH)
            {
                _currentCrashTime += Time.deltaTime;

                // The curve is sampled at elapsed time over CrashTimeToMax, e.g. 1 s of 2 s
                // samples 0.5; the cap below holds even if the curve goes past 1.
                currentSpeed = Model.CrashSpeedCurve.Evaluate(_currentCrashTime / Model.CrashTimeToMax) * Model.MaxCrashSpeed;
                currentSpeed = Mathf.Min(currentSpeed, Model.MaxCrashSpeed);
            }


            player.SetDiveSpeed(currentSpeed);
        }

        void CalculateTargetPos()
        {
            if (player != null)
            {
                if (Model.diveMode == DiveManagerModel.DiveMode.DIVE)
                {

                    // The center lies on the line from endPos back along the initial dive
                    // direction, at the player's present distance, and is raised to the player's
                    // height.
                    var playerDistanceVector = Model.endPos - player.transform.position;
                    float playerDistance = playerDistanceVector.magnitude;

                    var centerPoint = Model.endPos - _diveDirection * playerDistance;


                    centerPoint.y = player.myTransform.position.y;

                    // The movement model receives this unclamped center; only the camera uses the
                    // clamped one below.
                    playerMovement.Model.DivingCenter = centerPoint;

                    var centerToPlayerVector = player.myTransform.position - centerPoint;

                    // Squared lengths are compared, so no square root is needed.
                    float realRadius = Model.planeDistance* Model.planeDistance;

                    if (centerToPlayerVector.sqrMagnitude > realRadius)
                    {
                        // A center farther away than planeDistance is pulled onto the
                        // player-to-center line at exactly that distance, e.g. 30 units away with
                        // planeDistance 20 becomes 20.
                        centerPoint = player.myTransform.position - centerToPlayerVector.normalized * Model.planeDistance;
                    }

                    cameraHinge.position = centerPoint;

                    cameraHinge.rotation = Quaternion.LookRotation((Model.endPos - cameraHinge.position).normalized, player.transform.up);
                }
                else if (Model.diveMode == DiveManagerModel.DiveMode.CRASH)
                {
                    // In CRASH the hinge simply follows the player's position and facing.
                    cameraHinge.position = player.transform.position;
                    cameraHinge.rotation = Quaternion.LookRotation(player.transform.forward, player.transform.up);
                }
            }
        }

        /// <summary>
        /// Flattens a recipe recursively: plain items are kept, crafted items are replaced by their
        /// own ingredients, and duplicates and nulls are kept for the caller to deal with.
        /// </summary>
        List<BaseCraftable> getSplitUpResources(List<BaseCraftable> craftables)
        {
            List<BaseCraftable> result = new List<BaseCraftable>();

            foreach (BaseCraftable item in craftables)
            {
                if (!(item is CraftedCraftable))
                {
                    result.Add(item);
                }
                else
                {
                    CraftedCraftable cc = item as CraftedCraftable;
                    result.AddRange(getSplitUpResources(cc.Receipe.ToList()));
                }
            }

            return result;
        }

        void CheckForEnd()
        {
            if (player != null)
            {

                if (Controller.CheckForEnd(player.transform.position))
                {
                    if (Model.diveMode == DiveManagerModel.DiveMode.DIVE)
                    {
                        // A hooked object is handled as a whale first, then as a fish, then as a
                        // weapon; only one of these applies.
                        if (player.Hooked != null)
                        {
                            bool isFriendlyFish = false;
                            AISkyActor hookedActor = player.Hooked.GetComponent<AISkyActor>();
                            if (hookedActor != null)
                                isFriendlyFish = (hookedActor.ActorType == ActorType.Fisher);

                            bool hasPickup = (player.Hooked.GetComponentInChildren<PickupView>() != null);

                            FishAIView fishview = player.Hooked.GetComponent<FishAIView>();
                            MinkWhaleController whale = player.Hooked.GetComponentInParent<MinkWhaleController>();

                            if (whale != null)
                            {
                                player.WhaleCollect(whale, true);
                                Destroy(player.Hooked); //So you don't get double pickups.
                            }
                            else if (fishview != null)
                            {
                                player.FishCollect(fishview, true);
                                Destroy(player.Hooked);
                            }
                            else if (player.Hooked.GetComponentInChildren<WeaponItemView>() != null)
                            {
                                WeaponItemView hookWw = player.Hooked.GetComponentInChildren<WeaponItemView>();

                                // Skips the harpoon prototype, objects on fisher actors and
                                // objects that carry a pickup.
                                if (hookWw.Model.ID != "WE_HarpoonPrototype" && isFriendlyFish == false && hasPickup == false)
                                {

                                    string weaponID = hookWw.GetIDForPlayer();

                                    Transform wef = ItemManagerView.Instance.Model.weaponPrefabs.ToList().Find(w => w.gameObject.name == weaponID); //Get the real instance of the weaponID, not the player's copy.

                                    if (wef != null)
                                    {
                                        hookWw = wef.GetComponent<WeaponItemView>();
                                    }


                                    // The weapon's own entry is added with true, while the
                                    // resources below are added with false.
                                    IEncyclopediaEntry Model = hookWw.Model;
                                    Encyclopedia.Instance.AddEntry(Model, true);

                                    if (weaponID != "WE_HarpoonPrototype" && isFriendlyFish == false && hasPickup == false)
                                    {
                                        List<CraftedCraftable> finalCraftables = ItemManagerView.Instance.Model.finalCraftedPrefabs.ToList();

                                        CraftedCraftable recipe = finalCraftables.Find(item => item.ItemID == weaponID);
                                        if (recipe != null)
                                        {
                                            List<BaseCraftable> recipeNotSplit = getSplitUpResources(recipe.Receipe.ToList());

                                            //get 1/3 of resources
                                            int amountResources = Mathf.RoundToInt(recipeNotSplit.Count * 0.33333333f);

                                            // The number of picks is about a third of the
                                            // flattened list, e.g. 7 items round to 2 picks and a
                                            // single item rounds to 0 picks.
                                            List<BaseCraftable> resourcesFound = new List<BaseCraftable>();
                                            int rIndex = 0;
                                            for (int i = 0; i < amountResources && recipeNotSplit.Count > 0; i++)
                                            {
                                                // Each pick is removed, so no resource is chosen
                                                // twice; the loop ends early once the list is
                                                // empty.
                                                rIndex = CydaNix.Util.RealRandom.Next(0, recipeNotSplit.Count);

                                                if (recipeNotSplit[rIndex] == null)
                                                {
                                                    // A null entry is dropped without consuming one of
                                                    // the picks.
                                                    recipeNotSplit.RemoveAt(rIndex);
                                                    i--;
                                                    continue;
                                                }
                                                else
                                                {
                                                    resourcesFound.Add(recipeNotSplit[rIndex]);
                                                    recipeNotSplit.RemoveAt(rIndex);
                                                }

                                            }


                                            // Each picked resource adds its pickup entry to the
                                            // encyclopedia.
                                            foreach (var rc in resourcesFound)
                                            {
                                                IEncyclopediaPickupEntry Model2 = rc.PickupEntry;
                                                Encyclopedia.Instance.AddEntry(Model2, false);
                                            }
                                        }

                                    }
                                }
                            }
                        }


                        //sequence for diving / spawning animated character
                        if (diveAnimationPlayerHinge != null && prefabDummyPlayer != null)
                        {
                            // The dummy prefab must carry a GameObjectLerper. It starts from a
                            // bare object frozen at the player's pose, so its start point does not
                            // follow the player, and the landing hinge is its target.
                            GameObject dummyPlayer = GameObject.Instantiate(prefabDummyPlayer, player.transform.position, player.transform.rotation);

                            GameObject dummmyPlayer2 = new GameObject();
                            dummmyPlayer2.transform.position = player.transform.position;
                            dummmyPlayer2.transform.rotation = player.transform.rotation;


                            GameObjectLerper gol = dummyPlayer.GetComponent<GameObjectLerper>();
                            gol.Setup(dummmyPlayer2.transform, diveAnimationPlayerHinge.transform, true, 0.5f);
                        }
                        // RETURN_HOME is requested whether or not the landing animation was
                        // spawned.
                        GameView.Instance.SetGameState(GameModel.State.RETURN_HOME);
                    }
                    else
                    {
                        // Any mode other than DIVE drops the hooked object and goes to CRASH_HOME.
                        if (player.Hooked != null)
                        {
                            Destroy(player.Hooked);
                        }
                        GameView.Instance.SetGameState(GameModel.State.CRASH_HOME);
                    }
                }
                else if (Controller.CheckForIslandMiss(player.transform.position))
                {
                    // A miss is only tested on frames where no end was reached.
                    GameView.Instance.SetGameState(GameModel.State.GAME_OVER);
                }
            }
        }

        void OnPlayerCollided(object sender, EventArgs<Collider> other)
        {
            // The island is found through the collider's parents. HashSet.Add returns false on a
            // repeat hit, so each island is disabled and hidden only once.
            Island isle = other.Value.GetComponentInParent<Island>();
            if (isle != null)
            {
                if (Model.CrashedIslands.Add(isle) == true)
                {
                    isle.DisableIsland();
                    isle.gameObject.SetActive(false);
                }
            }
        }

        public void ReportCollision(Vector3 thePosition)
        {
            // The explosion proxy gives the particles and the crash camera a fixed target at the
            // impact point.
            var exp = GameObject.Instantiate(prefabExplosionProxy, thePosition, Quaternion.identity);

            Evdarel.ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.Crash, thePosition,exp.transform);

            if (crashHomeCamera != null )
            {
                crashHomeCamera.CameraComposerTarget = exp.transform;
            }

            // The state change is left to the next OnUpdate instead of being made here.
            reportEnd = true;
        }

    }
}
