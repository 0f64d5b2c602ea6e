using System;
using Evdarel;
using Evdarel.Items;
using Evdarel.SniperAI;
using UnityEngine;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // The persona enemies (Level scene): prefabs of the older AI kinds, each placed by a
    // PlaceHolderSpawner under a level's "Enemies" child, as the level's spawners would.
    public static partial class Scenes
    {
        static partial void BuildBosses()
        {
            // Aces roll on layer 1, where the enemies with ace variants stand (layer 2's bosses and whale have none, and a roll
            // there would only spend the cap): a red ace rarely and once, a black one twice as often and twice at most.
            if (AceManager.instance == null) new GameObject("AceManager").AddComponent<AceManager>().SpawnOnLayers = new()
            {
                new AceSpawnSettings { Layer = 1, RedSpawnProbability = 5, MaxRedAces = 1, BlackSpawnProbability = 10, MaxBlackAces = 2 },
            };
            var spawner = UnityEngine.Object.FindObjectOfType<ParticleSpawner>();
            if (spawner.allParticles == null || spawner.allParticles.Length == 0)
                spawner.allParticles = Array.ConvertAll(Enum.GetNames(typeof(ParticleSpawner.ParticleType)), n => Asset(new GameObject(n)));
            Factions(UnityEngine.Object.FindObjectOfType<Actors.AI.FractionMatrix>());
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            enemies.gameObject.SetActive(false);
            Place(enemies, new Vector3(0f, 300f, -150f), Aces(Enemy<SniperAIView, SniperAIModel>("EN_Sniper", PersonaTypes.AggresivePlanePersona, true, m => m.scanRange = 200f)));
            GameObject fisher = Enemy<FisherAIView, FisherAIModel>("EN_Fisher", PersonaTypes.FisherPlanePersona, false, m =>
            {
                m.myType = ActorType.Fisher;
                m.MaxFishCatchCount = 3;
                m.FishScanRange = 60f;
                m.DiveTransitionDuration = 1f;
                m.DeleteAfterDive = true;
            });
            var harpoon = UnityEngine.Object.Instantiate(ItemManagerView.Instance.Model.harpoonPrefab, fisher.transform).GetComponent<HarpoonGunView>();
            // Its rope reels a catch in nearer than the plane's, to within the fisher's collect distance.
            harpoon.harpoonManagerPrefab = Asset(UnityEngine.Object.Instantiate(harpoon.harpoonManagerPrefab.gameObject)).transform;
            harpoon.harpoonManagerPrefab.GetComponent<ConstrainedRope>().MinJointLength = 2f;
            Place(enemies, new Vector3(-10f, 300f, 40f), Aces(fisher));
            // A fortune hunter after drops alone, with room for three.
            Place(enemies, new Vector3(-60f, 300f, 150f), Aces(Enemy<FortuneHunterAIView, FortuneHunterAIModel>("EN_FortuneHunter", PersonaTypes.NeutralPlanePersona, false, m =>
            {
                m.myType = ActorType.FortuneHunter;
                m.CollectLoot = new[] { Loot.LootType.MONEY, Loot.LootType.HEALTH };
                m.CollectProbability = 100;
                m.RushProbability = 0;
                m.MaxItemsHolding = 3;
                m.DropCarriedLoot = true;
                m.DiveTransitionDuration = 1f;
                m.DeleteAfterDive = true;
            })));
            var kinds = new[]
            {
                Enemy<Evdarel.RusherAI.RusherAIView, Evdarel.RusherAI.RusherAIModel>("EN_Rusher", PersonaTypes.KamikazePlanePersona, false),
                Enemy<RiskTakerAIView, RiskTakerAIModel>("EN_RiskTaker", PersonaTypes.AggresivePlanePersona, true),
                Enemy<FlankingPlaneAIView, FlankingPlaneAIModel>("EN_Flanking", PersonaTypes.AggresivePlanePersona, true),
                Enemy<Evdarel.AvoiderAI.AvoiderAIView, Evdarel.AvoiderAI.AvoiderAIModel>("EN_Avoider", PersonaTypes.DefensivePlanePersona, true),
                Enemy<TurretAIView, TurretAIModel>("EN_Turret", PersonaTypes.TurretPersona, true),
                Enemy<DroneAIView, DroneAIModel>("EN_Drone", PersonaTypes.DronePersona, true),
                Enemy<ScoutTowerAIView, ScoutTowerAIModel>("EN_ScoutTower", PersonaTypes.ScoutPersona, false),
            };
            kinds[4].GetComponent<Rigidbody>().isKinematic = true;
            var regenerate = new GameObject("Regenerate", typeof(ParticleSystem));
            regenerate.transform.SetParent(kinds[6].transform, false);
            kinds[6].GetComponent<ScoutTowerAIView>().Model.RegenerateParticleSystem = regenerate.GetComponent<ParticleSystem>();
            for (int i = 0; i < kinds.Length; i++)
                Place(enemies, Quaternion.Euler(0f, 45f * i + 20f, 0f) * Vector3.forward * 120f + Vector3.up * 300f, Aces(kinds[i]));
            GameObject flocker = Flocker(enemies);
            for (int i = 0; i < 5; i++) Place(enemies, new Vector3(-100f + 6f * i, 300f, 6f * (i % 2)), flocker, false);
        }

        // Who may attack whom: the player and the hostile kinds fight each other, fishers hunt fish.
        static void Factions(Actors.AI.FractionMatrix matrix)
        {
            if (matrix.Grid2D != null && matrix.Grid2D.Length > 0) return;
            matrix.Init();
            foreach (ActorType foe in new[] { ActorType.Pirate, ActorType.PirateWarmachine, ActorType.SecurityDrone, ActorType.SecurityEnforcer, ActorType.GranariaPolice, ActorType.FortuneHunter })
                matrix.Grid2D[(int)foe].Column[(int)ActorType.Player] = matrix.Grid2D[(int)ActorType.Player].Column[(int)foe] = true;
            foreach (ActorType fish in new[] { ActorType.SmallFish, ActorType.MediumFish, ActorType.LargeFish })
                matrix.Grid2D[(int)ActorType.Fisher].Column[(int)fish] = matrix.Grid2D[(int)ActorType.Player].Column[(int)fish] = true;
        }

        // A flocking bird kept near its level's origin.
        static GameObject Flocker(Transform origin)
        {
            var go = new GameObject("EN_Flocker");
            go.SetActive(false);
            go.AddComponent<SphereCollider>().radius = 1f;
            go.AddComponent<AIFlockingView>().Model = new AIFlockingModel
            {
                origin = origin, minBoidsBeforeReturning = 2, scanRange = 40f, initCollectRange = 60f, tickInterval = 0.2f, maxDistToOrigin = 200f,
                minMaxSpeed = new Vector2(8f, 12f), overflowMinMaxSpeed = new Vector2(8f, 20f), rndRotSpeed = 0.2f, rndRot = new Vector2(0f, 360f),
                rndRotChangeInterval = new Vector2(2f, 4f), rndSpeedChange = 1f, rndSpeedChangeInterval = new Vector2(1f, 2f), avoidingTickInterval = 0.2f,
                startRotDeg = -30f, rayCount = 6, rayLength = 10f, avoidanceRotDegStep = 20f, avoidanceRotMultiplier = 2f, type = 1, rotationF = 2f,
                cohesionF = 0.05f, seperationF = 0.1f, alignmentF = 0.5f,
            };
            Asset(go);
            go.SetActive(true);
            return go;
        }

        // The red and black aces that a spawner may put in the prefab's place, each a copy of it decorated as an ace:
        // a plane's model names them, any other enemy an AceReferences.
        static GameObject Aces(GameObject prefab)
        {
            GameObject red = Ace(prefab, "RedAce"), black = Ace(prefab, "BlackAce");
            object holder = prefab.GetComponent<IPlaneAIView>() is Component view ? view.GetType().GetField("Model").GetValue(view) : prefab.AddComponent<Actors.AI.AceReferences>();
            Set(holder, holder is PlaneAIModel ? "RedAce" : "_redAce", red);
            Set(holder, holder is PlaneAIModel ? "BlackAce" : "_blackAce", black);
            return prefab;
        }

        static GameObject Ace(GameObject prefab, string suit)
        {
            prefab.SetActive(false);
            GameObject ace = UnityEngine.Object.Instantiate(prefab);
            prefab.SetActive(true);
            ace.name = prefab.name + "_" + suit;
            new GameObject(suit + "Decor").transform.SetParent(ace.transform, false);
            Asset(ace).SetActive(true);
            return ace;
        }

        // A spawner not kept spawns once: each enabling of the level spawns anew, and what no layer
        // change removes (a flock, a trader) would pile up over the runs.
        static void Place(Transform parent, Vector3 at, GameObject prefab, bool keep = true) => Place<PlaceHolderSpawner>(parent, at, prefab, keep);

        static void Place<T>(Transform parent, Vector3 at, GameObject prefab, bool keep = true) where T : PlaceHolderSpawner
        {
            var spawner = new GameObject(typeof(T).Name + "_" + prefab.name);
            spawner.SetActive(false);
            spawner.transform.SetParent(parent, false);
            spawner.transform.position = at;
            T spawn = spawner.AddComponent<T>();
            spawn.prefab = prefab.transform;
            spawn.KeepSpawner = keep;
            spawner.SetActive(true);
        }

        static Transform enemyShot;

        // The enemies' gun: a machine gun whose shots come from a pool, as the level's shot pools give them.
        static void EnemyGun(Transform parent)
        {
            if (enemyShot == null)
            {
                var bullet = new GameObject("EnemyShot") { tag = "Shot" };
                bullet.AddComponent<Rigidbody>().useGravity = false;
                bullet.AddComponent<Utils.Behaviours.Pausable>();
                bullet.AddComponent<SphereCollider>().isTrigger = true;
                bullet.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 3f, lifeTime = 2f, damage = 5f };
                enemyShot = Asset(bullet).transform;
                var pool = new GameObject("EnemyShotPool").AddComponent<ShotPoolView>();
                pool.Model = new ObjectPoolModel { InitalPoolSize = 10, PoolPrefab = bullet };
                pool.transform.SetParent(new GameObject("EnemyShots").AddComponent<ShotGameStateBroadcaster>().transform);
            }
            var gun = new GameObject("Gun").AddComponent<MachineGunView>();
            gun.Model = new MachineGunModel { shotCooldown = 1f, shotsPerSalve = 1, interval = 0.1f };
            gun.shotPrefab = enemyShot;
            gun.transform.SetParent(parent, false);
        }

        // A persona enemy: body, raycast pathfinder, the view with its model, optionally a gun.
        static GameObject Enemy<TView, TModel>(string id, PersonaTypes persona, bool armed, Action<TModel> set = null)
            where TView : Component where TModel : AIModel, new()
        {
            var go = new GameObject(id);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            // The pathfinder pushes with the speed each physics step: the drag holds the body at that speed.
            body.drag = 1f;
            // It flies level on its layer, as the sky actors' bodies are reset to, after any fly-in from above or below.
            body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<SphereCollider>().radius = 3f;
            go.AddComponent<AIRaycastPathfindingView>().Model = new AIRaycastPathfindingModel();
            var model = new TModel
            {
                healthSystem = new HealthSystem { MaxHealth = 100f, Health = 100f }, myType = ActorType.Pirate, speed = 20f, personaType = persona,
                scanRange = 80f, roamingRadius = 40f, aggroRadius = 150f, NoHealthBar = true,
            };
            set?.Invoke(model);
            var view = go.AddComponent<TView>();
            typeof(TView).GetField("Model").SetValue(view, model);
            typeof(TView).GetField("detachableManager")?.SetValue(view, new DetachableManager());
            typeof(TView).GetField("lootManager")?.SetValue(view, EnemyLoot(id));
            if (armed) EnemyGun(go.transform);
            EngineHost.MakeAsset(go);
            go.SetActive(true);
            return go;
        }
    }
}
