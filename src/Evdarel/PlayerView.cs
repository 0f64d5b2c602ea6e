/*
 * Runs one player's aircraft during a run. It turns Rewired input into weapon, harpoon, aiming,
 * pause and movement actions, reacts to game-state changes, handles collisions and damage, and
 * drives controller rumble. Weapon views are found lazily through AssignWeapons and cached in slot
 * fields, which temporary-weapon pickups swap and later restore. While diving at zero health, the
 * plane drops loot it gathered this run: pickups from currentRunLoot, and fish and oil from the
 * encyclopedia, shown as short-lived physics props. Awake must run before Start, and Start's
 * RegisterInputsSinglePlayer sets the Rewired player that the other input and rumble methods rely
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CydaNix;
using Evdarel.Data;
using Evdarel.Items;
using Evdarel.Particles;
using Rewired;
using UnityEngine;
using Utils.Behaviours;
using Action = RewiredConsts.Action;

namespace Evdarel
{
    /// <summary>
    /// Awake fetches MovementView with GetComponent and uses it at once, so the attribute makes
    /// sure the component is present on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(MovementView))]
    public class PlayerView : SkyActorView<PlayerModel, PlayerController>, IPlayerPlane
    {
        /// <summary>
        /// Rewired player for Model.PlayerID, set only by RegisterInputsSinglePlayer. The partial
        /// register and unregister methods return early while it is null. MoveUpdateLoop and
        /// StopVibration read it directly, so they need registration to have happened first.
        /// </summary>
        private Player player;

        /// <summary>
        /// Raised from the LeftStickDir setter during FixedUpdate, and only for a non-zero move
        /// stick.
        /// </summary>
        public event System.Action<Vector2> OnLeftStickAxis;

        /// <summary>
        /// Raised with true on the frame SpecialAbility goes down and with false on the frame it
        /// comes up, except in DIVE.
        /// </summary>
        public event System.EventHandler<EventArgs<bool>> OnLeftBumper;

        /// <summary>
        /// Raised by AddKillStat after the kill is recorded, carrying the whole Model.Kills combo
        /// record.
        /// </summary>
        public event System.EventHandler<EventArgs<ComboStats>> OnKill;

        /// <summary>
        /// Static, so subscribers hear drops from every PlayerView. They receive the dropped prop's
        /// transform and the lost item's ID.
        /// </summary>
        public static System.Action<Transform, string> OnCargoLost;

        public static System.Action<Transform, IEncyclopediaFishEntry> OnFishLost;

        public static System.Action<Transform> OnOilLost;

        /// <summary>
        /// Created in Awake before any weapon getter runs, because AssignWeapons writes weapon IDs
        /// into it. The AssignNew* methods fill in the other parts.
        /// </summary>
        private PlayerEquipment currentEquipment;
        public PlayerEquipment CurrentEquipment => currentEquipment;

        /// <summary>
        /// Cache for the PRIMARY-slot view. One AssignWeapons call fills every slot, so the first
        /// read of any weapon getter fills all of them. If no PRIMARY view exists, the field stays
        /// null and every read scans again.
        /// </summary>
        private IWeaponView _weapon;

        public IWeaponView Weapon
        {
            get
            {
                if (_weapon == null)
                {
                    AssignWeapons();
                }
                return _weapon;
            }
        }

        private IWeaponView _weaponAlternate;

        public IWeaponView WeaponAlternate
        {
            get
            {
                if (_weaponAlternate == null)
                {
                    AssignWeapons();
                }
                return _weaponAlternate;
            }
        }

        /// <summary>
        /// SECONDARY-slot views. AssignWeapons creates the list when it is null, so the Weapon2
        /// getter never returns null once it has run.
        /// </summary>
        private List<IWeaponView> _weapon2;

        public List<IWeaponView> Weapon2
        {
            get
            {
                if (_weapon2 == null)
                {
                    AssignWeapons();
                }
                return _weapon2;
            }
        }

        private IWeaponView _harpoon;

        public IWeaponView Harpoon
        {
            get
            {
                if (_harpoon == null)
                {
                    AssignWeapons();
                }
                return _harpoon;
            }
        }

        /// <summary>
        /// The view that sat in the active slot before a temporary weapon replaced it.
        /// DropTempWeaponImmediately puts it back into that slot field.
        /// </summary>
        private IWeaponView _tempWeapon;

        public IWeaponView TempWeapon => _tempWeapon;

        /// <summary>
        /// Shown or hidden by ToggleVisibility.
        /// </summary>
        public Transform shipModel;

        /// <summary>
        /// With the alternate weapon selected, it uses that weapon's forward with no null fallback,
        /// so an alternate view must exist then. Otherwise it uses the primary's forward, or the
        /// plane's forward if there is no primary.
        /// </summary>
        public Vector3 AimDir
        {
            get
            {
                if (UsingAlternateWeapon)
                {
                    return WeaponAlternate.Transform.forward;
                }

                if (Weapon != null)
                    return Weapon.Transform.forward;
                else
                    return transform.forward;
            }
        }

        /// <summary>
        /// Muzzle origin used by GetAiming. It falls back to the plane's own position when the
        /// selected weapon view is missing.
        /// </summary>
        private Vector3 WeaponPos
        {
            get
            {
                if (UsingAlternateWeapon)
                {
                    if (WeaponAlternate != null)
                        return WeaponAlternate.Transform.position;
                    else
                        return transform.position;
                }
                else
                {
                    if (Weapon != null)
                        return Weapon.Transform.position;
                    else
                        return transform.position;
                }
            }
        }

        private MovementView movement;
        public MovementView Movement => movement;

        private PlaneCustomizationManager planeGraphicsManager;

        public PlaneCustomizationManager PlaneParts => planeGraphicsManager;

        /// <summary>
        /// Both IDs read through planeGraphicsManager, so they are only valid after Awake has
        /// assigned it.
        /// </summary>
        public string CurrentPrimaryWeaponID => planeGraphicsManager.CurrentWeaponID;

        public string CurrentAlternateWeaponID => planeGraphicsManager.CurrentAlternateWeaponID;

        private Vector2 leftStickDir;

        /// <summary>
        /// A zero vector is ignored, so letting go of the stick keeps the last direction: (0.7,
        /// 0.7) followed by (0, 0) stays (0.7, 0.7). A non-zero value is stored and forwarded only
        /// when OnLeftStickAxis has subscribers.
        /// </summary>
        private Vector2 LeftStickDir
        {
            get => leftStickDir;
            set
            {
                if (value != Vector2.zero)
                {
                    if (OnLeftStickAxis != null)
                    {
                        leftStickDir = value;
                        OnLeftStickAxis(leftStickDir);
                    }
                }
            }
        }

        /// <summary>
        /// Seconds between rounds of lost loot while diving at zero health. With 2, a round at time
        /// 10 allows the next at 12 or later.
        /// </summary>
        private float looseIntervall = 2;

        private Vector2 rightStickDir;

        /// <summary>
        /// Ignores zero, so the turret keeps its last stick heading. Each non-zero value goes to
        /// Controller.TurretRotationStick together with the plane's current Euler angles.
        /// </summary>
        private Vector2 RightStickDir
        {
            get => rightStickDir;
            set
            {
                if (value != Vector2.zero)
                {
                    rightStickDir = value;
                    Controller.TurretRotationStick(value, transform.eulerAngles);
                }
            }
        }

        /// <summary>
        /// True means the mouse steers the turret. OnRightStick clears it on any non-zero aim axis,
        /// and MoveUpdateLoop sets it again as soon as the mouse moves.
        /// </summary>
        private bool allowMouseAim = true;

        public event System.Action OnWeaponSwitched;

        public static event System.Action OnPlayerCollision;

        public event System.EventHandler<EventArgs<Collider>> OnPlayerCollided;

        /// <summary>
        /// Passes Model.FollowMe through. DestroyMe clears it before a delayed dive.
        /// </summary>
        public bool FollowMe => Model.FollowMe;

        /// <summary>
        /// When true, OnDestroy leaves the single-player input delegates in place.
        /// </summary>
        private bool wasMultiplayer;

        /// <summary>
        /// Whatever the model's harpoon has hooked, or null. Reeling, diving and death all check
        /// it.
        /// </summary>
        public GameObject Hooked => Model.Harpoon.Hooked;

        public void FishCollect(FishAIView fv, bool harpooned = false)
        {
            Controller.FishCollected(fv, harpooned);
        }

        public void WhaleCollect(MinkWhaleController fv, bool harpooned = false)
        {
            Controller.WhaleCollected(fv, harpooned);
        }

        /// <summary>
        /// Set by StartDive and SetupDive. It is cleared only on entering LEVEL_RISE from
        /// CUSTOMISATION. It controls loot loss in FixedUpdate and the rock and island handling in
        /// OnTriggerEnter.
        /// </summary>
        private bool isDiving = false;
        public bool IsDiving => isDiving;

        /// <summary>
        /// Mouse position at the end of the last mouse-aim step. MoveUpdateLoop compares against it
        /// to spot mouse movement while stick aiming is active.
        /// </summary>
        private Vector3 lastMousePos = new Vector3();
        private bool weaponInputRegistered = false;
        public bool WeaponInputRegistered => weaponInputRegistered;

        private bool harpoonInputRegistered = false;
        public bool HarpoonInputRegistered => harpoonInputRegistered;

        /// <summary>
        /// Read from player prefs on each OnEnable. Vibrate does nothing in play states while it is
        /// false.
        /// </summary>
        private bool allowRumble = false;
        /// <summary>
        /// Counts seconds of unpaused play since the temporary weapon was taken, and is reset to 0
        /// on each drop.
        /// </summary>
        private float tempWeaponTimer = 0f;
        private float tempWeaponLimit = 0f;

        /// <summary>
        /// Progress of the temporary weapon from 0 to 1. 3 s into a 10 s weapon gives 0.3.
        /// </summary>
        public float LinearTempWeaponTime => Mathf.InverseLerp(0f, tempWeaponLimit, tempWeaponTimer);

        private IEnumerator dropWeaponRoutineCache;

        /// <summary>
        /// One coroutine handle per rumble channel, so a new chassis rumble stops only the previous
        /// chassis rumble. BOTH restarts both channels.
        /// </summary>
        private IEnumerator rumbleChassisCacheRoutine;

        private IEnumerator rumbleWeaponCacheRoutine;

        /// <summary>
        /// Handle of the running FadeInTutorial step. PAUSE, LEVEL_RISE and DIVE-not-from-PAUSE
        /// stop it.
        /// </summary>
        private Coroutine tutorialRoutine;

        /// <summary>
        /// Index into the tutorial steps of the current layer. It is reset to 0 on LEVEL_RISE, so
        /// each layer starts at its first step.
        /// </summary>
        private int tutorialStep;

        public override void OnEnable()
        {
            // A missing key defaults to "on". Any other stored value turns rumble off until the
            // next enable.
            allowRumble = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString("vibration", "on") == "on" ? true : false ;
        }

        /// <summary>
        /// Movement input runs first, then the diving loot-loss check, then turret rotation, all on
        /// the physics step.
        /// </summary>
        private void FixedUpdate()
        {
            MoveUpdateLoop();

            if (isDiving)
            {
                // Loses loot only at zero or less health and only once per looseIntervall. Each
                // round removes one run pickup, one fish and one oil entry, and each loser
                // function copes with having nothing to drop.
                if (CurrentHealth <= 0 && Time.time >= lastLostItemTime + looseIntervall)
                {
                    lastLostItemTime = Time.time;
                    looseItem(1);
                    looseFish();
                    looseOil();
                }
            }

            AimUpdateLoop();
        }

        /// <summary>
        /// Takes the most recently collected pickup, the last list entry, rather than a random one.
        /// Returns null when the list is empty.
        /// </summary>
        private PickupModel pickRandomRunLoot()
        {
            PickupModel itemToReturn = null;
            if (currentRunLoot.Count > 0)
            {
                itemToReturn = currentRunLoot.Last();

                if (itemToReturn != null)
                    currentRunLoot.RemoveAt(currentRunLoot.Count - 1);

                return itemToReturn;
            }

            return null;
        }

        /// <summary>
        /// Removes one random fish from this run's encyclopedia, subtracts its value from current
        /// oil, and spawns a falling copy of its visual. Returns with no change when the run holds
        /// no fish.
        /// </summary>
        private void looseFish()
        {
            var filterdEntries = Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaFishEntry>().ToList();
            if (filterdEntries.Count < 1)
                return;

            var fishIndex = CydaNix.Util.RealRandom.Next(0, filterdEntries.Count);
            var randomFish = filterdEntries[fishIndex] as IEncyclopediaFishEntry;
            var fishPrefabs = ItemManagerView.Instance.Model.fishPrefabs.ToList();
            // Matches the prefab by fish name against the entry's GetFishName.
            var fishPrefab = fishPrefabs.Find(f => f.Model.fishName.Equals(randomFish.GetFishName()));
           
            // Only the GameObject carrying the prefab's SkinnedMeshRenderer is cloned, so the
            // dropped fish is that mesh subtree without the prefab's root components.
            var loosingFishModel = fishPrefab.GetComponentInChildren<SkinnedMeshRenderer>().gameObject;

            Encyclopedia.Instance.CurrentRun.Remove(randomFish);
            GameView.Instance.GameStatusManager.ChangeCurrentOil(-randomFish.GetValue());

            spawnLoosingFish(loosingFishModel, randomFish);
        }

        /// <summary>
        /// Removes the last MONEY-type pickup entry of this run, subtracts the fixed
        /// PlayerSettings.Money_Pickup_Worth, and spawns a barrel from the money prefab's second
        /// child. Does nothing when the run has no money entries.
        /// </summary>
        private void looseOil()
        {
            var filterdEntries = Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>().ToList();
            var filterdOilEntries = filterdEntries.Where(pi => (pi as IEncyclopediaPickupEntry).GetLootType().Equals(Loot.LootType.MONEY)).ToList();
            if (filterdOilEntries.Count > 0)
            {
                var loosingOil = filterdOilEntries.LastOrDefault();
                var oilPrefab = ItemManagerView.Instance.Model.moneyPrefab.transform.GetChild(1).gameObject;

                Encyclopedia.Instance.CurrentRun.Remove(loosingOil);
                GameView.Instance.GameStatusManager.ChangeCurrentOil(-PlayerSettings.Money_Pickup_Worth);

                spawnLoosingOil(oilPrefab);
            }
        }

        /// <summary>
        /// Drops up to amount of the newest run pickups. Each encyclopedia entry is removed even
        /// when its ID is empty, and only non-empty IDs spawn a prop. An amount of 0 does nothing.
        /// </summary>
        private void looseItem(int amount = 1)
        {
            for (int i = 0; i < amount; i++)
            {
                var launchingItem = pickRandomRunLoot();

                if(launchingItem != null)
                {
                    string id = launchingItem.ID;

                    Encyclopedia.Instance.RemoveEntry(launchingItem);

                    if (id == string.Empty)
                        continue;

                    spawnLoosingItem(id);
                }
            }
        }

        /// <summary>
        /// Spawns a physics prop for an inventory item and returns quietly if the item or its
        /// gameItemPrefab is missing. The prop inherits part of the plane's velocity, gets a small
        /// random sideways push, and is destroyed after 10 s.
        /// </summary>
        private void spawnLoosingItem(string itemID)
        {
            var repoItem = GameView.Instance.Inventory.GetItemByID(itemID);
            if (repoItem == null)
                return;

            if (repoItem.model.gameItemPrefab == null)
                return;

            // Keeps only the vertical part of 40% of velocity as a start offset. At velocity (10,
            // 5, 0) the prop appears 2 units above the plane.
            Vector3 pushLootOutOfHead = this.myRigidbody.velocity * 0.4f;
            pushLootOutOfHead.x = 0f;
            pushLootOutOfHead.z = 0f;
            GameObject droppedItem = Instantiate(repoItem.model.gameItemPrefab.gameObject, transform.position + pushLootOutOfHead, Quaternion.identity);
            // Pausable is added so the dropped prop is handled by the game's pause like other
            // pausable objects.
            droppedItem.AddComponent<Pausable>();

            droppedItem.gameObject.name = "LostItem_" + itemID;


            // Subscribers are told before the rigidbody is set up, so they get the transform at
            // its spawn point.
            OnCargoLost?.Invoke(droppedItem.transform, itemID);

            var rb = droppedItem.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = droppedItem.AddComponent<Rigidbody>();
            }

            // 70% of the plane's velocity plus an impulse of 0.05 to 0.3 along a random XZ vector
            // whose parts each range from -1 to 1.
            rb.velocity = this.myRigidbody.velocity * 0.7f;
            var randomDir = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
            var randomForce = Random.Range(0.05f, 0.3f);
            rb.AddForce(randomDir * randomForce, ForceMode.Impulse);

            Destroy(droppedItem, 10f);
        }

        /// <summary>
        /// Fish counterpart of spawnLoosingItem with the same offset, push and 10 s lifetime. It is
        /// named from the entry and reported through OnFishLost.
        /// </summary>
        private void spawnLoosingFish(GameObject prefab, IEncyclopediaFishEntry fishEntry)
        {
            Vector3 pushLootOutOfHead = this.myRigidbody.velocity * 0.4f;
            pushLootOutOfHead.x = 0f;
            pushLootOutOfHead.z = 0f;
            GameObject droppedFish = Instantiate(prefab, transform.position + pushLootOutOfHead, Quaternion.identity);
            droppedFish.AddComponent<Pausable>();

            droppedFish.gameObject.name = "LostFish_" + fishEntry.GetName();

            OnFishLost?.Invoke(droppedFish.transform, fishEntry);

            var rb = droppedFish.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = droppedFish.AddComponent<Rigidbody>();
            }

            rb.velocity = this.myRigidbody.velocity * 0.7f;
            var randomDir = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
            var randomForce = Random.Range(0.05f, 0.3f);
            rb.AddForce(randomDir * randomForce, ForceMode.Impulse);
            
            Destroy(droppedFish, 10f);
        }

        /// <summary>
        /// Oil counterpart of spawnLoosingItem, reported through OnOilLost without an ID.
        /// </summary>
        private void spawnLoosingOil(GameObject prefab)
        {
            Vector3 pushLootOutOfHead = this.myRigidbody.velocity * 0.4f;
            pushLootOutOfHead.x = 0f;
            pushLootOutOfHead.z = 0f;
            GameObject droppedOil = Instantiate(prefab, transform.position + pushLootOutOfHead, Quaternion.identity);
            droppedOil.AddComponent<Pausable>();

            droppedOil.gameObject.name = "LostOil_Barell";

            OnOilLost?.Invoke(droppedOil.transform);

            var rb = droppedOil.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = droppedOil.AddComponent<Rigidbody>();
            }

            rb.velocity = this.myRigidbody.velocity * 0.7f;
            // Spin comes from the vertical offset's direction. Rising or falling gives (0, ±1, 0),
            // a spin of 1 rad/s about Y. With no vertical speed the normalized vector is zero and
            // the barrel does not spin.
            rb.angularVelocity = pushLootOutOfHead.normalized;

            var randomDir = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
            var randomForce = Random.Range(0.05f, 0.3f);
            rb.AddForce(randomDir * randomForce, ForceMode.Impulse);
            
            Destroy(droppedOil, 10f);
        }

        /// <summary>
        /// Bound to both aim axes. Outside pause, LEVEL_RISE, DIVE and CRASH_HOME, any non-zero aim
        /// axis hands aiming to the stick. Only MoveUpdateLoop, on mouse movement, hands it back.
        /// </summary>
        private void OnRightStick(InputActionEventData data)
        {
            if (GameView.Instance.Paused || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.CurrentState == GameModel.State.DIVE || GameView.Instance.CurrentState == GameModel.State.CRASH_HOME)
                return;

            var dir = data.GetAxis();
            if (dir != 0f)
            {
                allowMouseAim = false;
            }
        }

        /// <summary>
        /// The button state is read before the guards, so both press and release reach
        /// ShootTrigger. It returns while paused, without a primary, or with the alternate selected
        /// but no alternate view.
        /// </summary>
        private void OnWeaponFire(InputActionEventData data)
        {
            bool pressed = data.GetButton();
            if (GameView.Instance.Paused || Weapon == null || (Model.UsingAlternateWeapon && WeaponAlternate == null))
                return;

            var amplifier = 1f;
            var overdrive = Controller.CheckForOverdrive();
            var rage = Controller.CheckForRage();

            if (overdrive)
                amplifier = Model.OverdriveAmplifier;

            // Rage is checked after overdrive, so when both are active the rage amplifier wins.
            if (rage)
                amplifier = Model.RageAmplifier;

            if (GameView.Instance.CurrentState != GameModel.State.LEVEL_RISE && GameView.Instance.CurrentState != GameModel.State.DIVE)
            {
                if (!Model.UsingAlternateWeapon)
                {
                    Weapon.ShootTrigger(pressed, amplifier);
                }
                else
                {
                    WeaponAlternate.ShootTrigger(pressed, amplifier);
                }
                // With AfterShotCancel, one shot during overdrive locks all weapons for
                // OverdriveCooldown.
                if (overdrive && Model.AfterShotCancel)
                {
                    LockWeaponsAfterOverdrive();
                }
            }
        }

        /// <summary>
        /// Press and release both pass to the harpoon, except while paused or in LEVEL_RISE or
        /// DIVE.
        /// </summary>
        private void OnHarpoonFire(InputActionEventData data)
        {
            bool pressed = data.GetButton();
            if (GameView.Instance.Paused || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.CurrentState == GameModel.State.DIVE)
                return;

            Harpoon.ShootTrigger(pressed);
        }

        /// <summary>
        /// Acts only on button-down. A temporary weapon is dropped instead of switching. Otherwise
        /// both triggers are released, the selection changes through the controller, and views and
        /// icon are updated.
        /// </summary>
        private void OnSwitchWeapon(InputActionEventData data)
        {
            if (GameView.Instance.Paused || Weapon == null)
                return;

            if (data.GetButtonDown())
            {
                if (Model.UsingTemporaryWeapon)
                {
                    DropTempWeaponImmediately();
                }
                else
                {
                    // First resetWeapons releases both triggers under the current selection. The
                    // second applies whatever Model.UsingAlternateWeapon holds after
                    // Controller.ChangeWeapon.
                    resetWeapons(!Model.UsingAlternateWeapon);

                    //use other weapon
                    if (WeaponAlternate != null)
                        Controller.ChangeWeapon();
                    else
                        Model.UsingAlternateWeapon = false;

                    OnWeaponSwitched?.Invoke();

                    if (Model.UsingAlternateWeapon && WeaponAlternate != null)
                        WeaponChangedEvent(new EventArgs<Sprite, float>(WeaponAlternate.ShopIcon, 0f));
                    else if (!Model.UsingAlternateWeapon && Weapon != null)
                        WeaponChangedEvent(new EventArgs<Sprite, float>(Weapon.ShopIcon, 0f));

                    resetWeapons(!Model.UsingAlternateWeapon);
                }
            }
        }

        /// <summary>
        /// Makes exactly one slot used and visible, chosen by primary, and releases both triggers
        /// so a held fire button does not keep firing from the hidden weapon.
        /// </summary>
        private void resetWeapons(bool primary)
        {
            if (WeaponAlternate != null)
            {
                WeaponAlternate.SetUsing(!primary);
                WeaponAlternate.ShowGraphics(!primary);
                WeaponAlternate.ShootTrigger(false);
            }

            if (Weapon != null)
            {
                Weapon.SetUsing(primary);
                Weapon.ShowGraphics(primary);
                Weapon.ShootTrigger(false);
            }
        }

        /// <summary>
        /// Press and release become OnLeftBumper(true) and OnLeftBumper(false). The button is
        /// ignored in DIVE and when nobody is subscribed.
        /// </summary>
        private void OnSpecialAbility(InputActionEventData data)
        {
            if (GameView.Instance.CurrentState != GameModel.State.DIVE)
            {
                bool downThisFrame = data.GetButtonDown();
                bool upThisFrame = data.GetButtonUp();
                if (OnLeftBumper != null)
                {
                    if (downThisFrame)
                    {
                        OnLeftBumper(this, true);
                    }
                    else if (upThisFrame)
                    {
                        OnLeftBumper(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored on the story screen and while the tutorial waits for a key. Presses within 0.2 s
        /// of the last toggle are dropped: after a toggle at 5.0, the next counts only after 5.2.
        /// Only in-run presses toggle.
        /// </summary>
        private void OnTogglePause(InputActionEventData data)
        {
            if (GameView.Instance.CurrentState == GameModel.State.STORY_SCREEN ||
                (GameModeSettings.Instance.LoadTutorial && TutorialController.Instance.WaitingForKey))
                return;

            if (data.GetButtonDown())
            {
                if (GameView.Instance.IsInRun && Time.time > GameView.Instance.LastPauseToggled + 0.2f)
                {
                    GameView.Instance.LastPauseToggled = Time.time;
                    if (GameView.Instance.CurrentState == GameModel.State.LEVEL || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE ||
                        GameView.Instance.CurrentState == GameModel.State.DIVE || GameView.Instance.CurrentState == GameModel.State.MICROMISSIONS_SCREEN)
                    {
                        // Only LEVEL, LEVEL_RISE, DIVE and a micro mission can be paused. From any other state
                        // (normally PAUSE), this press restores the state saved when the game was
                        // paused.
                        GameView.Instance.StateBeforePause = GameView.Instance.CurrentState;
                        GameView.Instance.SetGameState(GameModel.State.PAUSE);
                    }
                    else
                        GameView.Instance.SetGameState(GameView.Instance.StateBeforePause);
                }
            }
        }

        /// <summary>
        /// Shortens the rope while ReelIn is held. This needs a hooked object and a live rope, and
        /// does not happen in CRASH_HOME or DIVE.
        /// </summary>
        private void OnReelIn(InputActionEventData data)
        {
            var harpoon = (Harpoon as HarpoonGunView);
            if (Hooked == null || (!harpoon.HarpoonRope.RopeOnline || GameView.Instance.CurrentState == GameModel.State.CRASH_HOME ||
                                   GameView.Instance.CurrentState == GameModel.State.DIVE))
                return;

            var pressed = data.GetButton();
            if (pressed)
            {
                float shorteningAmount = 12f;
                if (harpoon.HarpoonRope.CanDragStuff)
                {
                    // Draggable objects reel by at least their collider's extent plus 2: a hooked
                    // rock with extents magnitude 15 gives 17. Pickups and fish get 0 instead.
                    shorteningAmount = Mathf.Max(shorteningAmount, Hooked.GetComponentInChildren<Collider>().bounds.extents.magnitude + 2f);
                    shorteningAmount = Hooked.GetComponentInChildren<PickupView>() == null && Hooked.GetComponentInChildren<FishAIView>() == null ? shorteningAmount : 0f;
                }
                harpoon.ShortenRope(.1f, shorteningAmount);
            }
        }

        /// <summary>
        /// Returns with player still null if Rewired is not ready, which makes every other register
        /// or unregister call a no-op. Otherwise it binds all eight action handlers on the normal
        /// update loop and arms the primary weapon.
        /// </summary>
        public virtual void RegisterInputsSinglePlayer()
        {
            if (!ReInput.isReady)
            {
                return;
            }
            player = ReInput.players.GetPlayer(Model.PlayerID);

            player.AddInputEventDelegate(OnRightStick, UpdateLoopType.Update, Action.AimHorizontal);
            player.AddInputEventDelegate(OnRightStick, UpdateLoopType.Update, Action.AimVertical);
            player.AddInputEventDelegate(OnWeaponFire, UpdateLoopType.Update, Action.ShootWeapon);

            player.AddInputEventDelegate(OnHarpoonFire, UpdateLoopType.Update, Action.ShootHarpoon);

            player.AddInputEventDelegate(OnSwitchWeapon, UpdateLoopType.Update, Action.SwitchWeapon);
            player.AddInputEventDelegate(OnSpecialAbility, UpdateLoopType.Update, Action.SpecialAbility);
            player.AddInputEventDelegate(OnReelIn, UpdateLoopType.Update, Action.ReelIn);
            player.AddInputEventDelegate(OnTogglePause, UpdateLoopType.Update, Action.Pause);
            weaponInputRegistered = true;
            harpoonInputRegistered = true;

            if (Weapon != null)
                Weapon.CanShoot = true;
        }

        /// <summary>
        /// Removes the same eight handlers RegisterInputsSinglePlayer added and disarms the
        /// primary. OnDestroy calls it unless wasMultiplayer is set.
        /// </summary>
        public virtual void UnregisterInputsSinglePlayer()
        {
            if (player == null)
            {
                return;
            }

            player.RemoveInputEventDelegate(OnRightStick, UpdateLoopType.Update, Action.AimHorizontal);
            player.RemoveInputEventDelegate(OnRightStick, UpdateLoopType.Update, Action.AimVertical);

            player.RemoveInputEventDelegate(OnWeaponFire, UpdateLoopType.Update, Action.ShootWeapon);
            player.RemoveInputEventDelegate(OnHarpoonFire, UpdateLoopType.Update, Action.ShootHarpoon);

            player.RemoveInputEventDelegate(OnSwitchWeapon, UpdateLoopType.Update, Action.SwitchWeapon);
            player.RemoveInputEventDelegate(OnSpecialAbility, UpdateLoopType.Update, Action.SpecialAbility);
            player.RemoveInputEventDelegate(OnReelIn, UpdateLoopType.Update, Action.ReelIn);
            player.RemoveInputEventDelegate(OnTogglePause, UpdateLoopType.Update, Action.Pause);

            weaponInputRegistered = false;
            harpoonInputRegistered = false;
            if (Weapon != null)
                Weapon.CanShoot = false;
        }

        /// <summary>
        /// Removes only fire and weapon switch. Aim, harpoon, reel, special and pause inputs stay
        /// bound.
        /// </summary>
        public void UnregisterInputsWeapon()
        {
            if (player == null)
            {
                return;
            }

            player.RemoveInputEventDelegate(OnWeaponFire, UpdateLoopType.Update, Action.ShootWeapon);
            player.RemoveInputEventDelegate(OnSwitchWeapon, UpdateLoopType.Update, Action.SwitchWeapon);
            weaponInputRegistered = false;
            if (Weapon != null)
                Weapon.CanShoot = false;
        }

        /// <summary>
        /// Counterpart of UnregisterInputsWeapon. It needs RegisterInputsSinglePlayer to have set
        /// player.
        /// </summary>
        public void RegisterInputsWeapon()
        {
            if (player == null)
            {
                return;
            }

            player.AddInputEventDelegate(OnWeaponFire, UpdateLoopType.Update, Action.ShootWeapon);
            player.AddInputEventDelegate(OnSwitchWeapon, UpdateLoopType.Update, Action.SwitchWeapon);
            weaponInputRegistered = true;
            if (Weapon != null)
                Weapon.CanShoot = true;
        }

        /// <summary>
        /// Unbinds only the harpoon fire action and clears harpoonInputRegistered.
        /// </summary>
        public void UnregisterInputHarpoon()
        {
            if (player == null)
            {
                return;
            }

            player.RemoveInputEventDelegate(OnHarpoonFire, UpdateLoopType.Update, Action.ShootHarpoon);
            harpoonInputRegistered = false;
        }

        public void RegisterInputHarpoon()
        {
            if (player == null)
            {
                return;
            }

            player.AddInputEventDelegate(OnHarpoonFire, UpdateLoopType.Update, Action.ShootHarpoon);
            harpoonInputRegistered = true;
        }

        /// <summary>
        /// Replaces this plane with a fresh clone of the ItemManager's player template for
        /// playerID. The radar is switched off during the swap and back on afterwards. Weapons are
        /// stripped from the template before cloning. Player IDs above 0 spawn 5 units to the right
        /// of Player0. The new plane is handed to LevelView and enabled, and this one is destroyed.
        /// </summary>
        public void SetUpSinglePlane(int playerID = 0)
        {
            GameObject radarGo = null;
            if (FindObjectOfType<RadarReciever>() != null)
            {
                radarGo = FindObjectOfType<RadarReciever>().gameObject;
                radarGo.SetActive(false);
            }

            var origGo = ItemManagerView.Instance.Model.Player;
            var lastPlayer = origGo.GetComponent<PlayerView>();

            // PlayerID and weapon removal are applied to the template object itself before
            // Instantiate copies it.
            lastPlayer.Model.PlayerID = playerID;
            lastPlayer.RemoveWeapon(lastPlayer.Weapon);
            lastPlayer.RemoveWeapon(lastPlayer.WeaponAlternate);
            foreach (var weapon in lastPlayer.Weapon2)
            {
                lastPlayer.RemoveWeapon(weapon);
            }

            Vector3 secondPos = myTransform.position;
            if (playerID > 0)
            {
                secondPos = GameView.Instance.LevelView.Player0.transform.position + GameView.Instance.LevelView.Player0.transform.right * 5f;
            }

            GameObject go = GameObject.Instantiate<GameObject>(origGo, secondPos, myTransform.rotation);
            go.name = "Player " + playerID;
            PlayerView newPlayer = go.GetComponent<PlayerView>();
            GameView.Instance.LevelView.SetNewPlayer1(newPlayer);
            newPlayer.movement.SetMovementAbility(true);
            newPlayer.movement.SetAnimationLock(false);

            newPlayer.Controller.SetActive(true);
            if (radarGo != null)
                radarGo.SetActive(true);

            DestroyMe();
        }

        /// <summary>
        /// Records the kill with the current time in Model.Kills, then raises OnKill with that
        /// record.
        /// </summary>
        public void AddKillStat(ActorType victim)
        {
            Model.Kills.AddKill(victim, Time.time);

            OnKill?.Invoke(this, new EventArgs<ComboStats>(Model.Kills));
        }

        /// <summary>
        /// Order matters. The loot list and equipment must exist before the first weapon getter,
        /// because AssignWeapons writes equipment IDs. Plane parts come from the status manager
        /// before weapons are looked up. Movement gets its owner and speed before the controller
        /// sets up combo stats.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            currentRunLoot = new List<PickupModel>();
            currentEquipment = new PlayerEquipment();
            gameObject.tag = "Player";
            RegisterUpdate();
            Model.MainCamera = Camera.main;

            Model.OnHealthIsLow += showHealthWarning;
            Model.OnHealthIsSafe += hideHealthWarning;
            Model.OnFishCollected += HandleOnFishCollected;

            planeGraphicsManager = GetComponent<PlaneCustomizationManager>();
            planeGraphicsManager.SetPlanePartsFromStatusManager();

            OnKill += OnKilledSomething;

            movement = GetComponent<MovementView>();
            movement.SetOwner(this);
            movement.Speed = Model.speed;

            Controller.IniComboStats();

            if (Weapon != null)
            {
                Weapon.SetOwner(this);
            }

            if (WeaponAlternate != null)
            {
                WeaponAlternate.SetOwner(this);
            }
            // Harpoon.SetOwner has no null guard, so the plane must carry a HARPOON-slot view.
            Harpoon.SetOwner(this);

            if (Weapon2 != null)
            {
                foreach (var w2 in Weapon2)
                {
                    w2.SetOwner(this);
                }
            }

            Model.Harpoon = GetComponentInChildren<HarpoonGunView>();


            // Sends the starting primary icon with duration 0, as used for permanent weapons.
            if (Weapon != null)
                WeaponChangedEvent(new EventArgs<Sprite, float>(Weapon.ShopIcon, 0f));
        }

        /// <summary>
        /// Replays the current game state through OnGameStateChanged, so a plane spawned mid-run
        /// sets up its tutorial, invulnerability and animation lock as though the state had just
        /// changed.
        /// </summary>
        public override void Start()
        {
            base.Start();
            RegisterInputsSinglePlayer();
            OnGameStateChanged(GameView.Instance.Model, GameView.Instance.CurrentState);

            currentLayer = 1;
        }

        public void OnKilledSomething(object sender, EventArgs<ComboStats> e)
        {

        }

        /// <summary>
        /// Includes inactive children, so every pooled particle under the plane goes back to its
        /// pool parent instead of being destroyed with the plane.
        /// </summary>
        private void unparentAllParticles()
        {
            ParticlePoolObject[] @particles = transform.gameObject.GetComponentsInChildren<ParticlePoolObject>(true);
            foreach (ParticlePoolObject p in particles)
            {
                p.SetPoolParent();
            }
        }

        /// <summary>
        /// Unsubscribes the same model and kill handlers Awake attached, after returning pooled
        /// particles, and then runs the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (!wasMultiplayer)
            {
                UnregisterInputsSinglePlayer();
            }

            unparentAllParticles();

            Model.OnHealthIsLow -= showHealthWarning;
            Model.OnHealthIsSafe -= hideHealthWarning;

            OnKill -= OnKilledSomething;
            Model.OnFishCollected -= HandleOnFishCollected;

            base.OnDestroy();
        }

        /// <summary>
        /// Set by the model's low-health event and cleared by its safe event. The show handler
        /// ignores DIVE and CRASH_HOME.
        /// </summary>
        private bool healthWarningVisible = false;

        private void showHealthWarning()
        {
            if (healthWarningVisible || GameView.Instance.CurrentState == GameModel.State.DIVE ||
                GameView.Instance.CurrentState == GameModel.State.CRASH_HOME)
                return;

            healthWarningVisible = true;
        }

        /// <summary>
        /// Finds the ReturnHome action's category in the Rewired mapping and asks
        /// VisualButtonMapper for that button's icon.
        /// </summary>
        private Sprite getReturnButton()
        {
            var actionElement = ReInput.mapping.GetAction(Action.ReturnHome);
            var categoryId = actionElement.categoryId;
            return VisualButtonMapper.Instance.GetIcon(Action.ReturnHome, categoryId, false);
        }

        private void hideHealthWarning()
        {
            healthWarningVisible = false;
        }

        /// <summary>
        /// Time of the last loot-loss round, compared against looseIntervall in FixedUpdate.
        /// </summary>
        private float lastLostItemTime;

        /// <summary>
        /// Pickups gathered this run, in order of collection, filled by PickupPickup. Loss takes
        /// from the end. It is cleared when LEVEL_RISE follows CUSTOMISATION.
        /// </summary>
        private List<PickupModel> currentRunLoot;

        /// <summary>
        /// Puts newWeaponID into the active slot for duration seconds. On the first temporary
        /// pickup it saves the slot's current view and ID for restoring later. A second pickup
        /// drops the first one, which restores the original and resets the timer to 0, so the new
        /// weapon gets its full duration. Then the slot part is changed and the weapons are scanned
        /// again.
        /// </summary>
        public void AssignTempWeapon(string newWeaponID, float duration)
        {
            if (Weapon == null)
                return;

            var planeSlot = !UsingAlternateWeapon ? GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON : GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON;

            if (!Model.UsingTemporaryWeapon)
            {
                tempWeaponTimer = 0f;
                tempWeaponLimit = duration;
                Model.UsingTemporaryWeapon = true;

                if (!UsingAlternateWeapon)
                {
                    _tempWeapon = _weapon;
                    // Saved before SetPlanePart overwrites the slot, because
                    // DropTempWeaponImmediately writes this ID back.
                    tempWeaponID = planeGraphicsManager.CurrentWeaponID;
                }
                else
                {
                    _tempWeapon = _weaponAlternate;
                    tempWeaponID = planeGraphicsManager.CurrentAlternateWeaponID;
                }
            }
            else
            {
                DropTempWeaponImmediately();
                tempWeaponLimit = duration;
                Model.UsingTemporaryWeapon = true;
                WeaponChangedEvent(new EventArgs<Sprite, float>(Weapon.ShopIcon, 0f));
            }

            GameView.Instance.GameStatusManager.SetPlanePart(planeSlot, newWeaponID);
            AssignWeapons();

            IWeaponView showing = Weapon;
            if (UsingAlternateWeapon)
                showing = WeaponAlternate;

            // Unlike permanent changes, the icon event carries the real duration.
            WeaponChangedEvent(new EventArgs<Sprite, float>(showing.ShopIcon, duration));

            if (UsingAlternateWeapon)
                WeaponAlternate.SetOwner(this);
            else
                Weapon.SetOwner(this);
        }

        public void CheckCriticalHealth()
        {
            Controller.CheckCriticalHealth();
        }

        /// <summary>
        /// ID that was in the active slot before the temporary weapon. The drop restores it, and a
        /// second temporary pickup does not overwrite it.
        /// </summary>
        private string tempWeaponID;

        /// <summary>
        /// Counts only unpaused frames. With time 5 and a 2 s pause in between, the drop happens
        /// about 7 s after starting.
        /// </summary>
        private IEnumerator DropWeaponRoutine(float time)
        {
            float myTime = 0f;
            float addition = Time.deltaTime;

            while (myTime < time)
            {
                if (GameView.Instance.Paused)
                    addition = 0f;
                else
                    addition = Time.deltaTime;

                myTime += addition;
                yield return null;
            }

            DropTempWeaponImmediately();
        }

        /// <summary>
        /// Ends the temporary weapon for whichever slot is selected. It releases both triggers,
        /// shows and enables the slot's view, and puts the saved view back in the field. It
        /// restores the saved ID through SetPlanePart and sends a zero-duration icon. AssignWeapons
        /// then overwrites slot fields with whatever views GetWeapons returns.
        /// </summary>
        private void DropTempWeaponImmediately()
        {
            Model.UsingTemporaryWeapon = false;
            tempWeaponTimer = 0f;

            if (UsingAlternateWeapon)
            {
                if (Weapon != null)
                {
                    Weapon.ShootTrigger(false);
                    Weapon.SetUsing(false);
                }

                if (WeaponAlternate != null)
                {
                    WeaponAlternate.ShootTrigger(false);
                    WeaponAlternate.ShowGraphics(true);
                    WeaponAlternate.SetUsing(true);
                    WeaponAlternate.SetOwner(this);

                    // The ShowGraphics, SetUsing and SetOwner calls above go to the view in the
                    // slot before this reassignment. The icon event after it reads the restored
                    // view.
                    _weaponAlternate = _tempWeapon;

                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON, tempWeaponID);
                    WeaponChangedEvent(new EventArgs<Sprite, float>(WeaponAlternate.ShopIcon, 0f));
                }
            }
            else
            {
                if (WeaponAlternate != null)
                {
                    WeaponAlternate.ShootTrigger(false);
                    WeaponAlternate.SetUsing(false);
                }

                if (Weapon != null)
                {
                    Weapon.ShootTrigger(false);
                    Weapon.ShowGraphics(true);
                    Weapon.SetUsing(true);
                    Weapon.SetOwner(this);

                    _weapon = _tempWeapon;

                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON, tempWeaponID);
                    WeaponChangedEvent(new EventArgs<Sprite, float>(Weapon.ShopIcon, 0f));
                }
            }

            AssignWeapons();
        }

        /// <summary>
        /// Reads the move stick each physics step. In mouse mode the turret follows the screen
        /// mouse position. In stick mode any mouse movement switches back to mouse aim for the next
        /// step. Otherwise the aim stick steers.
        /// </summary>
        private void MoveUpdateLoop()
        {
            LeftStickDir = player.GetAxis2D(Action.MoveHorizontal, Action.MoveVertical);

            if (allowMouseAim)
            {
                Controller.TurretRotation(Input.mousePosition, transform.position);
            }
            else
            {
                if (lastMousePos != Input.mousePosition)
                {
                    allowMouseAim = true;
                    // Returns before lastMousePos is updated. The next step runs in mouse mode and
                    // records the new position.
                    return;
                }
                else
                    RightStickDir = player.GetAxis2D(Action.AimHorizontal, Action.AimVertical);
            }
            lastMousePos = Input.mousePosition;
        }

        private void AimUpdateLoop()
        {
            // Skipped in LEVEL_RISE so the zero rotations set when that state began are not
            // overwritten.
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE)
                return;

            RotateTurret();

            // Pins the tutorial sprite to a fixed world rotation of (90, -90, 0) so it does not
            // turn with the plane.
            if (Model.TutorialInfoSprite.gameObject.activeSelf)
                Model.TutorialInfoSprite.gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, -90, 0));
        }

        /// <summary>
        /// The temporary-weapon timer advances only while unpaused. With a 10 s limit, the drop
        /// comes on the first unpaused frame where the total reaches 10.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (GameView.Instance.Paused)
                return;

            if (Model.UsingTemporaryWeapon)
            {
                tempWeaponTimer += Time.deltaTime;

                if (tempWeaponTimer >= tempWeaponLimit)
                {
                    DropTempWeaponImmediately();
                }
            }
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {

            // Entering DIVE or LEVEL always starts a fresh invulnerability window. It is 2 s for
            // LEVEL and for DIVE that does not follow PAUSE. Resuming DIVE from PAUSE gives only
            // 0.01 s.
            if (e.Value == GameModel.State.DIVE || e.Value == GameModel.State.LEVEL)
            {
                //Arriving from portal so reactivate the weapon buttons
                if (GameView.Instance.LastState == GameModel.State.LEVEL_RISE)
                {
                    // Resets the turret to face +X. The two SwitchWeapons calls run the show and
                    // hide logic twice and raise OnWeaponSwitched twice.
                    Controller.TurretRotation(new Vector3(1f, 0f, 0f), myTransform.position);
                    SwitchWeapons();
                    SwitchWeapons();
                }
                //Leaving and going back into the game world, moving from the screen to the world
                float invulnerabilityDuration = 0.01f;
                if (e.Value == GameModel.State.DIVE)
                {
                    if (GameView.Instance.LastState != GameModel.State.PAUSE)
                    {
                        invulnerabilityDuration = 2f;
                        Model.HealthIsSafe();
                        HarpoonGunView harpoon = (Harpoon as HarpoonGunView);
                        // A rope that cannot drag is dropped, and a hooked object that stays is
                        // made non-kinematic so physics moves it during the dive.
                        if (!harpoon.RefreshedCanDrag)
                        {
                            harpoon.DetachRope();
                        }

                        if (harpoon.Hooked != null)
                        {
                            harpoon.Hooked.GetComponent<Rigidbody>().isKinematic = false;
                        }

                        if (tutorialRoutine != null)
                            StopCoroutine(tutorialRoutine);
                        Model.TutorialInfoSprite.gameObject.SetActive(false);
                    }
                }
                else if (e.Value == GameModel.State.LEVEL)
                {
                    invulnerabilityDuration = 2f;
                }
                // Cancels every pending Invoke on this behaviour, including an earlier
                // StopInvunerability, so an older, shorter timer cannot end the new window early.
                CancelInvoke();
                Model.StartInvunerability();
                // The string must match the StopInvunerability method name exactly, or the
                // invulnerability never ends.
                Invoke("StopInvunerability", invulnerabilityDuration);
            }

            // Coming from CUSTOMISATION starts a new run, so diving stops and the run loot is
            // emptied. Every LEVEL_RISE resets the tutorial to step 0, hides it, locks animation
            // and zeroes all turret rotations. Invulnerability here has no timed stop, and the
            // next DIVE or LEVEL sets one.
            if (e.Value == GameModel.State.LEVEL_RISE)
            {
                if (GameView.Instance.LastState == GameModel.State.CUSTOMISATION)
                {

                    isDiving = false;
                    currentRunLoot.Clear();
                }
                Model.TutorialShown = false;
                tutorialStep = 0;
                if (tutorialRoutine != null)
                    StopCoroutine(tutorialRoutine);
                Model.TutorialInfoSprite.gameObject.SetActive(false);

                Model.StartInvunerability();
                movement.SetAnimationLock(true);
                if (Weapon != null)
                    Weapon.RotateManually(Quaternion.Euler(0, 0, 0));
                if (WeaponAlternate != null)
                    WeaponAlternate.RotateManually(Quaternion.Euler(0, 0, 0));
                Harpoon.RotateManually(Quaternion.Euler(0, 0, 0));
            }
            else if (e.Value == GameModel.State.LEVEL)
            {
                movement.SetAnimationLock(false);

                //tutorial first step, or the step a pause stopped
                if (!Model.TutorialShown)
                    CheckForTutorial(tutorialStep);
            }

            // The pause stops the tutorial step; the return to LEVEL starts that step again.
            if (e.Value == GameModel.State.PAUSE)
            {
                Model.TutorialShown = false;
                if (tutorialRoutine != null)
                    StopCoroutine(tutorialRoutine);
                Model.TutorialInfoSprite.gameObject.SetActive(false);
            }

            // End states stop both rumble channels at once.
            if (e.Value == GameModel.State.CRASH_HOME || e.Value == GameModel.State.RETURN_HOME ||
                e.Value == GameModel.State.GAME_WON || e.Value == GameModel.State.GAME_OVER)
            {
                StopVibration();
            }

            // The base handler runs after the plane's own handling.
            base.OnGameStateChanged(sender, e);
        }

        /// <summary>
        /// Collects the tutorial steps whose LevelLayer matches the current layer and shows step
        /// start if it exists. With 3 steps, the chain started by FadeInTutorial ends when
        /// CheckForTutorial(3) finds Count 3 not greater than 3. A missing step changes nothing.
        /// </summary>
        private void CheckForTutorial(int start)
        {
            tutorialStep = start;
            //check for Tutorial display
            var tutorialDisplayed = GameModeSettings.Current.TutorialSteps.ToList().Where(
                t => t.LevelLayer == GameView.Instance.LevelView.CurrentLayer).ToList();

            if (tutorialDisplayed != null && tutorialDisplayed.Count > start && tutorialDisplayed[start] != null)
            {
                Model.TutorialShown = true;
                Model.TutorialInfoSprite.sprite = tutorialDisplayed[start].Image;
                // Each step waits 2 s, fades to half alpha over 1 s, stays for its
                // DisplayDuration, then fades out over 1 s. After one more frame it starts the
                // next step. The running step is stopped through its handle in tutorialRoutine.
                tutorialRoutine = StartCoroutine(FadeInTutorial(2f, 1f, tutorialDisplayed[start].DisplayDuration, start));
            }
        }

        /// <summary>
        /// Alpha rises as t / fadeDuration times 0.5: with a 1 s fade, t = 0.25 gives 0.125. Both
        /// loops can end a frame short of the target, so each is followed by setting the exact
        /// final color.
        /// </summary>
        private IEnumerator FadeInTutorial(float delay, float fadeDuration, float stayDuration, int step)
        {
            Model.TutorialInfoSprite.gameObject.SetActive(true);
            yield return new WaitForSeconds(delay);

            var col = Color.white;
            col.a = 0f;
            var targetCol = col;
            targetCol.a = 0.5f;
            var lerp = 0f;

            for (float t = 0; t < fadeDuration; t += Time.deltaTime)
            {
                lerp = Mathf.InverseLerp(0, fadeDuration, t);
                var newColor = Color.Lerp(col, targetCol, lerp);
                Model.TutorialInfoSprite.color = newColor;

                yield return null;
            }

            Model.TutorialInfoSprite.color = targetCol;

            yield return new WaitForSeconds(stayDuration);

            for (float t = 0; t < fadeDuration; t += Time.deltaTime)
            {
                lerp = Mathf.InverseLerp(0, fadeDuration, t);
                var newColor = Color.Lerp(targetCol, col, lerp);
                Model.TutorialInfoSprite.color = newColor;

                yield return null;
            }

            Model.TutorialInfoSprite.color = col;
            Model.TutorialInfoSprite.gameObject.SetActive(false);

            yield return new WaitForEndOfFrame();

            // Starting the next step stores a new handle in tutorialRoutine, so later stops hit
            // the step that is running.
            CheckForTutorial(step + 1);
        }

        /// <summary>
        /// In DIVE the dive speed is scaled by CollisionSlowDown but not below the initial dive
        /// speed: 0.5 × 40 = 20 gives way to an initial 25. Vertical velocity is cleared, and bump
        /// damage applies if enabled. Other states use the base handling. Every collision shakes
        /// the camera and raises both collision events.
        /// </summary>
        public override void OnCollisionEnter(Collision collision)
        {
            if (GameView.Instance.CurrentState == GameModel.State.DIVE)
            {
                Movement.DiveSpeed = Mathf.Max(Movement.Model.CollisionSlowDown * Movement.DiveSpeed, GameView.Instance.LevelView.DiveManager.InitalDiveSpeed);
                var velocity = myRigidbody.velocity; velocity.y = 0f; myRigidbody.velocity = velocity;
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpIsland, collision.transform.position);

                if (Model.takesBumpDamage)
                {
                    Controller.DealDamage(Model.DiveCollisionDamage, myRigidbody);
                }
            }
            else
            {
                base.OnCollisionEnter(collision);
            }

            PlayerCameraComponent.Instance.ShakeSetShake("Collision");
            OnPlayerCollision?.Invoke();
            OnPlayerCollided?.Invoke(this, new EventArgs<Collider>(collision.collider));


            // Rumble of 0.3 on both motors for 0.25 s, outside DIVE only.
            if (GameView.Instance.CurrentState != GameModel.State.DIVE)
            {
                Vibrate(.3f, 0.3f, 0.25f, RumbleTypeEnum.BOTH);
            }
        }

        public void Vibrate(float leftMotor, float rightMotor, RumbleTypeEnum rumbleType)
        {
            var easing = Utils.Ease.EaseFunctions.None;
            Vibrate(leftMotor, rightMotor, easing, -1f, rumbleType);
        }

        /// <summary>
        /// Uses no easing and passes the given duration to the full overload.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor, float duration, RumbleTypeEnum rumbleType)
        {
            var easing = Utils.Ease.EaseFunctions.None;
            Vibrate(leftMotor, rightMotor, easing, duration, rumbleType);
        }

        public void SetCurrentLayer(int layer)
        {
            currentLayer = layer;
        }

        /// <summary>
        /// Stops both cached rumble coroutines and sets motors 0 and 1 to zero directly. It needs
        /// player to be set.
        /// </summary>
        public void StopVibration()
        {
            if (rumbleChassisCacheRoutine != null)
                StopCoroutine(rumbleChassisCacheRoutine);

            if (rumbleWeaponCacheRoutine != null)
                StopCoroutine(rumbleWeaponCacheRoutine);

            // The routines are halted before they could zero the motors, so both are cleared here.
            player.SetVibration(0, 0f);
            player.SetVibration(1, 0f);
        }

        /// <summary>
        /// Rumble plays only in LEVEL, LEVEL_RISE and DIVE and only when allowRumble is on. Any
        /// other state stops all vibration. Each channel restarts its own coroutine. BOTH and
        /// unknown types restart both, and both routines write the same two motors.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor, Utils.Ease.EaseFunctions easing, float duration, RumbleTypeEnum rumbleType)
        {
            switch (GameView.Instance.CurrentState)
            {
                case GameModel.State.LEVEL:
                case GameModel.State.LEVEL_RISE:
                case GameModel.State.DIVE:
                    if (!allowRumble) return;
                    switch (rumbleType)
                    {
                        case RumbleTypeEnum.CHASSI:
                            if(rumbleChassisCacheRoutine != null)
                            {
                                StopCoroutine(rumbleChassisCacheRoutine);
                            }
                            rumbleChassisCacheRoutine = VibrateRoutine(leftMotor, rightMotor, easing, this.player, duration);
                            StartCoroutine(rumbleChassisCacheRoutine);
                            break;
                        case RumbleTypeEnum.WEAPON:
                            if(rumbleWeaponCacheRoutine != null)
                            {
                                StopCoroutine(rumbleWeaponCacheRoutine);
                            }
                            rumbleWeaponCacheRoutine = VibrateRoutine(leftMotor, rightMotor, easing, this.player, duration);
                            StartCoroutine(rumbleWeaponCacheRoutine);
                            break;
                        case RumbleTypeEnum.BOTH:
                        default:
                            if(rumbleWeaponCacheRoutine != null)
                            {
                                StopCoroutine(rumbleWeaponCacheRoutine);
                            }
                            if (rumbleChassisCacheRoutine != null)
                            {
                                StopCoroutine(rumbleChassisCacheRoutine);
                            }
                            rumbleChassisCacheRoutine = VibrateRoutine(leftMotor, rightMotor, easing, this.player, duration);
                            rumbleWeaponCacheRoutine = VibrateRoutine(leftMotor, rightMotor, easing, this.player, duration);
                            StartCoroutine(rumbleChassisCacheRoutine);
                            StartCoroutine(rumbleWeaponCacheRoutine);
                            break;
                    }
                    break;
                default:
                    StopVibration();
                    break;
            }
        }
        
        /// <summary>
        /// Ramps both motors from 0 toward their targets by the eased factor of t / duration, then
        /// sets them to 0 at the end. A duration of zero or less skips the loop, so the motors are
        /// only zeroed.
        /// </summary>
        public IEnumerator VibrateRoutine(float leftMotor, float rightMotor, Utils.Ease.EaseFunctions easing, Player rewiredPlayer, float duration = 0.5f)
        {
            float lM = 0f, rM = 0f;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                var lerp = Mathf.InverseLerp(0f, duration, t);
                var led = Utils.Ease.GetEase(easing, lerp, 0f, 1f);
                lM = Mathf.Lerp(0f, leftMotor, led);
                rM = Mathf.Lerp(0f, rightMotor, led);
                rewiredPlayer.SetVibration(0, lM);
                rewiredPlayer.SetVibration(1, rM);
                yield return null;
            }
            rewiredPlayer.SetVibration(0, 0f);
            rewiredPlayer.SetVibration(1, 0f);
            yield return null;
        }

        /// <summary>
        /// Only while diving, and only for objects tagged Rock or under an Island. The obstacle's
        /// parent is deactivated so it cannot be hit again. Dive speed is scaled by
        /// CollisionSlowDown with a floor of 0: 0.5 × 30 gives 15. Vertical velocity is cleared.
        /// </summary>
        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
            if (!isDiving)
                return;


            Island isle = other.GetComponentInParent<Island>();
            if ((!other.gameObject.CompareTag("Rock") && isle == null))
                return;

            OnPlayerCollision?.Invoke();
            OnPlayerCollided?.Invoke(this, new EventArgs<Collider>(other));

            Movement.DiveSpeed = Mathf.Max(Movement.Model.CollisionSlowDown * Movement.DiveSpeed, 0f);
            var velocity = myRigidbody.velocity; velocity.y = 0f; myRigidbody.velocity = velocity;

            PlayerCameraComponent.Instance.ShakeSetShake("Collision");
            // Needs the trigger collider to have a parent transform.
            other.transform.parent.gameObject.SetActive(false);
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpIsland, other.transform.position);

            // The integer Random.Range excludes its maximum, so 0, 1 or 2 pickups are lost.
            looseItem(UnityEngine.Random.Range(0, 3));

            if (Model.takesBumpDamage)
            {
                Controller.DealDamage(Model.DiveCollisionDamage, myRigidbody);
            }

        }

        /// <summary>
        /// The damage is scaled first, so the number popup, controller, shake and rumble all see
        /// the scaled value. By operator precedence the guard reads (GameView exists and paused) or
        /// invulnerable. Same-ActorType hits are ignored when DontCountFriendlyFire is set.
        /// </summary>
        public override void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false)
        {
            damage *= ownDamageMultiplier;
            if (GameView.Instance != null && GameView.Instance.Paused || Model.IsInvulnerable)
                return;

            if (Model.DontCountFriendlyFire && attacker.ActorType == ActorType)
                return;

            AddAttacker(attacker);

            DamageNumberParticles.Instance.Spawn(damage, transform.position, myRigidbody.velocity);
            Controller.GotAttackedBy(attacker, damage, myRigidbody, overrideInvulnerability);


            // Shake size uses the absolute damage: 4.9 gives a small hit, while 5 or -10 gives a
            // large hit.
            if (Mathf.Abs(damage) < 5f)
            {
                PlayerCameraComponent.Instance.ShakeSetShake("SmallHit");
            }
            else
            {
                PlayerCameraComponent.Instance.ShakeSetShake("LargeHit");
            }

            // Rumble lasts damage / 15 seconds: 30 damage gives 2 s and 3 gives 0.2 s.
            Vibrate(0.5f, 0.5f, damage / 15f, RumbleTypeEnum.BOTH);
        }

        /// <summary>
        /// Called by name through Invoke in OnGameStateChanged.
        /// </summary>
        private void StopInvunerability()
        {
            Model.StopInvunerability();
        }

        /// <summary>
        /// Only in LEVEL, when the model allows portals and the portal is not already animating.
        /// this == null uses Unity's equality, which is true for a destroyed object. It releases
        /// both triggers, drops the rope, starts the portal animation and records the current
        /// layer.
        /// </summary>
        public override void UsePortal(GameObject portal)
        {
            if (!Model.CanUsePortal || this == null || GameView.Instance.CurrentState != GameModel.State.LEVEL)
                return;

            var portalManager = portal.GetComponent<PortalManagerView>();

            if (portalManager.InTransition)
                return;


            if (Weapon != null)
                Weapon.ShootTrigger(false, 0f);
            if (WeaponAlternate != null)
                WeaponAlternate.ShootTrigger(false, 0f);
            Controller.PortalEnter();

            HarpoonGunView harpoon = (Harpoon as HarpoonGunView);
            if (harpoon != null)
            {
                harpoon.DetachRope();
            }

            portalManager.StartAnimation(movement, 0f);
            currentLayer = GameView.Instance.LevelView.CurrentLayer;
        }

        public void PortalEnter()
        {
            Controller.PortalEnter();
        }

        /// <summary>
        /// Same amplifier and state logic as OnWeaponFire, but for a float input where any positive
        /// value counts as pressed. Unlike OnWeaponFire, it does not guard against missing weapon
        /// views.
        /// </summary>
        private void OnWeapon1Pressed(object sender, EventArgs<float> e)
        {
            bool pressed = e.Value > 0f;
            if (GameView.Instance.Paused)
                return;

            var amplifier = 1f;
            var overdrive = Controller.CheckForOverdrive();
            var rage = Controller.CheckForRage();

            if (overdrive)
                amplifier = Model.OverdriveAmplifier;

            if (rage)
                amplifier = Model.RageAmplifier;

            if (GameView.Instance.CurrentState != GameModel.State.LEVEL_RISE && GameView.Instance.CurrentState != GameModel.State.DIVE)
            {
                if (!Model.UsingAlternateWeapon)
                {
                    Weapon.ShootTrigger(pressed, amplifier);
                }
                else
                {
                    WeaponAlternate.ShootTrigger(pressed, amplifier);
                }
                if (overdrive && Model.AfterShotCancel)
                {
                    LockWeaponsAfterOverdrive();
                }
            }
        }

        /// <summary>
        /// Float-input harpoon fire, blocked while paused or in LEVEL_RISE or DIVE.
        /// </summary>
        private void OnWeapon2Pressed(object sender, EventArgs<float> e)
        {
            bool pressed = e.Value > 0f;

            if (GameView.Instance.Paused || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.CurrentState == GameModel.State.DIVE)
                return;

            Harpoon.ShootTrigger(pressed);
        }

        /// <summary>
        /// Changes the selection through the controller, or forces primary when there is no
        /// alternate, and shows only the selected view. Unlike OnSwitchWeapon, it does not release
        /// triggers or touch a temporary weapon.
        /// </summary>
        public void SwitchWeapons()
        {
            if (Weapon == null)
                return;

            if (WeaponAlternate != null)
                Controller.ChangeWeapon();
            else
                Model.UsingAlternateWeapon = false;

            if (Model.UsingAlternateWeapon && WeaponAlternate != null)
            {
                WeaponAlternate.ShowGraphics(true);
                Weapon.ShowGraphics(false);
            }
            else
            {
                if (WeaponAlternate != null)
                    WeaponAlternate.ShowGraphics(false);
                Weapon.ShowGraphics(true);
            }

            OnWeaponSwitched?.Invoke();
        }

        private void OnDive(object sender, EventArgs<bool> pressed)
        {
            if (GameView.Instance.Paused)
                return;
        }

        /// <summary>
        /// Prepares the plane and then enters DIVE, in this order. It releases triggers, ends a
        /// temporary weapon and drops a rope that cannot drag. A hooked object that stays attached
        /// is removed from the ActorManager, along with its Detachable owner, and loses all its
        /// colliders. Then isDiving is set and the DIVE state change runs OnGameStateChanged.
        /// </summary>
        public void StartDive()
        {
            if (Weapon != null)
                Weapon.ShootTrigger(false);
            if (WeaponAlternate != null)
                WeaponAlternate.ShootTrigger(false);

            if (Model.UsingTemporaryWeapon)
            {
                DropTempWeaponImmediately();
            }

            HarpoonGunView harpoonGun = (HarpoonGunView)Harpoon;
            if (!harpoonGun.RefreshedCanDrag)
            {
                harpoonGun.DetachRope();
                harpoonGun.Hooked = null;
            }

            if (Hooked != null)
            {
                ISkyActorView hookedActorView = Hooked.GetComponent<ISkyActorView>();
                if (hookedActorView != null)
                {
                    GameView.Instance.LevelView.ActorManager.Unregister(hookedActorView);
                }

                Detachable detachable = Hooked.GetComponent<Detachable>();
                if (detachable != null && detachable.Owner != null)
                {
                    GameView.Instance.LevelView.ActorManager.Unregister(detachable.Owner);
                }


                var hookedColliders = Hooked.GetComponentsInChildren<Collider>();
                for (int i = hookedColliders.Length - 1; i >= 0; i--)
                {
                    hookedColliders[i].enabled = false;
                }
            }

            isDiving = true;
            GameView.Instance.SetGameState(GameModel.State.DIVE);
        }

        /// <summary>
        /// Applies Model.TurretRotation to every weapon view present and to the harpoon.
        /// </summary>
        private void RotateTurret()
        {
            if (Weapon != null)
                Weapon.Rotate(Model.TurretRotation);
            if (WeaponAlternate != null)
                WeaponAlternate.Rotate(Model.TurretRotation);

            Harpoon.Rotate(Model.TurretRotation);
        }

        public void ToggleVisibility(bool visible)
        {
            shipModel.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Adds the fish value from the model's event to current oil. looseFish subtracts such
        /// values again.
        /// </summary>
        private void HandleOnFishCollected(object sender, EventArgs<float> e)
        {
            GameView.Instance.GameStatusManager.ChangeCurrentOil(e.Value);
        }

        /// <summary>
        /// Death does not end the run directly. It ends weapon use and moves the game to DIVE. If
        /// the hooked object is another player that is itself hooking something, that player's rope
        /// is dropped too. The plane's own rope is always detached with the true flag.
        /// </summary>
        public override void OnDeath()
        {
            if (Weapon != null)
                Weapon.ShootTrigger(false);
            if (WeaponAlternate != null)
                WeaponAlternate.ShootTrigger(false);

            if (Model.UsingTemporaryWeapon)
            {
                DropTempWeaponImmediately();
            }

            if (Hooked != null)
            {
                if (Hooked.GetComponentInChildren<PlayerView>() != null)
                {
                    PlayerView hookedPlayer = Hooked.GetComponentInChildren<PlayerView>();
                    if (hookedPlayer.Hooked != null)
                    {
                        HarpoonGunView harpoonGun = (hookedPlayer.Harpoon as HarpoonGunView);
                        harpoonGun.DetachRope();
                    }
                }
            }


            HarpoonGunView harpoonGunView = (Harpoon as HarpoonGunView);
            harpoonGunView.DetachRope(true);

            GameView.Instance.SetGameState(GameModel.State.DIVE);
        }

        /// <summary>
        /// Keeps the pickup's model so it can be lost while diving, records it in the encyclopedia,
        /// and lets the pickup carry out its own collection.
        /// </summary>
        public override void PickupPickup(PickupView puv)
        {
            currentRunLoot.Add(puv.Model);
            Encyclopedia.Instance.AddEntry(puv.EncyclopediaPickup);
            puv.PickMeUp(this);
        }

        /// <summary>
        /// Key is the selected weapon's position, or the plane's if that view is missing. Value is
        /// the last non-zero aim-stick direction as (x, y, 0).
        /// </summary>
        public System.Collections.Generic.KeyValuePair<Vector3, Vector3> GetAiming()
        {
            if (!allowMouseAim)
            {
                return new System.Collections.Generic.KeyValuePair<Vector3, Vector3>(WeaponPos, new Vector3(RightStickDir.x, RightStickDir.y, 0));
            }
            else
                return new System.Collections.Generic.KeyValuePair<Vector3, Vector3>(WeaponPos, new Vector3(RightStickDir.x, RightStickDir.y, 0));
        }

        public float Health => Model.healthSystem.Health;

        /// <summary>
        /// Subscribes directly to the model's health system, and UnregisterHealthChanged removes
        /// the same delegate.
        /// </summary>
        public void RegisterHealthChanged(System.Action subscriber)
        {
            Model.healthSystem.OnHealthChanged += subscriber;
        }

        public void UnregisterHealthChanged(System.Action subscriber)
        {
            Model.healthSystem.OnHealthChanged -= subscriber;
        }

        /// <summary>
        /// After the base call, movement receives Model.speed, not newSpeed.
        /// </summary>
        public override void SetSpeed(float newSpeed)
        {
            base.SetSpeed(newSpeed);
            movement.Speed = Model.speed;
        }

        public override void SetTurnSpeed(float newTurnSpeed)
        {
            movement.TurnSpeed = newTurnSpeed;
        }

        public override void SetDiveSpeed(float newSpeed)
        {
            movement.DiveSpeed = newSpeed;
        }

        /// <summary>
        /// Marks the plane as diving. CRASH mode also drops a hooked object. Movement gets the
        /// targets and mode to fly the dive.
        /// </summary>
        public void SetupDive(Vector3 endTarget, Vector3 goalTarget, DiveManagerModel.DiveMode diveMode, float distToCenter)
        {
            isDiving = true;
            if (diveMode == DiveManagerModel.DiveMode.CRASH)
            {
                if (Hooked != null)
                {
                    var harpoonGun = (Harpoon as HarpoonGunView);
                    if (harpoonGun != null)
                    {
                        harpoonGun.DetachRope(true);
                    }
                }
            }

            movement.SetupDiving(endTarget, goalTarget, diveMode, distToCenter);
        }

        /// <summary>
        /// Sorts the views from GetWeapons by slot. A later view in the same slot replaces an
        /// earlier one. SECONDARY views are added once, and slots with no view keep their previous
        /// field value. Primary and alternate IDs go into currentEquipment.
        /// </summary>
        private void AssignWeapons()
        {
            var wps = GetWeapons();
            if (_weapon2 == null)
            {
                _weapon2 = new List<IWeaponView>();
            }

            foreach (var wp in wps)
            {
                switch (wp.WeaponSlot)
                {
                    case WeaponModel.WeaponSlot.PRIMARY:
                        _weapon = wp;
                        currentEquipment.PrimaryWeaponID = wp.WeaponID;
                        break;
                    case WeaponModel.WeaponSlot.ALTERNATE:
                        _weaponAlternate = wp;
                        currentEquipment.AlternateWeaponID = wp.WeaponID;
                        break;
                    case WeaponModel.WeaponSlot.SECONDARY:
                        if (!_weapon2.Contains(wp))
                        {
                            _weapon2.Add(wp);
                        }
                        break;
                    case WeaponModel.WeaponSlot.HARPOON:
                        _harpoon = wp;
                        break;
                }
            }
        }

        /// <summary>
        /// The part change comes before the scan so that GetWeapons can return the new primary,
        /// which then gets its owner and a zero-duration icon.
        /// </summary>
        public void AssignNewPrimaryWeapon(string weaponID)
        {
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON, weaponID);
            AssignWeapons();
            Weapon.SetOwner(this);
            WeaponChangedEvent(new EventArgs<Sprite, float>(Weapon.ShopIcon, 0f));
        }

        public void AssignNewAlternateWeapon(string weaponID)
        {
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON, weaponID);
            AssignWeapons();
            WeaponAlternate.SetOwner(this);
            WeaponChangedEvent(new EventArgs<Sprite, float>(WeaponAlternate.ShopIcon, 0f));
        }

        public void AssignNewChassis(string chassisID)
        {
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.CHASSIS, chassisID);
            currentEquipment.ChassiID = chassisID;
        }

        /// <summary>
        /// Secondary views are removed and the list cleared first, because AssignWeapons only adds
        /// to it. The wing change and new scan then rebuild the list, and each new view gets this
        /// plane as owner.
        /// </summary>
        public void AssignNewWings(string wingsID)
        {
            foreach (IWeaponView w in Weapon2)
            {
                w.RemoveWeapon();
            }
            Weapon2.Clear();

            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.WINGS, wingsID);
            currentEquipment.WingID = wingsID;
            AssignWeapons();
            foreach (var w2 in Weapon2)
            {
                w2.SetOwner(this);
            }
        }

        public void AssignNewEngine(string engineID)
        {
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ENGINE, engineID);
            currentEquipment.EngineID = engineID;
        }

        public void AssignNewSkin(string skinID)
        {
            GameView.Instance.GameStatusManager.SetSkin(skinID);
            currentEquipment.SkinID = skinID;
        }

        public bool UsingAlternateWeapon => Model.UsingAlternateWeapon;

        /// <summary>
        /// A delay of 0 destroys the plane at once. Any other delay turns off follow and outline
        /// and starts GoDive for delay plus 1 second, so a delay of 2 gives 3.
        /// </summary>
        public void DestroyMe(float delay = 0f)
        {
            if (delay != 0f)
            {
                Model.FollowMe = false;
                Model.OutlineWhenHidden = false;
                GoDive(delay + 1f, true);
            }
            else
                Destroy(myTransform.gameObject);
        }

        /// <summary>
        /// Primary and alternate get a shot event and a lock lasting OverdriveCooldown, and
        /// secondaries get only the lock. A primary view must exist.
        /// </summary>
        public void LockWeaponsAfterOverdrive()
        {
            Weapon.TriggerShotEvent(Model.OverdriveCooldown, true);
            Weapon.AddLock(Model.OverdriveCooldown);
            if (WeaponAlternate != null)
            {
                WeaponAlternate.TriggerShotEvent(Model.OverdriveCooldown, true);
                WeaponAlternate.AddLock(Model.OverdriveCooldown);
            }
            foreach (var weaponSecondary in Weapon2)
            {
                weaponSecondary.AddLock(Model.OverdriveCooldown);
            }
        }

        /// <summary>
        /// IPlayerPlane members are mapped explicitly onto the inherited members of the same names,
        /// so callers holding the interface reach those members unchanged.
        /// </summary>
        Transform IPlayerPlane.myTransform => myTransform;

        ActorType IPlayerPlane.ActorType => ActorType;

        Rigidbody IPlayerPlane.myRigidbody => myRigidbody;

        float IPlayerPlane.CurrentArmor => CurrentArmor;

        bool IPlayerPlane.ReflectsBullets => ReflectsBullets;

        void IPlayerPlane.SetBaseHealth(float newHealth)
        {
            SetBaseHealth(newHealth);
        }

        void IPlayerPlane.AddHealth(float amount)
        {
            AddHealth(amount);
        }

        void IPlayerPlane.AddArmorChange(string key, float amount)
        {
            AddArmorChange(key, amount);
        }

        void IPlayerPlane.RemoveArmorChange(string key)
        {
            RemoveArmorChange(key);
        }

        void IPlayerPlane.StartOverdrive(float amplifier, float cooldown, bool deactivation)
        {
            StartOverdrive(amplifier, cooldown, deactivation);
        }

        void IPlayerPlane.EndOverdrive()
        {
            EndOverdrive();
        }

        void IPlayerPlane.SetReflection(bool reflecting)
        {
            SetReflection(reflecting);
        }

        void IPlayerPlane.SetBumpDamage(bool getsBumpDamage)
        {
            SetBumpDamage(getsBumpDamage);
        }
    }
}
