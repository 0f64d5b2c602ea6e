using System.Collections.Generic;
using System.Linq;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using ActionAI.NCExtended.NCActions.Movement;
using Actors.ActionAI;
using Actors.ActionAI.Core;
using Evdarel;
using Evdarel.Helpers;
using Evdarel.Items;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Object = UnityEngine.Object;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // Creatures of the second layer's south-west (x -220..-120, z -200..-100): the old system's whale and a pirate
    // carrying an oil tank; the snake boss's lair lies apart from them, further east (-60, -220).
    public static partial class Scenes
    {
        static partial void BuildCreatures()
        {
            // The detachable mount holds the tank's part (DET_03), which its type keeps only on a tank mount.
            var mount = (GameObject)typeof(AISettings).GetField("_detachablePerfab", Fields).GetValue(Object.FindObjectOfType<AISettings>());
            var tank = Child("DET_03", mount.transform);
            var shell = tank.AddComponent<SphereCollider>();
            shell.isTrigger = true;
            shell.radius = 1.5f;
            tank.tag = "Detachable";
            tank.AddComponent<OilTank>();
            // The whale's kind turns on the player that provokes it.
            Object.FindObjectOfType<Actors.AI.FractionMatrix>().Grid2D[(int)ActorType.LargeFish].Column[(int)ActorType.Player] = true;

            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 2).transform.Find("Enemies");
            Place(enemies, new Vector3(-200f, 600f, -180f), Whale());
            Place(enemies, new Vector3(-140f, 600f, -120f), TankPirate());
            // The snake boss is a part of its layer, as the level holds it: shown with the layer, and stopped with it when the run ends.
            // Its lair is clear of the whale and the pirate, whose fire and rams would meet a plane circling its tail.
            GameObject snake = Snake();
            snake.SetActive(false);
            Object.Instantiate(snake, new Vector3(-60f, 600f, -220f), Quaternion.identity, enemies.parent).name = snake.name;
        }

        // A pirate with an oil tank on its side, where a harpoon shot past its hull reaches it: torn off by the harpoon, the tank falls loose and bursts on the first
        // thing it meets (a shot, a plane), throwing and hurting what is near.
        static GameObject TankPirate()
        {
            GameObject go = Pirate("EN_TankPirate", Pirate("EN_TankPirateHelper", null).transform);
            Child("DM_ME_TA", go.transform).transform.localPosition = new Vector3(7f, 0f, 0f);
            return go;
        }

        // The old system's whale (persona AI): calm until provoked, then it turns on the nearest attacker with a ram
        // (ahead, far), a sonar (ahead, near) or a jump that stamps down on the layer (at its side). It keeps to its
        // place (no pathfinder). Its hull is a body of its own on a child, whose hits the relay hands to the whale.
        static GameObject Whale()
        {
            var go = new GameObject("EN_Whale");
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 2f;
            body.mass = 20f;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<Animator>();
            var hull = Child("Hull", go.transform);
            hull.AddComponent<Rigidbody>().isKinematic = true;
            hull.AddComponent<SphereCollider>().radius = 6f;
            hull.AddComponent<CollisionRelais>();
            Child("Visibility", go.transform).AddComponent<BroadcastOnVisible>();
            Notifier(go.transform, "EN_Whale");
            var view = go.AddComponent<WhaleAIView>();
            view.Model = new WhaleAIModel
            {
                healthSystem = new HealthSystem { MaxHealth = 150f, Health = 150f }, myType = ActorType.LargeFish, personaType = PersonaTypes.WhalePersona,
                scanRange = 80f, roamingRadius = 20f, aggroRadius = 100f, NoHealthBar = true, worth = 5f,
                TravellingSpeed = 8f, AttackingSpeed = 12f, SpeedDecreasePerHarpoon = 2f, HarpoonableHealth = 40f, JumpMaintainDuration = 1f,
                RotationEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f),
            };
            view.lootManager = new LootManager { dropItems = new Loot[0] };
            Asset(go).SetActive(true);
            return go;
        }
    
        // The snake boss: a head that wanders its lair and a chain of segments, each following the one ahead at its
        // distance. Each segment carries a ring of twelve drones that turns by steps and fires salvos to the side the
        // player is on; only the tail takes hits, and a tail shot off frees two of its drones and hurts the head by its
        // share. The head itself can be hurt once one segment is left; while it lives the layer's portal stays shut.
        static GameObject Snake()
        {
            var root = new GameObject("BOSS_Snake");
            root.SetActive(false);
            var head = Child("SnakeHead", root.transform);
            head.tag = "Enemy";
            var body = head.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            head.AddComponent<Utils.Behaviours.Pausable>();
            head.AddComponent<SphereCollider>().radius = 4f;
            head.AddComponent<AISkyActor>().Model = new AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 4800f }, myType = ActorType.PirateWarmachine, speed = 8f, IsInvulnerable = true, NoHealthBar = true, AdditionalActorInfo = SkyActorModel.AdditionalActorInformation.BOSS2 };
            head.AddComponent<AIAgent>();
            head.AddComponent<Blackboard>();
            head.AddComponent<BaseAIActionAssigner>();
            head.AddComponent<AIPlaneController>().SetConfigData(20f, 5f, 8f, 1f);
            head.AddComponent<AIBlendActionEvaluator>();
            head.AddComponent<BehaviourTreeOwner>().behaviour = Tree(() => new ActionNode(
                new NCWander { WanderAround = new BBParameter<Vector3>(), Distance = 25f, TargetAngle = 20f, ZoneAngle = 45f, ArrivedDistance = 8f }));
            head.AddComponent<BTDecisionMaker>();
            Notifier(head.transform, "BOSS_Snake");
            Child("PortalConnection", head.transform).AddComponent<LineRenderer>();
            var snake = head.AddComponent<SnakeFollowMain>();
            snake.MySegments = new List<SnakeFollowSegment>();
            // Hooked onto it from behind, the player meets the sea mines it drops.
            snake.MineShotPrefab = Object.FindObjectsOfType<ShotPoolView>().Select(p => p.Model.PoolPrefab).First(p => p.GetComponent<MineShotView>() != null);

            // The ring's drones (mounted: a kinematic body, no collider, not paused), freed as the catalogue's drones.
            GameObject drone = Pirate("EN_SnakeDrone", Pirate("EN_SnakeDroneHelper", null).transform, true);
            var easing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Transform ahead = head.transform;
            for (int s = 0; s < 3; s++)
            {
                var segment = Child("SnakeSegment" + s, root.transform);
                segment.transform.localPosition = new Vector3(0f, 0f, -12f * (s + 1));
                segment.AddComponent<Rigidbody>().isKinematic = true;
                segment.AddComponent<SphereCollider>().radius = 4f;
                var part = segment.AddComponent<SnakeFollowSegment>();
                Transform holder = Child("DroneMounts", segment.transform).transform;
                // Two rings of mounts (the holder's first and third children, torn off when the segment becomes the tail) round its hub.
                Transform[] rings = { Child("DroneRing0", holder).transform, Child("Hub", holder).transform, Child("DroneRing1", holder).transform };
                var mounts = new Transform[12];
                for (int m = 0; m < mounts.Length; m++)
                {
                    // Round the segment's axis, every 30 degrees from its right, each facing out.
                    Vector3 outward = Quaternion.Euler(0f, 0f, 30f * m) * Vector3.right;
                    mounts[m] = Child("Mount" + m, rings[m % 2 * 2]).transform;
                    mounts[m].localPosition = outward * 5f;
                    mounts[m].localRotation = Quaternion.LookRotation(outward, Vector3.forward);
                    var mounted = Object.Instantiate(drone, mounts[m]);
                    mounted.transform.localPosition = Vector3.zero;
                    mounted.transform.localRotation = Quaternion.identity;
                    mounted.GetComponent<Rigidbody>().isKinematic = true;
                    mounted.GetComponent<Collider>().enabled = false;
                    mounted.GetComponent<Utils.Behaviours.Pausable>().enabled = false;
                }
                Set(part, "isLast", s == 2);
                Set(part, "droneMountHolder", holder);
                Set(part, "droneMountPoints", mounts);
                Set(part, "droneConfiguration", new GameObject[0]);
                Set(part, "sharkThingy", Child("SharkThingy", segment.transform));
                var weak = Child("WeakPoint", segment.transform).AddComponent<MeshRenderer>();
                weak.material = new Material(Shader.Find("Standard"));
                Set(part, "weakPoint", weak);
                Set(part, "head", snake);
                Set(part, "followTransform", ahead);
                Set(part, "anchorTransform", segment.transform);
                part.MountRotateEasing = part.DroneWeaponToggleEasing = easing;
                snake.MySegments.Add(part);
                ahead = segment.transform;
            }
            Set(snake, "anchorTransform", head.transform);
            Asset(root).SetActive(true);
            return root;
        }
    }
}
