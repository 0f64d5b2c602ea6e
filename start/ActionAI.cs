/*
 * Builds the pirate enemy and wires the level's AI support objects into the scene. Tree and Var
 * describe behaviour trees whose parameters are looked up by name, so every name given to Var must
 * match a variable that Pirate adds to the blackboard. Pirate assembles the body, the AI agent, a
 * sensors child and a weapon child while the object is inactive. Callers can swap in their own
 * movement graph, gun tree or extra setup, which Drone uses to strip the loot. BuildEnemies
 * prepares the shared prefabs, the faction grid, the particle and digit arrays and the pooled shot
 * before it builds the helper pirate and the pirate the spawner places.
 */
using System.Collections.Generic;
using System.Linq;
using ActionAI.Actions.Movement;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using ActionAI.Core.AIMisc;
using ActionAI.NCExtended.NCActions.Movement;
using ActionAI.NCExtended.NCActions.Weapon;
using ActionAI.NCExtended.NCConditions.Filters;
using ActionAI.Sensors;
using Actors.ActionAI;
using Actors.ActionAI.Core;
using Actors.AI;
using Assets.Scripts.Actors.ActionAI.Core.AIMisc;
using Evdarel;
using Evdarel.AI;
using Evdarel.Items;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

namespace Start
{
    // The action AI's scene parts (Level scene): its settings, the help station, the range activator, the faction grid and
    // the pirate prefab that the first level's placeholder spawner puts in the level.
    public static partial class Scenes
    {
        /// <summary>
        /// The build delegate is only stored on the new tree here; it is not invoked.
        /// </summary>
        static BehaviourTree Tree(System.Func<BTNode> build)
        {
            var tree = ScriptableObject.CreateInstance<BehaviourTree>();
            tree.build = build;
            return tree;
        }

        /// <summary>
        /// The parameter carries only a name. For example, Var&lt;Transform&gt;("Target") reads the
        /// "Target" Transform variable added below, and a name with no matching variable finds
        /// nothing to read.
        /// </summary>
        static BBParameter<T> Var<T>(string name) => new BBParameter<T> { name = name };

        // A pirate as its prefab holds it: it finds the nearest enemy, keeps its distance and shoots
        // it with lead from a catalogue gun that its DetachableManager mounts; killed it drops money; hit by the player it turns hostile and calls its helper, where it has one; low on health it dives.
        // move, gun and setup give another enemy its own movement graph (a tree, or a state machine), gun tree and parts.
        static GameObject Pirate(string name, Transform helper, bool drone = false, Graph move = null, System.Func<BTNode> gun = null, System.Action<GameObject> setup = null)
        {
            // Kept inactive from the start so that components added below do not get Awake or
            // OnEnable until every field is filled in; the object is activated only at the end.
            var go = new GameObject(name) { tag = "Enemy" };
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            go.AddComponent<SphereCollider>().radius = 4f;
            go.AddComponent<AISkyActor>().Model = new AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 40f }, myType = ActorType.Pirate, speed = 20f, DiveTransitionDuration = 1f, DeleteAfterDive = true };
            go.AddComponent<AIAgent>();
            go.AddComponent<Utils.Behaviours.Pausable>();
            var bb = go.AddComponent<Blackboard>();
            // These list and Transform names are the ones the trees and sensors below refer to by
            // string.
            foreach (string list in new[] { "Enemies", "Friends", "AttackedBy" }) bb.AddVariable(list, typeof(List<Transform>));
            foreach (string t in new[] { "Target", "FirstPriority", "Requestor" }) bb.AddVariable(t, typeof(Transform));
            go.AddComponent<BaseAIActionAssigner>();
            // The field is typed AIPlaneController, so the drone controller must derive from it to
            // be assigned here.
            AIPlaneController plane = drone ? go.AddComponent<AIDroneController>() : go.AddComponent<AIPlaneController>();
            plane.SetConfigData(120f, 1f, 3f, 1f);
            go.AddComponent<AIBlendActionEvaluator>();
            // move must be null, an FSM or a BehaviourTree. An FSM goes to an FSMOwner with an FSM
            // decision maker; anything else is cast to BehaviourTree, and any other Graph type
            // throws at that cast.
            if (move is NodeCanvas.StateMachines.FSM fsm)
            {
                go.AddComponent<NodeCanvas.StateMachines.FSMOwner>().behaviour = fsm;
                go.AddComponent<FSMDecisionMaker>();
            }
            else
            {
                // Default movement: the Sequencer first fills Target with the nearest entry of
                // Enemies; only if that succeeds does it keep a distance of 40 with a threshold of
                // 10 while turning towards Target.
                go.AddComponent<BehaviourTreeOwner>().behaviour = (BehaviourTree)move ?? Tree(() => new Sequencer(
                    new ConditionNode(new NCFindNearest { Target = Var<Transform>("Target"), Actors = Var<List<Transform>>("Enemies") }),
                    new ActionNode(new NCKeepDistance { RotateTowards = Var<Transform>("Target"), KeepDistance = 40f, DistanceThreshold = 10f })));
                go.AddComponent<BTDecisionMaker>();
            }
            go.AddComponent<ScriptDecisionMaker>();
            new GameObject("Bounds").AddComponent<BoundsDetection>().transform.SetParent(go.transform, false);
            // Three money drops with a loot rarity of 100; lootID is left empty for money.
            Set(go.AddComponent<LootManagerComponent>(), "_dropItems", new[] { new Loot { lootType = Loot.LootType.MONEY, lootRarity = 100, numberDroped = 3, lootID = "" } });
            go.AddComponent<DiveBelowHealth>();
            // Without a helper no HelpRequesterHitCount is added at all. With one, that requester
            // holds the single helper and a hit count of 2.
            if (helper != null)
            {
                var requester = go.AddComponent<HelpRequesterHitCount>();
                Set(requester, "_helpers", new[] { helper });
                Set(requester, "_hitsToHelp", 2);
            }

            var sensors = new GameObject("Sensors");
            sensors.transform.SetParent(go.transform, false);
            var sky = sensors.AddComponent<SkyActorSensor>();
            Set(sky, "_enemies", "Enemies");
            Set(sky, "_friends", "Friends");
            // The AttackedBy list filled here is the blackboard list added above; the weapon's
            // Friends name must match it in the same way.
            Set(sensors.AddComponent<AttackedBySensor>(), "_memoryHitLast", "AttackedBy");
            var help = sensors.AddComponent<HelperSensor>();
            Set(help, "_firstPriority", "FirstPriority");
            Set(help, "_requestor", "Requestor");
            sensors.AddComponent<HostileAfterAttack>();

            var weapon = new GameObject("Weapon");
            weapon.transform.SetParent(go.transform, false);
            var aim = weapon.AddComponent<AIWeaponController>();
            Set(aim, "_friends", "Friends");
            aim.SetUpConfig(360f, 4f, 10f, 50f, 50f);
            // The weapon child has its own evaluator, set to the Fire action type, so firing is
            // decided apart from the movement evaluator on the root.
            Set(weapon.AddComponent<AIBlendActionEvaluator>(), "_aiEvaluatorType", AIActionType.Fire);
            // With no gun tree given, the weapon fires at Target with full prediction and no
            // spread.
            weapon.AddComponent<BehaviourTreeOwner>().behaviour = Tree(gun ?? (() => new ActionNode(
                new NCShoot { Target = Var<Transform>("Target"), PredictionStrength = 1f, SpreadAngle = 0f })));
            weapon.AddComponent<BTDecisionMaker>();
            // The weapon mount sits on the nose, its hook reaching out beyond the hull.
            new GameObject("SHORT_DM_ME").transform.SetParent(weapon.transform, false);
            // Find looks the mount up by the name just given to it, so the two strings must stay
            // equal.
            weapon.transform.Find("SHORT_DM_ME").localPosition = new Vector3(0f, 0f, 6f);
            weapon.AddComponent<DetachableWeapon>();
            // A flamethrower sets the pirate alight; its model sways as it turns.
            go.AddComponent<Burnable>();
            var swayer = new GameObject("Swayer").AddComponent<Actors.PlaneLogic.PlaneSwayer>();
            swayer.transform.SetParent(go.transform, false);
            Set(swayer, "_shipModelSwayer", Node("ShipModelSwayer", swayer.transform).transform);
            go.AddComponent<DetachableManagerComponent>().weaponID = "WE_MachineGun";
            // setup runs while the object is still inactive, so removed or changed components
            // never wake with the default values.
            setup?.Invoke(go);
            Asset(go).SetActive(true);
            return go;
        }

        // The run's and the co-op waves' drone: the pirate flown by a drone's controller, which faces apart from where it moves; it carries no loot.
        static GameObject Drone(string name) => Pirate(name, null, true, setup: go => Object.DestroyImmediate(go.GetComponent<LootManagerComponent>()));

        // The guns' pooled shot (the pirates' guns come from the catalogue, whose guns hold none yet).
        static Transform GunShot()
        {
            // The shot prefab has a trigger collider and no gravity; its model gives speed 2,
            // lifetime 1.5 and damage 1.
            var bullet = new GameObject("Shot");
            bullet.AddComponent<Rigidbody>().useGravity = false;
            bullet.AddComponent<SphereCollider>().isTrigger = true;
            bullet.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 2f, lifeTime = 1.5f, damage = 1f };
            bullet.AddComponent<Utils.Behaviours.Pausable>();
            Asset(bullet);
            var pool = new GameObject("ShotPool").AddComponent<ShotPoolView>();
            // The pool starts with 8 shots cloned from this prefab and sits under the object
            // carrying the ShotGameStateBroadcaster.
            pool.Model = new ObjectPoolModel { InitalPoolSize = 8, PoolPrefab = bullet };
            pool.transform.SetParent(new GameObject("Shots").AddComponent<ShotGameStateBroadcaster>().transform);
            return bullet.transform;
        }

        static partial void BuildEnemies()
        {
            // The detachable mount is built inactive, activated once the WeaponParent child
            // exists, and then handed to AISettings as its prefab.
            var mount = new GameObject("Detachable");
            mount.SetActive(false);
            mount.AddComponent<Rigidbody>().isKinematic = true;
            mount.AddComponent<Detachable>();
            new GameObject("WeaponParent").transform.SetParent(mount.transform, false);
            Asset(mount).SetActive(true);
            Set(new GameObject("AISettings").AddComponent<AISettings>(), "_detachablePerfab", mount);
            var station = new GameObject("HelpStation");
            station.SetActive(false);
            // The station gets an empty per-type limit array and a spawn interval of 1 while
            // inactive, and is activated only after its Model is set.
            station.AddComponent<HelpStationView>().Model = new HelpStationModel { MaxActorsPerType = new HelpStationModel.ActorTypeCount[0], SpawnInterval = 1f };
            station.SetActive(true);
            new GameObject("AIRangeActivator").AddComponent<AIRangeActivator>();
            // FindObjectOfType needs a FractionMatrix already in the scene, and Init must run
            // before its grids are written.
            var matrix = Object.FindObjectOfType<FractionMatrix>();
            matrix.Init();
            foreach (var t in new[] { ActorType.Pirate, ActorType.PirateWarmachine })
            {
                // Hostility is set both ways. For t = Pirate this sets Grid2D[Pirate][Player] and
                // Grid2D[Player][Pirate]; the friendship line marks both pirate types as friends
                // of t.
                matrix.Grid2D[(int)t].Column[(int)ActorType.Player] = matrix.Grid2D[(int)ActorType.Player].Column[(int)t] = true;
                matrix.FriendshipGrid2D[(int)t].Column[(int)ActorType.Pirate] = matrix.FriendshipGrid2D[(int)t].Column[(int)ActorType.PirateWarmachine] = true;
            }

            var particles = Object.FindObjectOfType<ParticleSpawner>();
            int count = System.Enum.GetValues(typeof(ParticleSpawner.ParticleType)).Length;
            // Pads allParticles to one entry per ParticleType. Existing entries keep their index,
            // and missing ones get a new object named after the enum value. For example, 3 entries
            // against 5 types keep indices 0 to 2 and create 4 and 5's names at indices 3 and 4; a
            // null array creates all of them.
            if ((particles.allParticles?.Length ?? 0) < count)
                particles.allParticles = new GameObject[count].Select((p, i) => particles.allParticles?.ElementAtOrDefault(i) ?? Asset(new GameObject(((ParticleSpawner.ParticleType)i).ToString()))).ToArray();

            var numbers = Object.FindObjectOfType<DamageNumberParticles>();
            // Reads the field ps through reflection. A null array gives null, which is not 10, so
            // it is rebuilt as well; the rebuild makes ten children, Digit0 to Digit9, each with a
            // ParticleSystem.
            if (((ParticleSystem[])typeof(DamageNumberParticles).GetField("ps", Fields).GetValue(numbers))?.Length != 10)
                Set(numbers, "ps", Enumerable.Range(0, 10).Select(i => Node("Digit" + i, numbers.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());
            Transform shot = GunShot();
            // The one pooled shot is given only to catalogue guns that have no shot prefab yet;
            // guns that already have one keep it.
            foreach (Transform item in ItemManagerView.Instance.Model.weaponPrefabs)
                if (item.GetComponent<IWeaponView>() is IWeaponView gun && gun.ShotPrefab == null) gun.ShotPrefab = shot;
            // The helper is built first, with no helper of its own, so that it can be passed to
            // the spawned pirate.
            Transform helper = Pirate("EN_PirateHelper", null).transform;
            var spawner = new GameObject("PirateSpawner");
            spawner.SetActive(false);
            // The level root found by prefix plus 1 must exist, or .transform throws. Its Enemies
            // child is deactivated here and is not reactivated in this method.
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            enemies.gameObject.SetActive(false);
            spawner.transform.SetParent(enemies, false);
            spawner.transform.position = new Vector3(-70f, 300f, 60f);
            spawner.AddComponent<PlaceHolderSpawner>().prefab = Aces(Pirate("EN_Pirate", helper)).transform;
            spawner.SetActive(true);
        }
    }
}
