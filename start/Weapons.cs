using System;
using System.Linq;
using Assets.Scripts.Weapons.GunEffects;
using Evdarel;
using Evdarel.Items;
using UnityEngine;

namespace Start
{
    // The catalogue's abilities and guns (Game scene): an engine for each special ability and a chassis
    // for each passive ability, and a gun of each kind with the shot it is written for, owned from the
    // start and fitted in the hangar; the guns' shots are pooled in the level (Level scene).
    public static partial class Scenes
    {
        // "SLOWDOWNGAS" -> "Slowdowngas", "ENEMY_RADAR" -> "EnemyRadar"
        static string Title(Enum value) => string.Concat(value.ToString().Split('_').Select(w => w[0] + w.Substring(1).ToLowerInvariant()));

        static partial void AddWeaponItems(ItemManagerModel model, GameModeData mode)
        {
            var engines = Enum.GetValues(typeof(EngineItemModel.SpecialAbility)).Cast<EngineItemModel.SpecialAbility>().Skip(1)
                .Select(a => Item<EngineItemView, EngineItemModel>("EN_" + Title(a), m => { m.specialAbility = a; m.speedRating = 2; })).ToArray();
            var chassis = Enum.GetValues(typeof(BodyItemModel.PassiveAbility)).Cast<BodyItemModel.PassiveAbility>().Skip(1)
                .Select(a => Item<BodyItemView, BodyItemModel>("CH_" + Title(a), m => { m.passiveAbility = a; m.health = 150f; m.hitpointRating = 2; }, "WI_ME", "WM_ME")).ToArray();
            model.enginePrefabs = model.enginePrefabs.Concat(engines).ToArray();
            model.chassisPrefabs = model.chassisPrefabs.Concat(chassis).ToArray();
            Transform[] guns =
            {
                Weapon<ChargeGunView, ChargeGunModel>("WE_Charge", 5, 1, null, m => { m.chargeTime = 0.5f; m.dechargeRate = 0.05f; m.shotCooldown = 0.5f; m.LineRangeEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f); m.shootparticle = ParticleSpawner.ParticleType.BumpBullet; }),
                Weapon<CloseRangeGunView, CloseRangeGunModel>("WE_CloseRange", 2, 5, null, m => { m.raycastStart = 2f; m.raycastWidth = 5f; m.raycastRange = 20f; m.shotCooldown = 0.05f; }),
                Weapon<CrossBowView, CrossBowModel>("WE_WingBreaker", 4, 1, Shot<WingBreakerShotView, WingBreakerShotModel>("WingBreakerShot", new WingBreakerShotModel { speed = 5f, lifeTime = 1.5f, damage = 10f }), m => { m.chargeTime = 1f; m.dechargeRate = 0.05f; m.shotCooldown = 0.5f; m.recoil = 5f; }),
                Weapon<FlamethrowerGunView, FlamethrowerGunModel>("WE_Flamethrower", 2, 5, null, m => { m.raycastLength = 30f; m.raycastRadius = 5f; m.damage = 0.2f; m.maxAmplifier = 2f; m.distanceDamageAmplifiers = new[] { 10f, 20f, 30f }; }),
                Weapon<LockGunView, LockGunModel>("WE_Lock", 3, 2, Shot<LockShotView, LockShotModel>("LockShot", new LockShotModel { speed = 3f, lifeTime = 2f, damage = 3f, turnSpeed = 5f }), m => { m.maxLockTargets = 3; m.lockTime = 0.3f; m.maxAngle = 60f; m.maxDistanceBeforeDelock = 150f; m.raycastLength = 150f; m.raycastRadius = 20f; m.interval = 0.1f; }),
                Weapon<RamGunView, RamGunModel>("WE_Ram", 5, 1, null, m => { m.raycastRange = 10f; m.frontAnimationTime = 0.1f; m.frontAnimationRange = 5f; m.backAnimationTime = 0.3f; m.shotCooldown = 1f; }),
                Weapon<SpinDroneGunView, SpinDroneGunModel>("WE_SpinDrone", 2, 3, Shot<LateLaunchShotView, LateLaunchShotModel>("SpinDroneShot", new LateLaunchShotModel { speed = 4f, lifeTime = 2f, damage = 4f, isHoming = true, seekingRange = 100f }), m => { m.spawntime = 1f; m.nrOfSlots = 3; }),
                Weapon<ThrowerGunView, ThrowerGunModel>("WE_Thrower", 4, 1, Shot<ThrowerShotView, ThrowerShotModel>("ThrowerShot", new ThrowerShotModel { speed = 2f, lifeTime = 1f, damage = 8f, aoe = true, explodeOnDeath = true, aoeRange = 15f, shotHeight = 10f }), m => { m.range = 80f; m.minRange = 20f; m.chargeTime = 1f; m.aimGuardRollbackSpeed = 2f; m.shotCooldown = 1f; }),
                Weapon<StandardGunView, StandardGunModel>("WE_Knife", 3, 2, Shot<ThrowingKnifeView, ThrowingKnifeModel>("ThrowingKnife", new ThrowingKnifeModel { speed = 3f, lifeTime = 5f, damage = 3f, range = 60f, ownerForwardMultiplier = 1f, returningAcceleration = 0.2f, rotationSpeed = 720f }), m => m.shotCooldown = 1f),
                Weapon<StandardGunView, StandardGunModel>("WE_Accelerator", 2, 3, Shot<AcceleratingShotView, AcceleratingShotModel>("AcceleratingShot", new AcceleratingShotModel { initalSpeed = 0.5f, lifeTime = 2f, damage = 3f, acceleration = 2f, maxspeed = 8f })),
                Weapon<StandardGunView, StandardGunModel>("WE_Attractor", 3, 2, Attractor()),
                Weapon<StandardGunView, StandardGunModel>("WE_Burst", 3, 2, Shot<AutomaticExplodeShotView, AutomaticExplodeShotModel>("BurstShot", new AutomaticExplodeShotModel { speed = 3f, lifeTime = 2f, damage = 3f, aoe = true, aoeRange = 15f, timer = 0.5f })),
                Weapon<StandardGunView, StandardGunModel>("WE_Seeker", 3, 2, Shot<HeatSeekingShotView, HeatSeekingShotModel>("SeekerShot", new HeatSeekingShotModel { speed = 3f, lifeTime = 3f, damage = 4f, seekingRange = 100f, minDistance = 5f })),
                Weapon<StandardGunView, StandardGunModel>("WE_Piercer", 4, 1, Shot<IndestructibleShotView, IndestructibleShotModel>("PiercingShot", new IndestructibleShotModel { speed = 3f, lifeTime = 2f, damage = 2f, inTriggerSpeed = 1f, ticspeed = 0.1f })),
                Weapon<StandardGunView, StandardGunModel>("WE_Mine", 5, 1, Shot<MineShotView, MineShotModel>("Mine", new MineShotModel { speed = 1f, lifeTime = 30f, damage = 10f, aoe = true, aoeRange = 20f, setupTime = 1f })),
                Weapon<StandardGunView, StandardGunModel>("WE_Blob", 3, 2, Shot<ScalingShotView, ScalingShotModel>("BlobShot", new ScalingShotModel { speed = 80f, lifeTime = 1.5f, damage = 4f, endscale = new Vector3(4f, 4f, 4f) })),
                Weapon<StandardGunView, StandardGunModel>("WE_Sway", 2, 4, Shot<SwayShotView, SwayShotModel>("SwayShot", new SwayShotModel { speed = 3f, lifeTime = 2f, damage = 2f, intensity = 3f, frequency = 2f, swayX = true })),
            };
            // The crossbow's visual rides on the gun: its strings and the razor they pull.
            var crossbow = Wire(guns[2].gameObject.AddComponent<CrossBowVisual>());
            Node("Razor", crossbow.RazorHolder);
            // The charge gun's beam, drawn to what it hits.
            Set(guns[0].gameObject.AddComponent<GunLineRenderer>(), "_hitParticle", Node("BeamHit", guns[0], typeof(ParticleSystem)));
            Node("Bounce", guns[7].GetComponent<ThrowerGunView>().shotIndicator.transform, typeof(Animator));
            // What the beams (charge gun, laser) and the enemies' path finding meet: the actors' default layer and the walls.
            mode.AIPathFindingRaycastMask = (1 << 0) | (1 << (int)Evdarel.Tooling.Layer.Wall);
            model.weaponPrefabs = model.weaponPrefabs.Concat(guns).ToArray();
            mode.AdditionlStartingItems.AddRange(engines.Concat(chassis).Concat(guns).Select(t => t.name));
        }

        // A gun of the catalogue firing the given shot (none for a beam): the parts its model names (effects, lines, mounts)
        // and those its view holds are children of the item named after their fields.
        static Transform Weapon<TGun, TModel>(string id, int damage, int cooldown, Transform shot, Action<TModel> set = null) where TGun : Component where TModel : BaseModel, new()
        {
            Transform item = Gun<TGun, TModel>(id, damage, cooldown, set);
            var gun = item.GetComponent<TGun>();
            Parts(typeof(TGun).GetField("Model").GetValue(gun), item);
            ((IWeaponView)gun).ShotPrefab = shot;
            Wire(gun, "shotPrefab");
            return item;
        }

        // The model's empty fields of a part (an effect, a line, a mount) filled with a child named after the field.
        static void Parts(object model, Transform parent)
        {
            foreach (var f in model.GetType().GetFields())
                if (f.GetValue(model) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                {
                    GameObject part = Node(f.Name, parent, f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform) ? Type.EmptyTypes : new[] { f.FieldType });
                    f.SetValue(model, f.FieldType == typeof(GameObject) ? part : f.FieldType == typeof(Transform) ? part.transform : (object)part.GetComponent(f.FieldType));
                }
        }

        // A gun's shot of its kind as the prefab holds it: a trigger sphere on a body, pooled in the level.
        static Transform Shot<TShot, TModel>(string name, TModel model) where TShot : Component where TModel : ShotModel
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 1f;
            typeof(TShot).GetField("Model").SetValue(go.AddComponent<TShot>(), model);
            Parts(model, go.transform);
            Asset(go);
            go.SetActive(true);
            return go.transform;
        }

        // The attractor's ball: shot off with a push, it follows a target near it, merges with its like and shrinks as it hurts.
        static Transform Attractor()
        {
            var model = new AttractorShotModel { speed = 2f, lifeTime = 3f, damage = 2f };
            foreach (var (field, value) in new[] { ("_shootForce", 20f), ("_collisionForce", 5f), ("_maxScale", 4f), ("_scaleLoss", 0.1f), ("_ScaleLossWhenSmall", 0.2f), ("_damageInterval", 0.2f), ("_mergeDamping", 0.5f), ("_findFollowTargetRadius", 40f), ("_attractionStrength", 2f) })
                Set(model, field, value);
            Set(model, "_followSpeedRange", new AttractorShotModel.MinMax { Min = 1f, Max = 3f });
            return Shot<AttractorShotView, AttractorShotModel>("AttractorShot", model);
        }

        // The guns' shots, each in a pool of its own under a broadcaster that moves them in the level.
        static partial void BuildWeapons()
        {
            var shots = new GameObject("CatalogueShots").AddComponent<ShotGameStateBroadcaster>();
            var pooled = UnityEngine.Object.FindObjectsOfType<ShotPoolView>().Select(p => p.Model.PoolPrefab).ToList();
            foreach (Transform item in ItemManagerView.Instance.Model.weaponPrefabs)
                if (item.GetComponent<IWeaponView>()?.ShotPrefab is Transform shot && !pooled.Contains(shot.gameObject))
                {
                    pooled.Add(shot.gameObject);
                    var pool = Node(shot.name + "Pool", shots.transform).AddComponent<ShotPoolView>();
                    pool.Model = new ObjectPoolModel { InitalPoolSize = 6, AllowPoolExpanding = true, PoolPrefab = shot.gameObject };
                }
        }
    }
}
