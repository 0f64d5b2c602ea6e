/*
 * Drives the shared co-op airship: it wires the ship's crew stations and players, reacts to
 * collisions, triggers and damage, and lifts the ship one level once enough hyperfuel is gathered.
 * Awake caches components, subscribes to the model's health, fish and death events and registers
 * every station, and OnDestroy removes those subscriptions again. Hyperfuel from HYPERFUEL pickups
 * flows through SetHyperFuel, which animates the HUD bar and calls Ascend when the per-layer
 * threshold is met; Ascend hands the ship to an animated helper object. Controller rumble goes
 * through the Vibrate overloads, which keep per-type and per-crew coroutines so StopVibration can
 * cancel them together.
 */
using Evdarel.AbstractPlayerPrefs;
using Evdarel.Data;
using Evdarel.Interfaces;
using Evdarel.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using EaseFunctions = Utils.Ease.EaseFunctions;
using Object = UnityEngine.Object;

namespace Evdarel
{
    /// <summary>
    /// Model and Controller come from BaseView; the ship is tagged "Player" and given
    /// ActorType.Player in Awake, whatever was set in the inspector.
    /// </summary>
    public class PlayerCoopView : BaseView<PlayerCoopModel, PlayerCoopController>, ISkyActorView
    {
        private Transform _transform;
        private bool _isDestroyed;
        [SerializeField]
        private ActorType _actorType;
        /// <summary>
        /// Raised by PickupPickup when a pickup's encyclopedia loot type is ITEM_FULLITEM.
        /// </summary>
        public Action OnScrapCollected;
        /// <summary>
        /// Starts at 1 in Start and is refreshed from LevelView.CurrentLayer each time Ascend runs.
        /// </summary>
        private int _currentLayer;
        public Transform shipModel;
        public GameObject AscendHelperPrefab;
        [Header("Stations")]
        public BaseStation EmptyStationP1;
        public BaseStation EmptyStationP2;
        public BaseStation EmptyStationP3;
        public BaseStation EmptyStationP4;
        public BaseStation HarpoonStation;
        public BaseStation RudderStation;
        public BaseStation EngineStation;
        public BaseStation LeftTurretStation;
        public BaseStation RightTurretStation;
        public BaseStation SmartBombStation;
        public BaseStation ShieldStation;
        [Header("HyperFuel LevelConfiguration")]
        public int[] FuelPerLevel;
        /// <summary>
        /// Handle to the running bar animation, kept so a newer fuel change can stop it before
        /// starting its own; nulled when the animation finishes.
        /// </summary>
        private IEnumerator hyperfuelBarCache;
        public float BarUpdateDuration = 1f;
        public AnimationCurve FillEasing;
        public Gradient HyperFuelColorLerp;
        /// <summary>
        /// Output of NavMesh.FindClosestEdge in findPositionInNextLevel, kept as a field and
        /// overwritten on each search.
        /// </summary>
        private NavMeshHit hit;
        /// <summary>
        /// Starts at 1 and scales every incoming hit in GotAttackedBy before any other check.
        /// </summary>
        private float ownDamageMultiplier = 1f;
        /// <summary>
        /// Forward travel used by ascendRoutine, multiplied by AscendOffsetEasing evaluated on
        /// normalized time.
        /// </summary>
        public float AscendRunwayDistance = 40f;
        public AnimationCurve AscendOffsetEasing;
        public AnimationCurve AscendRiseEasing;
        /// <summary>
        /// Read from player prefs in OnEnable; when false, the Vibrate paths that check it skip
        /// starting rumble coroutines.
        /// </summary>
        private bool allowRumble;
        /// <summary>
        /// Filled lazily by AssignWeapons the first time a weapon getter finds its slot empty.
        /// </summary>
        private IWeaponView _leftWeapon;
        private IWeaponView _rightWeapon;
        private IWeaponView _harpoon;
        private IWeaponView _smartBomb;
        private MovementView movement;
        private List<PickupModel> currentRunLoot;
        private List<Collider> myColliders;
        private float originalSpeed;
        /// <summary>
        /// Rigidbody's kinematic flag as found in Awake, recorded before any ascent switches the
        /// body to kinematic.
        /// </summary>
        private bool _wasKinematic;
        /// <summary>
        /// Only one chassis and one weapon rumble coroutine is tracked at a time; starting a new
        /// one of the same kind stops the cached one first.
        /// </summary>
        private IEnumerator rumbleChassisCacheRoutine;
        private IEnumerator rumbleWeaponCacheRoutine;
        /// <summary>
        /// Rumble coroutines for crew members after the first; they are only stopped and cleared by
        /// StopVibration.
        /// </summary>
        private List<IEnumerator> crewRumbleRoutines = new List<IEnumerator>();

        /// <summary>
        /// Static, so subscribers hear collisions from every instance; raised in OnCollisionEnter
        /// after the per-instance handling.
        /// </summary>
        public static event Action OnPlayerCollision;

        public event EventHandler<EventArgs<Collider>> OnPlayerCollided;

        public event EventHandler<EventArgs<Sprite, float>> OnWeaponChanged;

        public event EventHandler<EventArgs<ISkyActorView>> OnBeingDestroyed;

        public event EventHandler<EventArgs<Collision>> OnBeingHit;

        public event EventHandler<EventArgs<ISkyActorView>> OnBeingShot;

        public event EventHandler<EventArgs<bool>> OnHooked;

        public event EventHandler<EventArgs<float>> OnHealthChanged;

        public Vector3 Position { get; private set; }

        /// <summary>
        /// Returns the transform cached in Awake, or null once _isDestroyed is set, so callers must
        /// check for null.
        /// </summary>
        public Transform myTransform
        {
            get
            {
                return this._isDestroyed ? null : this._transform;
            }
        }

        /// <summary>
        /// Scripted ascent: switches to ZEPPELIN_LEVEL_RISE, freezes movement and physics, moves
        /// the ship forward and up along two easing curves while turning it, then snaps to the
        /// next-level position and restores movement, physics and the LEVEL state. The target is
        /// computed once, before the motion starts, from the ship's starting position.
        /// </summary>
        private IEnumerator ascendRoutine(float duration)
        {
            GameView.Instance.SetGameState(GameModel.State.ZEPPELIN_LEVEL_RISE);
            this.movement.enabled = false;
            this.myRigidbody.isKinematic = true;
            Vector3 dir = this.transform.forward;
            Vector3 originPos = this.transform.position;
            Vector3 newPos = originPos;
            Vector3 targetPos = this.findPositionInNextLevel();
            Quaternion halfTargetRot = this.transform.rotation * Quaternion.Euler(-110f, 0.0f, 0.0f);
            Quaternion targetRot = this.transform.rotation * Quaternion.Euler(0.0f, 180f, 0.0f);
            Quaternion originRot = this.transform.rotation;
            float l = 0.0f;
            float rise = 0.0f;
            float runwayOffset = 0.0f;
            // Time advances by Time.deltaTime per frame, so the last pose inside the loop is just
            // short of l = 1 and the snap after the loop fixes the final pose.
            for (float f = 0.0f; f < duration; f += Time.deltaTime)
            {
                l = Mathf.InverseLerp(0.0f, duration, f);
                // Rotation runs in two phases split at duration / 1.7; with duration 1.7, the
                // first second pitches the ship by -110 degrees and the last 0.7 seconds turns it
                // to a 180 degree yaw from the start.
                float halfL = Mathf.InverseLerp(0.0f, duration / 1.7f, f);
                float halfL2 = Mathf.InverseLerp(duration / 1.7f, duration, f);
                // Height and forward offset are independent: forward comes from the runway
                // distance, height from one Level_Y_Interval, each shaped by its own curve.
                runwayOffset = this.AscendOffsetEasing.Evaluate(l) * this.AscendRunwayDistance;
                rise = this.AscendRiseEasing.Evaluate(l) * PlayerSettings.Level_Y_Interval;
                newPos = originPos + dir * runwayOffset;
                newPos.y = originPos.y + rise;
                this.transform.position = newPos;
                if (f < duration / 1.7f)
                    this.transform.rotation = Quaternion.Lerp(originRot, halfTargetRot, halfL);
                else
                    this.transform.rotation = Quaternion.Lerp(halfTargetRot, targetRot, halfL2);
                yield return null;
            }
            // Position snaps to the navmesh-based target, which can differ from where the curves
            // left the ship.
            this.transform.position = targetPos;
            this.transform.rotation = targetRot;
            this.movement.enabled = true;
            this.myRigidbody.isKinematic = false;
            GameView.Instance.SetGameState(GameModel.State.LEVEL);
        }

        public SkyActorModel.AdditionalActorInformation AdditionalActorType { get; set; }

        public void ResetDealingDamage(float delay)
        {
        }

        public Rigidbody myRigidbody { get; private set; }

        public bool IsDraggable { get; private set; }

        public float CurrentArmor { get; private set; }

        public List<Collider> MyColliders { get; set; }

        public bool ReflectsBullets { get; private set; }

        public float MaxHealth => this.Model.healthSystem.MaxHealth;

        public float CurrentHealth => this.Model.healthSystem.Health;

        public bool IsInvulnerable { get; set; }

        public float DealingCollisionDamage { get; set; }

        public UIHealthCircleFollower UIHealthCircle { get; set; }

        public bool Dived { get; set; }

        public bool IsHooked { get; set; }

        public HarpoonGunView HookedBy { get; set; }

        /// <summary>
        /// Set to 1 in Start and updated from the level view on Ascend; not the same value as
        /// LevelView.CurrentLayer between those points.
        /// </summary>
        public int CurrentLayer
        {
            get
            {
                return this._currentLayer;
            }
        }

        public int CurrentHyperFuels { get; private set; }

        /// <summary>
        /// Reads the threshold for the level's current layer before storing the new count, restarts
        /// the HUD bar animation, then ascends if the count reached the threshold. Example: with
        /// FuelPerLevel[layer] = 3 and newFuel = 3, Ascend runs. Ascend calls back here with 0, so
        /// each threshold entry must be above 0 for that call to return without ascending again.
        /// </summary>
        public void SetHyperFuel(int newFuel)
        {
            int fuelToAscend = this.FuelPerLevel[GameView.Instance.LevelView.CurrentLayer];
            this.CurrentHyperFuels = newFuel;
            this.updateHyperFuelBar();
            if (this.CurrentHyperFuels < fuelToAscend)
                return;
            this.Ascend();
        }

        /// <summary>
        /// Stopping the previous animation first keeps a single coroutine writing the fill; the new
        /// one starts from whatever fill the old one reached.
        /// </summary>
        private void updateHyperFuelBar()
        {
            if (this.hyperfuelBarCache != null)
                this.StopCoroutine(this.hyperfuelBarCache);
            this.hyperfuelBarCache = this.hyperFuelUpdateRoutine();
            this.StartCoroutine(this.hyperfuelBarCache);
        }

        /// <summary>
        /// Eases the HUD fill from its current amount toward the new fuel ratio over
        /// BarUpdateDuration, tinting it from HyperFuelColorLerp along the way.
        /// </summary>
        private IEnumerator hyperFuelUpdateRoutine()
        {
            int fuelToAscend = this.FuelPerLevel[GameView.Instance.LevelView.CurrentLayer];
            float fillAmount = GameScreen.Instance.hyperFuelFill.fillAmount;
            // InverseLerp clamps to 0..1, so fuel above the threshold still shows a full bar; with
            // threshold 4 and 3 fuel the target is 0.75.
            float targ = Mathf.InverseLerp(0.0f, fuelToAscend, this.CurrentHyperFuels);
            for (float f = 0.0f; f < this.BarUpdateDuration; f += Time.deltaTime)
            {
                float l = Mathf.InverseLerp(0.0f, this.BarUpdateDuration, f);
                float e = this.FillEasing.Evaluate(l);
                GameScreen.Instance.hyperFuelFill.fillAmount = Mathf.Lerp(fillAmount, targ, e);
                GameScreen.Instance.hyperFuelFill.color = this.HyperFuelColorLerp.Evaluate(fillAmount / fuelToAscend * e);
                yield return null;
            }
            // The loop stops one frame short of full progress, so the fill is set to the exact
            // target afterwards.
            GameScreen.Instance.hyperFuelFill.fillAmount = targ;
            GameScreen.Instance.hyperFuelFill.color = this.HyperFuelColorLerp.Evaluate(fillAmount / fuelToAscend);
            this.hyperfuelBarCache = null;
        }

        /// <summary>
        /// Every station field must be assigned in the inspector, since each is dereferenced
        /// without a null check.
        /// </summary>
        private void registerStations()
        {
            this.EmptyStationP1.RegisterStation(this);
            this.EmptyStationP2.RegisterStation(this);
            this.EmptyStationP3.RegisterStation(this);
            this.EmptyStationP4.RegisterStation(this);
            this.HarpoonStation.RegisterStation(this);
            this.RudderStation.RegisterStation(this);
            this.EngineStation.RegisterStation(this);
            this.LeftTurretStation.RegisterStation(this);
            this.RightTurretStation.RegisterStation(this);
            this.SmartBombStation.RegisterStation(this);
            this.ShieldStation.RegisterStation(this);
        }

        /// <summary>
        /// Relies on the player's MyEmptyStation being set, which AssignEmptyStation does for
        /// player IDs 0 to 3.
        /// </summary>
        public void RegisterToEmptyStation(CoopPlayer player)
        {
            player.MyEmptyStation.RegisterPlayer(player);
        }

        public void ToggleVisibility(bool visible)
        {
            this.shipModel.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Maps PlayerID 0 to 3 onto the four empty stations; any other ID gets no station. The
        /// "as" cast hands over null if a slot holds a station that is not an EmptyStation.
        /// </summary>
        public void AssignEmptyStation(CoopPlayer player)
        {
            switch (player.PlayerID)
            {
                case 0:
                    player.AssignEmptyStation(this.EmptyStationP1 as EmptyStation);
                    break;
                case 1:
                    player.AssignEmptyStation(this.EmptyStationP2 as EmptyStation);
                    break;
                case 2:
                    player.AssignEmptyStation(this.EmptyStationP3 as EmptyStation);
                    break;
                case 3:
                    player.AssignEmptyStation(this.EmptyStationP4 as EmptyStation);
                    break;
            }
        }

        public void SetColliders(bool active)
        {
        }

        /// <summary>
        /// Returns the first entry of MyColliders, or null when the list is empty.
        /// </summary>
        public Collider GetLargestCollider()
        {
            return Enumerable.FirstOrDefault<Collider>(this.MyColliders);
        }

        /// <summary>
        /// Scales damage, drops it while the game is paused or the model is invulnerable, drops
        /// friendly fire when the model says so, then shows a damage number, forwards to the
        /// controller, shakes the camera and rumbles. Example: damage 30 gives "LargeHit" and a 2
        /// second rumble (30 / 15); damage 3 gives "SmallHit" and 0.2 seconds.
        /// </summary>
        public void GotAttackedBy(ISkyActorView attacker, float damage, bool overrideInvulnerability = false)
        {
            damage *= this.ownDamageMultiplier;
            // && binds tighter than ||, so the pause check needs a GameView, while the
            // invulnerability check applies either way.
            if (GameView.Instance != null && GameView.Instance.Paused || this.Model.IsInvulnerable)
                return;
            // Only the attacker's type is compared, so any player-type attacker counts as friendly
            // here.
            if (this.Model.DontCountFriendlyFire && attacker.ActorType == this.ActorType)
                return;
            this.AddAttacker(attacker);
            DamageNumberParticles.Instance.Spawn(damage, this.transform.position, this.myRigidbody.velocity);
            this.Controller.GotAttackedBy(attacker, damage, this.myRigidbody, overrideInvulnerability);
            // The absolute value lets negative amounts choose the shake by size too.
            if (Mathf.Abs(damage) < 5.0)
                PlayerCameraComponent.Instance.ShakeSetShake("SmallHit");
            else
                PlayerCameraComponent.Instance.ShakeSetShake("LargeHit");
            this.Vibrate(0.5f, 0.5f, damage / 15f, RumbleTypeEnum.BOTH);
        }

        public void SetSpeed(float newSpeed)
        {
            this.movement.Speed = newSpeed;
        }

        public float GetSpeed()
        {
            return this.Model.Speed;
        }

        public float GetRealSpeed()
        {
            return this.Model.Speed;
        }

        public void SetVulnearability(bool vulnearable)
        {
        }

        public void ToggleArmor(bool armorenabled)
        {
        }

        public void SetBaseHealth(float newHealth)
        {
        }

        public void SetDiveSpeed(float speedRatio)
        {
        }

        public void AddHealth(float amount)
        {
        }

        public void AddArmorChange(string key, float amount)
        {
        }

        public void RemoveArmorChange(string key)
        {
        }

        public void RemoveWeapon(IWeaponView wpn)
        {
        }

        public void StartOverdrive(float amplifier, float cooldown, bool deactivation)
        {
        }

        public void EndOverdrive()
        {
        }

        public void StartRage(float amplifier, float ownDamageAmplifier, float duration)
        {
        }

        public void EndRage()
        {
        }

        public void SetReflection(bool reflecting)
        {
        }

        public void SetBumpDamage(bool getsBumpDamage)
        {
        }

        public void ClearQueue()
        {
        }

        public void Outline(bool outline)
        {
        }

        /// <summary>
        /// Fixed display name for the co-op ship.
        /// </summary>
        public string GetName()
        {
            return "Coop-Zeppelin";
        }

        public ISkyActorView GetLastAttacker()
        {
            return this;
        }

        public void AddAttacker(ISkyActorView sav)
        {
        }

        public bool IsDestroyed()
        {
            return false;
        }

        public ActorType ActorType
        {
            get
            {
                return this._actorType;
            }
        }

        public float Health
        {
            get
            {
                return this.Model.healthSystem.Health;
            }
        }

        /// <summary>
        /// Goes through the harpoon station, which must actually be a HarpoonStation or the cast
        /// gives null and the access throws.
        /// </summary>
        public GameObject Hooked
        {
            get
            {
                return (this.HarpoonStation as HarpoonStation).Harpoon.Hooked;
            }
        }

        public void GoDive(float duration, bool destroy = true)
        {
        }

        public void StopDive()
        {
        }

        public void Vanish(float duration)
        {
        }

        public void Unhook()
        {
        }

        public void SetUpDataFromGoogle()
        {
        }

        public bool AllowRumble
        {
            get
            {
                return this.allowRumble;
            }
        }

        /// <summary>
        /// Lazy: an empty slot triggers a scan of child weapons; if no child fills the slot, every
        /// access rescans and still returns null.
        /// </summary>
        public IWeaponView LeftWeapon
        {
            get
            {
                if (this._leftWeapon == null)
                    this.AssignWeapons();
                return this._leftWeapon;
            }
        }

        public IWeaponView RightWeapon
        {
            get
            {
                if (this._rightWeapon == null)
                    this.AssignWeapons();
                return this._rightWeapon;
            }
        }

        /// <summary>
        /// Unlike the other weapon getters, this reads the harpoon from the station rather than the
        /// _harpoon field.
        /// </summary>
        public IWeaponView Harpoon
        {
            get
            {
                return (this.HarpoonStation as HarpoonStation).Harpoon;
            }
        }

        public IWeaponView SmartBomb
        {
            get
            {
                if (this._smartBomb == null)
                    this.AssignWeapons();
                return this._smartBomb;
            }
        }

        public MovementView Movement
        {
            get
            {
                return this.movement;
            }
        }

        /// <summary>
        /// Order matters: canvases get the main camera and the transform is cached before
        /// base.Awake, and every Model access follows base.Awake. The colliders query uses
        /// myTransform, so it must come after _transform is cached.
        /// </summary>
        public override void Awake()
        {
            this.setCanvasCameras();
            this._transform = this.transform;
            base.Awake();
            this.originalSpeed = this.Model.Speed;
            // Forces the player actor type, overriding the serialized field.
            this._actorType = global::ActorType.Player;
            this.Model.healthSystem.OnHealthChanged += new Action(this.UpdateParticleSystems);
            this.Model.OnFishCollected += new EventHandler<EventArgs<float>>(this.HandleOnFishCollected);
            this.Model.OnDeath += new Action(this.OnDeath);
            this.RegisterGameState();
            this.RegisterUpdate();
            this.myRigidbody = this.GetComponent<Rigidbody>();
            // Gathers colliders from this object and all its children into the private list used
            // by this view.
            this.myColliders = Enumerable.ToList<Collider>(this.myTransform.gameObject.GetComponentsInChildren<Collider>());
            if (this.myRigidbody != null)
                this._wasKinematic = this.myRigidbody.isKinematic;
            this.currentRunLoot = new List<PickupModel>();
            this.gameObject.tag = "Player";
            // A MovementView on the same object is required; it gets this view as owner before
            // speed and turn speed are pushed to it.
            this.movement = this.GetComponent<MovementView>();
            this.movement.SetOwner(this);
            this.SetSpeed(this.Model.Speed);
            this.SetTurnSpeed(this.Model.TurnSpeed);
            this.movement.Model.CanMove = true;
            this.movement.Model.MyMovementType = MovementModel.MovementType.STANDARD;
            // Stations register last, after movement and the rigidbody are in place.
            this.registerStations();
        }

        /// <summary>
        /// Registration with the actor manager is skipped when no game or level view exists, but
        /// the layer is still reset to 1.
        /// </summary>
        private void Start()
        {
            this._currentLayer = 1;
            if (GameView.Instance == null || GameView.Instance.LevelView == null)
                return;
            GameView.Instance.LevelView.ActorManager.Register(this);
        }

        /// <summary>
        /// Copies the transform position into Position each update tick so other code can read it
        /// without touching the transform.
        /// </summary>
        public override void OnUpdate()
        {
            this.Position = this._transform.position;
        }

        /// <summary>
        /// Looks one Level_Y_Interval above the ship and, if the navmesh search finds a boundary
        /// edge near that point, uses the edge point instead; otherwise the raw raised point is
        /// returned. The -1 area mask accepts every navmesh area.
        /// </summary>
        private Vector3 findPositionInNextLevel()
        {
            Vector3 nextLevelPosition = this.transform.position + new Vector3(0.0f, PlayerSettings.Level_Y_Interval, 0.0f);
            if (NavMesh.FindClosestEdge(this.transform.position + new Vector3(0.0f, PlayerSettings.Level_Y_Interval, 0.0f), out this.hit, -1))
                nextLevelPosition = this.hit.position;
            return nextLevelPosition;
        }

        /// <summary>
        /// Starts an ascent: clears fuel, enters the portal on the model, switches to
        /// ZEPPELIN_LEVEL_RISE, freezes movement and physics, then parents the ship to an animated
        /// helper so the helper's animation carries it.
        /// </summary>
        public void Ascend()
        {
            // Re-enters SetHyperFuel with 0, which restarts the HUD bar animation toward empty.
            this.SetHyperFuel(0);
            GameScreen.Instance.hyperFuelFill.fillAmount = 0.0f;
            this.Model.PortalEnter();
            GameView.Instance.SetGameState(GameModel.State.ZEPPELIN_LEVEL_RISE);
            this.movement.enabled = false;
            this.myRigidbody.isKinematic = true;
            // The helper spawns at the ship's pose, and its first child is used as the anchor the
            // ship rides on.
            GameObject ascendHelper = UnityEngine.Object.Instantiate<GameObject>(this.AscendHelperPrefab, this.transform.position, this.transform.rotation);
            Transform anchor = ascendHelper.transform.GetChild(0).transform;
            this.movement.enabled = false;
            // Keeping world position while parenting, then zeroing the local pose, snaps the ship
            // exactly onto the anchor.
            this.transform.SetParent(anchor, true);
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;
            this.myRigidbody.isKinematic = true;
            ascendHelper.GetComponent<Animator>().enabled = true;
            this._currentLayer = GameView.Instance.LevelView.CurrentLayer;
        }

        /// <summary>
        /// Unsubscribes the same handlers Awake added; a new delegate over the same method and
        /// target compares equal, so removal works. Destroy listeners get a null payload.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            this.Model.healthSystem.OnHealthChanged -= new Action(this.UpdateParticleSystems);
            this.Model.OnFishCollected -= new EventHandler<EventArgs<float>>(this.HandleOnFishCollected);
            this.Model.OnDeath -= new Action(this.OnDeath);
            if (this.OnBeingDestroyed == null)
                return;
            this.OnBeingDestroyed(this, new EventArgs<ISkyActorView>(null));
        }

        /// <summary>
        /// Points every child Canvas, including inactive ones, at the main camera; if no camera is
        /// tagged main, they get null.
        /// </summary>
        private void setCanvasCameras()
        {
            Camera main = Camera.main;
            Canvas[] componentsInChildren = this.GetComponentsInChildren<Canvas>(true);
            int index = 0;
            while (index < componentsInChildren.Length)
            {
                componentsInChildren[index].worldCamera = main;
                checked { ++index; }
            }
        }

        /// <summary>
        /// Model death ends the co-op run by switching to ZEPPELIN_GAME_OVER.
        /// </summary>
        public void OnDeath()
        {
            GameView.Instance.SetGameState(GameModel.State.ZEPPELIN_GAME_OVER);
        }

        public void SetTurnSpeed(float newTurnSpeed)
        {
            this.movement.TurnSpeed = newTurnSpeed;
        }

        /// <summary>
        /// Subscribers are attached to the model's health system directly and must unregister
        /// through UnregisterHealthChanged.
        /// </summary>
        public void RegisterHealthChanged(Action subscriber)
        {
            this.Model.healthSystem.OnHealthChanged += subscriber;
        }

        public void UnregisterHealthChanged(Action subscriber)
        {
            this.Model.healthSystem.OnHealthChanged -= subscriber;
        }

        /// <summary>
        /// Entering LEVEL clears the movement animation lock both on the model and through the
        /// view.
        /// </summary>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                case GameModel.State.LEVEL:
                    this.movement.Model.AnimLock = false;
                    this.movement.SetAnimationLock(false);
                    break;
                default:
                    break;
            }
        }

        public void OnEnable()
        {
            // Rumble is on when the "vibration" pref reads "on", which is also the default when
            // the key is missing; any other value turns it off.
            this.allowRumble = int.Parse(SingletonPlayerPrefs.Instance.GetString("vibration", "on") == "on" ? "1" : "0") != 0;
        }

        /// <summary>
        /// Sorts child weapons into slots by WeaponSlot; if two weapons share a slot, the later one
        /// found wins, and other slot values are ignored.
        /// </summary>
        private void AssignWeapons()
        {
            IWeaponView[] weapons = this.GetWeapons();
            int index = 0;
            while (index < weapons.Length)
            {
                IWeaponView iweaponView = weapons[index];
                switch (iweaponView.WeaponSlot)
                {
                    case WeaponModel.WeaponSlot.PRIMARY:
                        this._leftWeapon = iweaponView;
                        break;
                    case WeaponModel.WeaponSlot.SECONDARY:
                        this._rightWeapon = iweaponView;
                        break;
                    case WeaponModel.WeaponSlot.ALTERNATE:
                        this._smartBomb = iweaponView;
                        break;
                    case WeaponModel.WeaponSlot.HARPOON:
                        this._harpoon = iweaponView;
                        break;
                }
                checked { ++index; }
            }
        }

        /// <summary>
        /// Includes weapons on this object and on all active children.
        /// </summary>
        public IWeaponView[] GetWeapons()
        {
            return this.GetComponentsInChildren<IWeaponView>();
        }

        /// <summary>
        /// Replaces this ship with a fresh co-op player from the item manager's prefab at the same
        /// pose, then destroys this one. The radar receiver is kept inactive while the new ship is
        /// spawned and handed to the level view, then switched back on.
        /// </summary>
        public void SetUpSinglePlane()
        {
            GameObject radarReceiver = null;
            if (UnityEngine.Object.FindObjectOfType<RadarReciever>() != null)
            {
                radarReceiver = UnityEngine.Object.FindObjectOfType<RadarReciever>().gameObject;
                radarReceiver.SetActive(false);
            }
            GameObject coOpPlayer = ItemManagerView.Instance.Model.CoOpPlayer;
            GameObject coopPlayerObject = UnityEngine.Object.Instantiate<GameObject>(coOpPlayer, this.transform.position, this.transform.rotation);
            coopPlayerObject.name = "Player COOP";
            PlayerCoopView coopPlayer = coopPlayerObject.GetComponent<PlayerCoopView>();
            // Decoupling runs before the level view takes the new ship, so followers are detached
            // from the start.
            DecoupleAndFollow[] componentsInChildren = coopPlayer.GetComponentsInChildren<DecoupleAndFollow>();
            int index = 0;
            while (index < componentsInChildren.Length)
            {
                componentsInChildren[index].Decouple();
                checked { ++index; }
            }
            GameView.Instance.LevelView.SetNewCoopPlayer(coopPlayer);
            if (radarReceiver != null)
                radarReceiver.SetActive(true);
            // This object goes last, after the replacement is registered with the level view.
            this.DestroyMe(0.0f);
        }

        /// <summary>
        /// Fish value collected by the model is credited straight to the oil total.
        /// </summary>
        private void HandleOnFishCollected(object sender, EventArgs<float> e)
        {
            GameView.Instance.GameStatusManager.ChangeCurrentOil(e.Value);
        }

        /// <summary>
        /// Raises OnHealthChanged with the current health, then, if a ParticleLifeShower is
        /// attached, passes the percentage of health lost. Example: Percentage 0.75 gives 25.
        /// </summary>
        public void UpdateParticleSystems()
        {
            if (this.OnHealthChanged != null)
                this.OnHealthChanged(this, new EventArgs<float>(this.CurrentHealth));
            if (!(this.GetComponent<ParticleLifeShower>() != null))
                return;
            float healthLostPercent = 100f - 100f * this.Model.healthSystem.Percentage;
            this.GetComponent<ParticleLifeShower>().UpdateParticleSystems(healthLostPercent);
        }

        /// <summary>
        /// Destroys the whole game object through Object.Destroy.
        /// </summary>
        public void DestroyMe(float delay = 0)
        {
            UnityEngine.Object.Destroy(this.transform.gameObject);
        }

        public void SetRandomStations()
        {
        }

        /// <summary>
        /// Ignores hits while paused, announces the hit, spawns a bump effect at the first contact
        /// and pushes the ship away. Rocks, colliders without a rigidbody and kinematic bodies get
        /// a rock effect and a 4000 push; moving bodies tagged as enemy, player, detachable,
        /// fortune hunter or fisher get 3000. Friendly fire still pushes but is not reported to the
        /// controller.
        /// </summary>
        private void baseOnCollision(Collision collision)
        {
            if (GameView.Instance.Paused || this.transform == null)
                return;
            if (this.OnBeingHit != null)
                this.OnBeingHit(this, (EventArgs<Collision>)collision);
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpAirplane, collision.contacts[0].point, null);
            // Static scenery is matched by tag or by missing or kinematic rigidbody, so untagged
            // walls also get the stronger push.
            if (collision.transform.CompareTag("Rock") || collision.rigidbody == null || collision.rigidbody.isKinematic)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpRock, collision.contacts[0].point, null);
                Vector3 awayFromContact = this.transform.position - collision.contacts[0].point;
                // Direction runs from the contact to the ship's centre, normalized so only the
                // fixed magnitude sets the strength.
                this.myRigidbody.AddForce(awayFromContact.normalized * 4000f);
            }
            else if (collision.contacts.Length > 0 && (collision.transform.CompareTag("Enemy") || collision.transform.CompareTag("Player") || (collision.transform.CompareTag("Detachable") || collision.transform.CompareTag("FortuneHunter")) || collision.transform.CompareTag("Fisher")))
            {
                Vector3 awayFromContact = this.transform.position - collision.contacts[0].point;
                this.myRigidbody.AddForce(awayFromContact.normalized * 3000f);
            }
            // The other object's actor view is searched in its children, so a hit on a child
            // collider of another actor still counts as that actor.
            ISkyActorView componentInChildren = collision.gameObject.GetComponentInChildren<ISkyActorView>();
            if (componentInChildren != null && componentInChildren.ActorType == this.ActorType && this.Model.DontCountFriendlyFire)
                return;
            this.Controller.OnCollision(collision, this.myRigidbody, this.IsHooked);
        }

        /// <summary>
        /// During DIVE the ship loses dive speed and vertical velocity and may take bump damage;
        /// otherwise the general collision path runs. Camera shake and both collision events fire
        /// in either case, and rumble only outside DIVE.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            if (GameView.Instance.CurrentState == GameModel.State.DIVE)
            {
                // Slows the dive by CollisionSlowDown but never below the dive manager's initial
                // speed. Example: speed 40, factor 0.5, initial 25 gives max(20, 25) = 25.
                this.movement.DiveSpeed = Mathf.Max(this.movement.Model.CollisionSlowDown * this.movement.DiveSpeed, GameView.Instance.LevelView.DiveManager.InitalDiveSpeed);
                Vector3 velocity = this.myRigidbody.velocity;
                velocity.y = 0.0f;
                this.myRigidbody.velocity = velocity;
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpIsland, collision.transform.transform.position, null);
                if (this.Model.takesBumpDamage)
                    this.Controller.DealDamage(this.Model.DiveCollisionDamage, this.myRigidbody);
            }
            else
                this.baseOnCollision(collision);
            // Shake and event order is fixed: static OnPlayerCollision first, then the instance
            // OnPlayerCollided with the other collider.
            PlayerCameraComponent.Instance.ShakeSetShake("Collision");
            if (PlayerCoopView.OnPlayerCollision != null)
                PlayerCoopView.OnPlayerCollision();
            if (this.OnPlayerCollided != null)
                this.OnPlayerCollided(this, new EventArgs<Collider>(collision.collider));
            if (GameView.Instance.CurrentState == GameModel.State.DIVE)
                return;
            this.Vibrate(0.3f, 0.3f, 0.25f, RumbleTypeEnum.BOTH);
        }

        private void baseOnTriggerEnter(Collider other)
        {
        }

        /// <summary>
        /// Ignored while paused. A "Portal" trigger starts an ascent; every other trigger is
        /// handled only if it is the object currently held by the harpoon, and then as a small fish
        /// or a pickup.
        /// </summary>
        public virtual void OnTriggerEnter(Collider other)
        {
            if (GameView.Instance.Paused)
                return;
            if (other.gameObject.tag == "Portal")
            {
                this.UsePortal(other.gameObject);
            }
            else
            {
                // Uses Unity's object comparison against the harpoon's hooked object, so unhooked
                // fish and pickups are skipped here.
                if ((this.HarpoonStation as HarpoonStation).Harpoon.Hooked != other.gameObject)
                    return;
                // Skipped if this ship itself carries the SmallFish tag.
                if (other.gameObject.CompareTag("SmallFish") && !this.gameObject.CompareTag("SmallFish"))
                {
                    FishAIView fish = other.gameObject.GetComponent<FishAIView>();
                    ICannotCollect cannotCollect = other.gameObject.GetComponent<ICannotCollect>();
                    if (fish != null)
                    {
                        // Fish with an ICannotCollect component are left alone entirely.
                        if (cannotCollect != null)
                            return;
                        this.Controller.FishCollected(fish, false);
                        fish.CollisionWithActor(this);
                    }
                    else
                        Debug.LogError("Flew into a Fish, but can't get FishAIView on: " + other.gameObject);
                }
                else if (other.gameObject.tag == "Pickup")
                {
                    PickupView component = other.gameObject.GetComponent<PickupView>();
                    if (component != null)
                        this.PickupPickup(component);
                    else
                        Debug.LogError("Tried to pick up Pickup '" + other.gameObject.ToString() + "' but it has no PickUpView!");
                }
                // Runs for any hooked object that reaches this point, after the fish or pickup
                // branch.
                this.baseOnTriggerEnter(other);
            }
        }

        /// <summary>
        /// Adds one hyperfuel for HYPERFUEL pickups, which can start an ascent before the rest
        /// runs, records the loot for the run, adds an encyclopedia entry and raises
        /// OnScrapCollected for full-item loot; the pickup is told it was taken last.
        /// </summary>
        public void PickupPickup(PickupView puv)
        {
            if (puv.Model.ID == "HYPERFUEL")
                this.SetHyperFuel(this.CurrentHyperFuels + 1);
            this.currentRunLoot.Add(puv.Model);
            Encyclopedia.Instance.AddEntry(puv.EncyclopediaPickup, false);
            if (puv.EncyclopediaPickup.GetLootType() == Evdarel.Items.Loot.LootType.ITEM_FULLITEM && this.OnScrapCollected != null)
                this.OnScrapCollected();
            puv.PickMeUp(this);
        }

        /// <summary>
        /// Any portal triggers the same ascent; the portal object itself is not used.
        /// </summary>
        public void UsePortal(GameObject portal)
        {
            this.Ascend();
        }

        /// <summary>
        /// Both motors at zero stops this player and every rumble the ship tracks; otherwise
        /// forwards to the six-argument Vibrate with no easing.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor, RumbleTypeEnum rumbleType, Rewired.Player p)
        {
            if (leftMotor == 0.0 && rightMotor == 0.0)
            {
                p.StopVibration();
                this.StopVibration();
            }
            else
                this.Vibrate(leftMotor, rightMotor, EaseFunctions.None, -1f, rumbleType, p);
        }

        public void Vibrate(float leftMotor, float rightMotor, float duration, RumbleTypeEnum rumbleType, Rewired.Player p)
        {
            if (leftMotor == 0.0 && rightMotor == 0.0)
            {
                p.StopVibration();
                this.StopVibration();
            }
            else
                this.Vibrate(leftMotor, rightMotor, EaseFunctions.None, duration, rumbleType, p);
        }

        /// <summary>
        /// Zero on both motors stops all rumble. Otherwise the first crew member at a station with
        /// a controller goes through the cached, type-aware path; every later one gets its own
        /// coroutine, but only when rumble is allowed and the state is LEVEL, LEVEL_RISE or DIVE.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor, float duration, RumbleTypeEnum rumbleType)
        {
            if (leftMotor == 0.0 && rightMotor == 0.0)
            {
                this.StopVibration();
            }
            else
            {
                Rewired.Player first = null;
                GameModel.State state = GameView.Instance.CurrentState;
                // Players away from a station, or without a Rewired controller, are skipped.
                foreach (CoopPlayer zeppelinPlayer in ZeppelinCoopPlayerManager.Instance.ZeppelinPlayers)
                {
                    if (zeppelinPlayer.IsAtStation && zeppelinPlayer.Controller != null)
                    {
                        if (first == null)
                        {
                            first = zeppelinPlayer.Controller;
                            this.Vibrate(leftMotor, rightMotor, EaseFunctions.None, duration, rumbleType, first);
                        }
                        else if (this.allowRumble && (state == GameModel.State.LEVEL || state == GameModel.State.LEVEL_RISE || state == GameModel.State.DIVE))
                        {
                            // Crew routines are tracked in a list so StopVibration can end them
                            // all at once.
                            IEnumerator routine = this.VibrateRoutine(leftMotor, rightMotor, EaseFunctions.None, zeppelinPlayer.Controller, duration);
                            this.crewRumbleRoutines.Add(routine);
                            this.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops both cached rumble coroutines and all crew coroutines, empties the crew list, then
        /// zeroes motor 0 and stops vibration on every crew controller. The cached fields keep
        /// their old references.
        /// </summary>
        public void StopVibration()
        {
            if (this.rumbleChassisCacheRoutine != null)
                this.StopCoroutine(this.rumbleChassisCacheRoutine);
            if (this.rumbleWeaponCacheRoutine != null)
                this.StopCoroutine(this.rumbleWeaponCacheRoutine);
            foreach (IEnumerator routine in this.crewRumbleRoutines)
                this.StopCoroutine(routine);
            this.crewRumbleRoutines.Clear();
            // Runs over all zeppelin players, not just those at a station.
            foreach (CoopPlayer zeppelinPlayer in ZeppelinCoopPlayerManager.Instance.ZeppelinPlayers)
            {
                if (zeppelinPlayer.Controller != null)
                {
                    zeppelinPlayer.Controller.SetVibration(0, 0.0f);
                    zeppelinPlayer.Controller.StopVibration();
                }
            }
        }

        /// <summary>
        /// Rumbles only in LEVEL, LEVEL_RISE and DIVE; any other state stops all rumble. Zero
        /// motors also stop everything. CHASSI and WEAPON each restart their own cached coroutine,
        /// and any other type restarts both with identical coroutines on the same player.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor, EaseFunctions easing, float duration, RumbleTypeEnum rumbleType, Rewired.Player p)
        {
            switch (GameView.Instance.CurrentState)
            {
                case GameModel.State.LEVEL:
                case GameModel.State.LEVEL_RISE:
                case GameModel.State.DIVE:
                    if (leftMotor == 0.0 && rightMotor == 0.0)
                    {
                        p.StopVibration();
                        this.StopVibration();
                        break;
                    }
                    else
                    {
                        // With rumble disabled it returns without stopping anything already
                        // running.
                        if (!this.allowRumble)
                            return;
                        switch (rumbleType)
                        {
                            // Replacing a cached routine also calls StopVibration, which silences
                            // every crew controller and crew coroutine, not just this type.
                            case RumbleTypeEnum.CHASSI:
                                if (this.rumbleChassisCacheRoutine != null)
                                {
                                    this.StopCoroutine(this.rumbleChassisCacheRoutine);
                                    this.StopVibration();
                                }
                                this.rumbleChassisCacheRoutine = this.VibrateRoutine(leftMotor, rightMotor, easing, p, duration);
                                this.StartCoroutine(this.rumbleChassisCacheRoutine);
                                break;
                            case RumbleTypeEnum.WEAPON:
                                if (this.rumbleWeaponCacheRoutine != null)
                                {
                                    this.StopCoroutine(this.rumbleWeaponCacheRoutine);
                                    this.StopVibration();
                                }
                                this.rumbleWeaponCacheRoutine = this.VibrateRoutine(leftMotor, rightMotor, easing, p, duration);
                                this.StartCoroutine(this.rumbleWeaponCacheRoutine);
                                break;
                            // Covers BOTH and any other value: two identical ramps on the same
                            // controller, one per cache slot.
                            default:
                                if (this.rumbleWeaponCacheRoutine != null)
                                {
                                    this.StopCoroutine(this.rumbleWeaponCacheRoutine);
                                    this.StopVibration();
                                }
                                if (this.rumbleChassisCacheRoutine != null)
                                {
                                    this.StopCoroutine(this.rumbleChassisCacheRoutine);
                                    this.StopVibration();
                                }
                                this.rumbleChassisCacheRoutine = this.VibrateRoutine(leftMotor, rightMotor, easing, p, duration);
                                this.rumbleWeaponCacheRoutine = this.VibrateRoutine(leftMotor, rightMotor, easing, p, duration);
                                this.StartCoroutine(this.rumbleChassisCacheRoutine);
                                this.StartCoroutine(this.rumbleWeaponCacheRoutine);
                                break;
                        }
                        break;
                    }
                default:
                    p.StopVibration();
                    this.StopVibration();
                    break;
            }
        }

        /// <summary>
        /// Ramps both motors from 0 toward their targets over the duration through the given
        /// easing, one step per frame, then zeroes motors 0 and 1 and stops vibration, once more a
        /// frame later. Example: with an easing that returns progress unchanged, at half the
        /// duration a left target of 0.5 gives 0.25.
        /// </summary>
        public IEnumerator VibrateRoutine(float leftMotor, float rightMotor, EaseFunctions easing, Rewired.Player rewiredPlayer, float duration = 0.5f)
        {
            float leftMot = 0.0f;
            float rightMot = 0.0f;
            // If duration is 0 or below, the loop never runs and the motors go straight to zero.
            for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
            {
                float progress = Mathf.InverseLerp(0.0f, duration, timer);
                float ease = Utils.Ease.GetEase(easing, progress, 0f, 1f);
                leftMot = Mathf.Lerp(0.0f, leftMotor, ease);
                rightMot = Mathf.Lerp(0.0f, rightMotor, ease);
                rewiredPlayer.SetVibration(0, leftMot);
                rewiredPlayer.SetVibration(1, rightMot);
                yield return null;
            }
            rewiredPlayer.SetVibration(0, 0.0f);
            rewiredPlayer.SetVibration(1, 0.0f);
            rewiredPlayer.StopVibration();
            // A second stop one frame later makes sure the controller is off after the final
            // frame.
            yield return null;
            rewiredPlayer.StopVibration();
        }

        /// <summary>
        /// Explicit interface member that passes through to Component.GetComponent on this view.
        /// </summary>
        T ISkyActorView.GetComponent<T>()
        {
            return base.GetComponent<T>();
        }
    }
}
