/*
 * Drives a dropped pickup in the scene. After SetupLoot or SetupLootOverride registers it for
 * fixed updates, each unpaused step ages it through the controller and then blinks or destroys it.
 * While attracting, it also pulls the rigidbody toward a moving attractor, harder the closer it
 * is. After AttractionDisableTime, the pull winds down by damping velocity until the body is slow
 * enough to go kinematic again. PickMeUp applies the loot chosen by the controller, spawns a
 * particle and destroys the object. Every destruction raises OnBeingDestroyed.
 */
using System;
using Evdarel.Data;
using CydaNix.Util;
using UnityEngine;

namespace Evdarel.Items
{
    public class PickupView : BaseView<PickupModel, PickupController>
    {
        public Renderer myRenderer;
        private Rigidbody myRigidbody;
        public event EventHandler<EventArgs<PickupView>> OnBeingDestroyed;

        public IEncyclopediaPickupEntry EncyclopediaPickup
        {
            get
            {
                return Model;
            }
        }

        public override void Awake()
        {
            base.Awake();

            // Reuses a rigidbody found on this object or a parent; only a newly added rigidbody is
            // made kinematic with Y frozen.
            this.myRigidbody = GetComponentInParent<Rigidbody>();

            if (myRigidbody == null)
            {
                myRigidbody = this.gameObject.AddComponent<Rigidbody>();

                myRigidbody.isKinematic = true;
                myRigidbody.constraints = RigidbodyConstraints.FreezePositionY;

            }
        }

        public void SetAttracting(Transform attractor, float maxForce, float attractMaxRadius, AnimationCurve gravityEasing, float aHeadFactor, bool attracting = true)
        {
            this.Model.attractor = attractor;
            this.Model.MaxMagnetRadius = attractMaxRadius;
            this.Model.AttractMaxForce = maxForce;

            // Stamps the call time, so the disable window is measured from the latest
            // SetAttracting call.
            this.Model.lastAttraction = Time.time;
            Model.Attracting = attracting;
            Model.gravityEasing = gravityEasing;
            Model.aHeadFactor = aHeadFactor;
            // Kinematic while not attracting so physics leaves it alone; enabling attraction hands
            // the body to physics.
            myRigidbody.isKinematic = !attracting;
        }

        public void AttractTo()
        {
            float howMuch = getAttractionForce();
            myRigidbody.isKinematic = false;

            // Aims at the attractor's position offset by aHeadFactor times its velocity, read from
            // the first rigidbody under the attractor. For example, factor 0.5 and velocity
            // (10,0,0) aim 5 units ahead.
            Vector3 aheadPosition = Model.attractor.position + Model.aHeadFactor * Model.attractor.gameObject.GetComponentInChildren<Rigidbody>().velocity;

            Vector3 aheAttractionForse = (aheadPosition - transform.position).normalized * howMuch;

            // The force is applied through MovePosition, so it acts as a distance moved per fixed
            // step.
            myRigidbody.MovePosition(myRigidbody.position + aheAttractionForse);
        }

        private float getAttractionForce()
        {
            var distance2 = (transform.position - Model.attractor.position).sqrMagnitude;
            // Works in squared distances, so the factor falls linearly in squared distance from 1
            // at the attractor to 0 at MaxMagnetRadius and beyond, where InverseLerp clamps. For
            // example, radius 10 and distance 5 give 25/100, so the factor is 0.75 and the power
            // is 75% of AttractMaxForce.
            var distanceFactor = 1.0f - Mathf.InverseLerp(0, Mathf.Pow(Model.MaxMagnetRadius, 2), distance2);
            var power = Mathf.Lerp(0, Model.AttractMaxForce, distanceFactor);

            return power;
        }

        public void SetupLootOverride(Loot.LootType type, string id, GameObject overridePrefab)
        {
            Controller.SetupLoot(type, id);
            OverrideGenericVisual(overridePrefab);
            // Fixed updates begin only after loot is set, so aging and attraction start here.
            RegisterFixedUpdate();
        }

      

        public void SetupLoot(Loot.LootType type, string id)
        {
            Controller.SetupLoot(type, id);
            RegisterFixedUpdate();
        }

        public void SetRenderer(Renderer mr)
        {
            myRenderer = mr;
        }

        public override void OnDestroy()
        {
            CancelInvoke();
            base.OnDestroy();
            // The event fires on any destruction, whether by expiry, by pickup or by an outside
            // Destroy.
            if (OnBeingDestroyed != null)
            {
                OnBeingDestroyed(this, new EventArgs<PickupView>(this));
            }
        }

        public override void OnFixedUpdate()
        {
            // While paused, nothing ages, blinks or moves.
            if (GameView.Instance.Paused)
            {
                return;
            }

            // neverDies pickups skip aging, so they never blink or expire.
            if (!Model.neverDies)
            {
                if (Controller.TimePassed(Time.fixedDeltaTime))
                {
                    Die();
                }
                else
                {
                    BlinkRenderer();
                }
            }
            if (Model.Attracting)
            {
                AttractTo();

                // Past the disable time, velocity loses 15% per step. Once the squared speed drops
                // to 1.3 or below, attraction is switched off with zero force and radius, which
                // makes the body kinematic again.
                if (Time.time >= Model.lastAttraction + Model.AttractionDisableTime)
                {
                    myRigidbody.velocity *= .85f;
                    if (myRigidbody.velocity.sqrMagnitude <= 1.3f)
                    {
                        SetAttracting(Model.attractor, 0, 0, Model.gravityEasing, Model.aHeadFactor, false);
                    }
                }
            }
        }

        private void Die()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        private void BlinkRenderer()
        {
            if (Model.Blinking)
            {
                // Writes the renderer only when its state differs from the model.
                if (Model.RendererState != myRenderer.enabled)
                {
                    myRenderer.enabled = Model.RendererState;
                }
            }
        }

        public void OverrideGenericVisual(GameObject newVisual)
        {
            // Spawns the replacement at the old visual's pose, parents it here and copies its
            // local position before destroying the old visual. The first MeshRenderer under the
            // new visual becomes the blink target.
            GameObject go = Instantiate(newVisual, myRenderer.gameObject.transform.position, myRenderer.gameObject.transform.rotation);
            go.transform.SetParent(transform);
            go.transform.localPosition = myRenderer.gameObject.transform.localPosition;
            Destroy(myRenderer.gameObject);

            MeshRenderer newMesh = go.GetComponentInChildren<MeshRenderer>();
            myRenderer = newMesh;
        }

        public void PickMeUp(ISkyActorView skyActor)
        {
            // Disabling the collider first stops a second collection before the deferred Destroy
            // at the end of the frame.
            this.gameObject.GetComponent<BoxCollider>().enabled = false;
            Loot.LootType lootType = Controller.PickMeUp(skyActor);

            switch (lootType)
            {
                case Loot.LootType.MONEY:
                    this.AddOil();
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishCollect, this.transform.position);
                    break;
                case Loot.LootType.HEALTH:
                    this.AddHealth(skyActor);
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.HealthCollect, this.transform.position);
                    break;
                case Loot.LootType.ITEM_SCRAPS:
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.ScrapCollect, this.transform.position);
                    this.AddScrap();
                    break;
                case Loot.LootType.ITEM_FULLITEM:
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.ScrapCollect, this.transform.position);
                    this.AddItem();
                    break;
                case Loot.LootType.WEAPONCHEST:
                    ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.ScrapCollect, this.transform.position);
                    // The controller returns WEAPONCHEST only for a PlayerView, so this cast
                    // holds. The chest receives the weapon in current use, the alternate one when
                    // active, so a forced random pick can differ from it.
                    PlayerView pv = skyActor as PlayerView;
                    WeaponChest wc = this.GetComponent<WeaponChest>();
                    string currentWeapon = pv.CurrentPrimaryWeaponID;
                    if (pv.UsingAlternateWeapon)
                    {
                        currentWeapon = pv.CurrentAlternateWeaponID;
                    }
                    string randomWeapon = wc.GetWeaponID(currentWeapon);
                    pv.AssignTempWeapon(randomWeapon, wc.WeaponDuration);

                    break;
                default:
                    break;
            }

            // Destroyed for every loot type, including NONE.
            Destroy(gameObject);

        }

        private void AddOil()
        {
            // Money adds a fixed PlayerSettings amount of oil through the game status manager.
            GameView.Instance.GameStatusManager.ChangeCurrentOil(PlayerSettings.Money_Pickup_Worth);
        }

        private void AddHealth(ISkyActorView skyActor)
        {
            skyActor.AddHealth(PlayerSettings.Health_Pickup_Worth);
        }

        private void AddTempWeapon(ISkyActorView skyActor, IWeaponView weapon)
        {
            PlayerView player = skyActor as PlayerView;

            player.AddTempWeapon(weapon);
        }

        private void AddScrap()
        {

        }

        private void AddItem()
        {

        }
    }
}
