using System.Collections.Generic;
using System.Linq;
using ActionAI.Core.AIControllers;
using Evdarel;
using Evdarel.Items;
using NodeCanvas.Framework;
using UnityEngine;

namespace Start
{
    // The in-game tutorial (Level scene): its tips panel on the game screen, the hangar's tutorial and
    // sandbox launches with the sandbox level, and the tutorial level
    // of layer 1 with the controller, its settings and the goals of each mission; the level's
    // content stays hidden until a tutorial run shows it.
    public static partial class Scenes
    {
        static partial void BuildTutorial()
        {
            var game = Object.FindObjectOfType<GameScreen>(true);
            var screen = Node("TutorialScreen", game.transform).AddComponent<TutorialScreen>();
            screen.TipsPanel = Wire(Node("TipsPanel", screen.transform).AddComponent<TutorialTipsPanel>());
            Wire(screen);
            screen.TipsPanel.Hide();

            // The hangar's explicit tutorial launch, shown where the mode shows it, and the sandbox
            // launch with the sandbox level of layer 1 that it flies.
            var hangar = Object.FindObjectOfType<HangarScreen>(true);
            Node("ButtonStartTutorial", hangar.TutorialLaunchButton, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => hangar.ButtonStartTutorial());
            Buttons(hangar, "ButtonStartSandbox");
            // A level of layer 1 with its fish container and portal.
            Level layerOne(string name)
            {
                var go = new GameObject(name);
                go.transform.position = new Vector3(0f, PlayerSettings.Level_Y_Interval, 0f);
                var made = go.AddComponent<Level>();
                made.FishContainer = Node("Fishes", go.transform).transform;
                Portal(made, new Vector2(-150f, 0f));
                return made;
            }
            layerOne("SandboxLevel1").IsSandboxLevel = true;

            var tutorialLevel = layerOne("TutorialLevel1");
            tutorialLevel.IsTutorialLevel = true;
            GameObject level = tutorialLevel.gameObject;

            var holder = Node("Tutorial", level.transform);
            holder.SetActive(false);
            var controller = holder.AddComponent<TutorialController>();
            TutorialSettings s = controller.settings = new TutorialSettings();
            Transform at(string name, float x, float z) => Placeholder(name, holder.transform, x, z);

            // Two scraps to collect, two golden trees, two arches; the goals of the later missions lie off the plane's path.
            s.tutorialCraftables = new List<TutorialCraftableSettings>
            {
                new TutorialCraftableSettings { craftableID = "CR_Scrap", placeholder = at("Scrap1", 60f, 60f) },
                new TutorialCraftableSettings { craftableID = "CR_Scrap", placeholder = at("Scrap2", -60f, 60f) },
            };
            s.goldenLeaves = new Material(Shader.Find("Standard"));
            s.trees = new List<TutorialGoldenTreeSettings> { Tree(at("Tree1", 120f, 0f)), Tree(at("Tree2", -120f, 0f)) };
            s.gates = new List<GameObject> { at("Gate1", 0f, 150f).gameObject, at("Gate2", 0f, -150f).gameObject };
            s.gates.ForEach(g => g.SetActive(false));
            s.gatePrefab = Archway();

            s.policePlaceholder = at("PolicePlaceholder", 0f, -60f);
            var police = new GameObject("GranariaPolice");
            police.SetActive(false);
            police.AddComponent<Rigidbody>().useGravity = false;
            police.AddComponent<Utils.Behaviours.Pausable>();
            police.AddComponent<Blackboard>().AddVariable("FollowTarget", typeof(Transform));
            police.AddComponent<AIPlaneController>();
            s.policePrefab = Asset(police);

            s.fishes = new List<TutorialFishSettings> { new TutorialFishSettings { prefab = Goal("Fish", true), placeholder = at("Fish1", 80f, -80f) } };
            s.fishToCatchNumber = 1;
            var target = Node("Target1", holder.transform, typeof(BoxCollider)).AddComponent<TutorialTargetController>();
            target.transform.position = new Vector3(-80f, PlayerSettings.Level_Y_Interval, -80f);
            // A board as wide as the drones, deeper than a bullet's step (4 a frame), so a shot through it is not stepped over.
            target.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
            s.targets = new List<TutorialTargetController> { target };
            s.dronePrefab = Goal("TutorialDrone", true);
            s.dronePrefab.AddComponent<TutorialDroneController>();
            s.dronesPlaceholders = new List<GameObject> { at("Drone1", 100f, 100f).gameObject };
            s.portalDronePrefab = Goal("PortalDrone", true);
            s.portalDronePrefab.AddComponent<Blackboard>().AddVariable("Portal", typeof(Transform));
            s.portalDronePrefab.AddComponent<TutorialDroneController>().portalDrone = true;
            s.portalDronesPlaceholders = new List<GameObject> { at("PortalDrone1", -100f, 100f).gameObject };
            s.turretPlaceholder = at("TurretPlaceholder", 150f, -150f);
            s.turretPrefab = TrainerTurret();
            s.shieldsNumber = 1;

            s.missionSettings = System.Enum.GetValues(typeof(TutorialController.TutorialStateEnum)).Cast<TutorialController.TutorialStateEnum>()
                .Where(m => m != TutorialController.TutorialStateEnum.START).Select(m => new MissionSettings
                {
                    mission = m,
                    progressTitle = "LOC_TUTORIAL_" + m + "_PROGRESS",
                    tips = new[]
                    {
                        new TutorialTip { tipWindow = TutorialTip.TipWindow.INSTRUCTOR, tipText = "LOC_TUTORIAL_" + m + "_1" },
                        new TutorialTip { tipWindow = TutorialTip.TipWindow.GAME_MECHANICS, tipText = "LOC_TUTORIAL_" + m + "_2" },
                    },
                    buttonPrefabs = new GameObject[0],
                }).ToList();
        }

        static Transform Placeholder(string name, Transform parent, float x, float z)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, PlayerSettings.Level_Y_Interval, z);
            return go.transform;
        }

        // A goal prefab with its body and collider (a trigger where the plane flies into it).
        static GameObject Goal(string name, bool trigger)
        {
            var go = new GameObject(name, typeof(SphereCollider));
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<SphereCollider>().radius = 5f;
            go.GetComponent<SphereCollider>().isTrigger = trigger;
            return Asset(go);
        }

        // The turret whose shield the harpoon pulls off: its detachable manager mounts the shield and
        // the trainer beside it hears each part that comes off.
        static GameObject TrainerTurret()
        {
            var turret = Goal("TrainerTurret", false);
            // Its body sits inside the shield, which the harpoon meets first.
            turret.GetComponent<SphereCollider>().radius = 2f;
            turret.SetActive(false);
            turret.AddComponent<Actors.ActionAI.AISkyActor>().Model = new Actors.ActionAI.AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 100f }, myType = ActorType.Pirate };
            new GameObject("DM_ME_SH").transform.SetParent(turret.transform, false);
            turret.AddComponent<DetachableManagerComponent>();
            turret.AddComponent<DetachableTrainerController>();
            turret.SetActive(true);
            return turret;
        }

        // A tree whose leaves (material 1) turn golden, with its glow and the trigger the plane flies through.
        static TutorialGoldenTreeSettings Tree(Transform at)
        {
            var tree = Node("Tree", at, typeof(MeshRenderer));
            tree.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            var glow = Node("Glow", at);
            glow.SetActive(false);
            var collider = Node("Crown", at, typeof(BoxCollider));
            collider.GetComponent<BoxCollider>().isTrigger = true;
            collider.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, 20f);
            return new TutorialGoldenTreeSettings { tree = tree, colliders = new[] { collider }, positionInArray = 1, glowEffect = glow };
        }

        // The arch prefab: its passage is the trigger that counts the plane once it has flown through.
        static GameObject Archway()
        {
            var arch = new GameObject("Archway");
            var passage = Node("Passage", arch.transform, typeof(BoxCollider));
            passage.GetComponent<BoxCollider>().isTrigger = true;
            passage.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, 4f);
            var archway = passage.AddComponent<ArchwayCollisionController>();
            archway.gate = arch;
            arch.AddComponent<TutorialGateController>().archwayCollisionController = archway;
            return Asset(arch);
        }
    }
}
