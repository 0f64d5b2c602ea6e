/*
 * Enemy plane actor that loads its stats, AI flag, plane limits and loot table from enemy data
 * looked up by its GameObject name. It also handles its life-cycle moments: collisions, portals,
 * the upward lift animation, diving and death. For a lift or a dive it turns its AIAgent off, and
 * it turns the agent back on after a lift; before diving it releases any harpoon guns it owns. On
 * death it raises an event, drops loot only when killed in the level, spawns explosion effects,
 * and destroys itself and its health circle.
 */
using System;
using ActionAI.Core.AIControllers;
using Evdarel;
using Evdarel.DalraDor;
using Evdarel.Items;
using Evdarel.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;
using ActionAI.Core.AIAgents;
using Actors.PlaneLogic;

namespace Actors.ActionAI
{
    public class AISkyActor : SkyActorView<AISkyActorModel, AISkyActorController>
    {
        public int LevelLayer { get; protected set; }
        public LootManagerComponent LootManager { get; private set; }

        [SerializeField]
        private bool hasexplosion = true;
        [SerializeField]
        private bool hashugeexplosion;

        private bool _isHostile;

        private Collider _collider;
        private AIAgent _agent;
        private Vector3 _tempScale;
        private PlaneSwayer _swayer;
        private AIPlaneController _planeController;
        private EnemiesData _myData;

        public event EventHandler OnActorsDeath;
        public event EventHandler OnActorDive;
        public event EventHandler OnActorRise;

        /// <summary>
        /// Every assignment refreshes the health circle colours, even when the value does not
        /// change.
        /// </summary>
        public bool IsHostile
        {
            get { return _isHostile; }
            set
            {
                _isHostile = value;
                UIHealthCircle.UpdateColorScheme();
            }
        }

        /// <summary>
        /// AIAgent.OnUpdate reads this to keep updating weapon controllers while the actor is
        /// hooked.
        /// </summary>
        public bool OverrideHarpoonAttackBlocker
        {
            get
            {
                return _overrideHarpoonAttackBlocker;
            }
        }

        [SerializeField] private bool _overrideHarpoonAttackBlocker;

        public override void Awake()
        {
            base.Awake();
            LootManager = GetComponent<LootManagerComponent>();
            _collider = GetComponent<Collider>();
            _agent = GetComponent<AIAgent>();
            _swayer = GetComponentInChildren<PlaneSwayer>();
            _planeController = GetComponent<AIPlaneController>();

            setUphealthBar();
        }

        public override void SetUpDataFromGoogle()
        {
            
            // The GameObject name is the lookup key, so an instance under a different name finds
            // no data.
            string ID = this.gameObject.name;

            _myData = ItemManagerView.Instance.GetEnemyData(ID);
            if (_myData == null)
            {
                Debug.LogError("No Data on GoogleSheet found for ID: " + ID + " in Enemies Sheet.");
                // On a miss, the model keeps whatever values it already had.
                return;
            }

            

            Model.healthSystem.MaxHealth = _myData.HP;
            Model.baseArmor = _myData.Basearmor;
            Model.CanUsePortal = _myData.Canuseportal;
            Model.IsInvulnerable = _myData.Isinvulnerable;
            Model.speed = _myData.Planespeed;
            Model.takesBumpDamage = _myData.Takesbumpdamage;
            Model.HealthBarSize = _myData.Healthbarsize;
            Model.HealthBarThickness = _myData.Healthbarthickness;
            Model.HealthBarLinearSegmentPadding = _myData.Healthbarlinearsegmentpadding;

            AIAgent agent = this.GetComponent<AIAgent>();
            if (agent != null)
            {
                // Assigning AlwaysProcess can immediately activate or deactivate the agent and
                // raise its state event.
                agent.AlwaysProcess = _myData.Alwaysprocess;
            }

            AIPlaneController aiPlaneController = this.GetComponent<AIPlaneController>();
            if (aiPlaneController != null)
            {
                aiPlaneController.SetConfigData(_myData.Maxturnangle, _myData.Minspeed, _myData.Maxspeed, _myData.Maxaccel);
            }

            // Three fixed slots: a normal craftable drop, a rare craftable drop, and a health drop
            // whose type is set directly instead of being derived from an ID.
            Loot[] loots = new Loot[3];
            loots[0] = new Loot();
            loots[1] = new Loot();
            loots[2] = new Loot();

            

            loots[0].lootID = _myData.Normalcraftabledropid;
            loots[0].lootRarity = _myData.Normalcraftabledroppercentage;
            loots[0].numberDroped = _myData.Normalamountofcraftabledrops;
            loots[0].lootType = GetLootType(_myData.Normalcraftabledropid);

            loots[1].lootID = _myData.Rarecraftabledropid;
            loots[1].lootRarity = _myData.Rarecraftabledroppercentage;
            loots[1].numberDroped = _myData.Rareamountofcraftabledrops;
            loots[1].lootType = GetLootType(_myData.Rarecraftabledropid);

            loots[2].lootID = "HEALTH";
            loots[2].lootRarity = _myData.Healthdroppercent;
            loots[2].lootType = Loot.LootType.HEALTH;



            LootManagerComponent lootManager = this.GetComponent<LootManagerComponent>();
            if (lootManager != null)
            {
                lootManager.SetLoot(loots);
            }
        }

        /// <summary>
        /// Classifies by substring and checks WEAPONCHEST first, so an ID that contains both
        /// markers counts as a weapon chest; anything else is a full item.
        /// </summary>
        private Loot.LootType GetLootType(string itemID)
        {
            if (itemID.Contains("WEAPONCHEST"))
                return Loot.LootType.WEAPONCHEST;
            if (itemID.Contains("MONEY"))
                return Loot.LootType.MONEY;

            return Loot.LootType.ITEM_FULLITEM;
        }

        /// <summary>
        /// Disables the collider now and re-enables it after the given number of seconds through a
        /// coroutine on this component. Each call starts its own timer.
        /// </summary>
        public void ColliderStartDeactivation(float duration)
        {
            if (_collider == null)
                _collider = GetComponent<Collider>();

            _collider.enabled = false;
            StartCoroutine(CoroutineUtils.ExecuteDelayed(() => { _collider.enabled = true; }, duration));
        }

        public override void OnCollisionStay(Collision other)
        {
            // Only against static or kinematic bodies: the actor turns toward the plane
            // controller's target rotation by at most CollisionRotation degrees per contact
            // callback.
            if (other.rigidbody == null || other.rigidbody.isKinematic)
            {
                transform.rotation =
                    Quaternion.RotateTowards(transform.rotation, _planeController.TargetRotation, CollisionRotation);
            }
        }

        public override void UsePortal(GameObject portal)
        {
            if (!Model.CanUsePortal)
                return;

            // Expects the portal object to carry a PortalManagerView.
            PortalManagerView portalview = portal.GetComponent<PortalManagerView>();
            portalview.StartAnimation(this, 0, false);
        }


        public void StartUpwardsAnim(GameObject newParent)
        {
            if (OnActorRise != null)
                OnActorRise(this, null);

            // Disabling the agent runs its OnDisable, which deactivates the AI for the lift.
            _agent.enabled = false;
            _tempScale = transform.localScale;

            transform.position = newParent.transform.position;
            transform.localRotation = Quaternion.identity;
            _swayer.ResetRotation();
            transform.parent = newParent.transform;
            // Faces along the new parent's forward, with the parent's down as its up.
            transform.rotation = Quaternion.LookRotation(newParent.transform.forward, -newParent.transform.up);
            // Reapplies the stored local scale after parenting, because parenting keeps the world
            // scale and would otherwise change the local one.
            transform.localScale = _tempScale;
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
        }

        public void StopUpwardsAnim()
        {
            if (GameView.Instance.LevelView == null || _agent == null)
                return;

            // disable kinematic
            _agent.enabled = true;
            myRigidbody.isKinematic = false;
            // adjust head
            transform.rotation = Quaternion.identity;

            // position: randomly set again around the sun
            Vector3 pos = Random.insideUnitCircle.To3DXZ().normalized *
                          PlayerSettings.LEVEL_SETRADIUS[GameView.Instance.LevelView.CurrentLayer];
            // The height is one layer above the current one: on layer 0 with an interval of 10 the
            // actor lands at y = 10, which matches currentLayer being set to layer + 1 below. The
            // horizontal position is a random XZ direction at the current layer's set radius.
            pos.y = (GameView.Instance.LevelView.CurrentLayer + 1) * PlayerSettings.Level_Y_Interval;
            transform.position = pos;

            currentLayer = GameView.Instance.LevelView.CurrentLayer + 1;

            // reactivate agent
            _agent.IsReallyActive = true;
            _agent.IsReallyActive = false;
            transform.localScale = _tempScale;
            transform.parent = null;
        }

        public override void GoDive(float duration, bool destroy = true)
        {
            // Handle Weapons that got hooked
            var weapons = _agent.WeaponControllers;
            // For each harpoon gun: detach the rope when it can't drag, hand any hooked body back
            // to physics, then send the harpoon down and stop the gun from firing.
            for (int i = weapons.Count - 1; i >= 0; i--)
            {
                HarpoonGunView gun = weapons[i].Weapon as HarpoonGunView;
                if (gun == null)
                    continue;

                // Detach, should send an close to rope event...
                if (!gun.RefreshedCanDrag)
                {
                    gun.DetachRope(false);
                }

                // Set the stored harpoon free
                if (gun.Hooked != null)
                {
                    Rigidbody hookedRigidBody = gun.Hooked.GetComponent<Rigidbody>();
                    if (hookedRigidBody != null)
                    {
                        hookedRigidBody.isKinematic = false;
                    }
                }

                gun.HarpoonDive();
                gun.CanShoot = false;
            }


            // Disabling the component already makes IsReallyActive false; clearing both flags as
            // well means that re-enabling alone will not restart the agent through OnEnable.
            _agent.IsReallyActive = false;
            _agent.AlwaysProcess = false;
            _agent.enabled = false;

            if (UIHealthCircle != null)
            {
                Destroy(UIHealthCircle);
            }

            // Raised after the agent and health circle are shut down and before the base dive
            // logic runs.
            if (OnActorDive != null)
                OnActorDive(this, null);

            base.GoDive(duration, destroy);
        }

        public override void OnDeath()
        {
            // Raised before loot and effects, while the GameObject still exists.
            if (OnActorsDeath != null)
                OnActorsDeath(this, null);

            if (LootManager != null && GameView.Instance.CurrentState == GameModel.State.LEVEL && !Dived)
                // Only Drop loot if user killed it not if we are diving
                LootManager.DropLoot();
            if (hasexplosion == true)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position, null);
            }
            // Both flags can be set, which spawns both effects at the actor's position.
            if (hashugeexplosion == true)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position, null);
            }
            if (UIHealthCircle!= null)
            {
                Destroy(UIHealthCircle.gameObject);
            }
            Destroy(gameObject);
        }
    }
}
