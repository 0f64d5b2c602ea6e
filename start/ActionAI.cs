using System.Collections.Generic;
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
    // The action AI's scene parts (Level scene): its settings, the help station, the faction grid and
    // the pirate prefab that the first level's placeholder spawner puts in the level.
    public static partial class Scenes
    {
        static void Set(object o, string field, object value) => o.GetType().GetField(field, Fields).SetValue(o, value);

        static void SetIn<T>(object o, string field, object value) => typeof(T).GetField(field, Fields).SetValue(o, value);

        static BehaviourTree Tree(System.Func<BTNode> build)
        {
            var tree = ScriptableObject.CreateInstance<BehaviourTree>();
            tree.build = build;
            return tree;
        }

        static BBParameter<T> Var<T>(string name) => new BBParameter<T> { name = name };

        // A pirate as its prefab holds it: it finds the nearest enemy, keeps its distance and shoots
        // it with lead; hit by the player it turns hostile and calls a helper; low on health it dives.
        static GameObject Pirate(string name, Transform helper, Transform shot)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            go.AddComponent<SphereCollider>().radius = 4f;
            go.AddComponent<AISkyActor>().Model = new AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 100f }, myType = ActorType.Pirate, speed = 20f, DiveTransitionDuration = 1f, DeleteAfterDive = true };
            go.AddComponent<AIAgent>();
            var bb = go.AddComponent<Blackboard>();
            foreach (string list in new[] { "Enemies", "Friends", "AttackedBy" }) bb.AddVariable(list, typeof(List<Transform>));
            foreach (string t in new[] { "Target", "FirstPriority", "Requestor" }) bb.AddVariable(t, typeof(Transform));
            go.AddComponent<BaseAIActionAssigner>();
            var plane = go.AddComponent<AIPlaneController>();
            plane.SetConfigData(120f, 1f, 3f, 1f);
            go.AddComponent<AIBlendActionEvaluator>();
            go.AddComponent<BehaviourTreeOwner>().behaviour = Tree(() => new Sequencer(
                new ConditionNode(new NCFindNearest { Target = Var<Transform>("Target"), Actors = Var<List<Transform>>("Enemies") }),
                new ActionNode(new NCKeepDistance { RotateTowards = Var<Transform>("Target"), KeepDistance = 40f, DistanceThreshold = 10f })));
            go.AddComponent<BTDecisionMaker>();
            go.AddComponent<LootManagerComponent>();
            go.AddComponent<DiveBelowHealth>();
            var requester = go.AddComponent<HelpRequesterHitCount>();
            Set(requester, "_helpers", helper == null ? new Transform[0] : new[] { helper });
            Set(requester, "_hitsToHelp", 2);

            var sensors = new GameObject("Sensors");
            sensors.transform.SetParent(go.transform, false);
            var sky = sensors.AddComponent<SkyActorSensor>();
            Set(sky, "_enemies", "Enemies");
            Set(sky, "_friends", "Friends");
            Set(sensors.AddComponent<AttackedBySensor>(), "_memoryHitLast", "AttackedBy");
            var help = sensors.AddComponent<HelperSensor>();
            Set(help, "_firstPriority", "FirstPriority");
            Set(help, "_requestor", "Requestor");
            sensors.AddComponent<HostileAfterAttack>();

            var weapon = new GameObject("Weapon");
            weapon.transform.SetParent(go.transform, false);
            Set(weapon.AddComponent<AIWeaponController>(), "_friends", "Friends");
            SetIn<AIActionEvaluator>(weapon.AddComponent<AIBlendActionEvaluator>(), "_aiEvaluatorType", AIActionType.Fire);
            weapon.AddComponent<BehaviourTreeOwner>().behaviour = Tree(() => new ActionNode(
                new NCShoot { Target = Var<Transform>("Target"), PredictionStrength = 1f, SpreadAngle = 30f }));
            weapon.AddComponent<BTDecisionMaker>();
            var gun = new GameObject("Gun").AddComponent<MachineGunView>();
            gun.transform.SetParent(weapon.transform, false);
            gun.Model = new MachineGunModel { shotCooldown = 0.5f, shotsPerSalve = 1, interval = 0.1f };
            gun.shotPrefab = shot;
            Asset(go).SetActive(true);
            return go;
        }

        static Transform EnemyShot()
        {
            var bullet = new GameObject("EnemyShot");
            bullet.AddComponent<Rigidbody>().useGravity = false;
            bullet.AddComponent<SphereCollider>().isTrigger = true;
            bullet.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 2f, lifeTime = 1.5f, damage = 5f };
            Asset(bullet);
            var pool = new GameObject("EnemyShotPool").AddComponent<ShotPoolView>();
            pool.Model = new ObjectPoolModel { InitalPoolSize = 8, PoolPrefab = bullet };
            pool.transform.SetParent(new GameObject("EnemyShots").AddComponent<ShotGameStateBroadcaster>().transform);
            return bullet.transform;
        }

        static partial void BuildEnemies()
        {
            new GameObject("AISettings").AddComponent<AISettings>();
            var station = new GameObject("HelpStation");
            station.SetActive(false);
            station.AddComponent<HelpStationView>().Model = new HelpStationModel { MaxActorsPerType = new HelpStationModel.ActorTypeCount[0], SpawnInterval = 1f };
            station.SetActive(true);
            var matrix = Object.FindObjectOfType<FractionMatrix>();
            matrix.Init();
            foreach (var t in new[] { ActorType.Pirate, ActorType.PirateWarmachine })
            {
                matrix.Grid2D[(int)t].Column[(int)ActorType.Player] = matrix.Grid2D[(int)ActorType.Player].Column[(int)t] = true;
                matrix.FriendshipGrid2D[(int)t].Column[(int)ActorType.Pirate] = matrix.FriendshipGrid2D[(int)t].Column[(int)ActorType.PirateWarmachine] = true;
            }

            Transform shot = EnemyShot();
            Transform helper = Pirate("EN_PirateHelper", null, shot).transform;
            var spawner = new GameObject("PirateSpawner");
            spawner.SetActive(false);
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            enemies.gameObject.SetActive(false);
            spawner.transform.SetParent(enemies, false);
            spawner.transform.position = new Vector3(0f, 300f, 80f);
            spawner.AddComponent<PlaceHolderSpawner>().prefab = Pirate("EN_Pirate", helper, shot).transform;
            spawner.SetActive(true);
        }
    }
}
