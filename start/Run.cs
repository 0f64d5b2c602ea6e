using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Items;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The run's scene parts: the workshop, hangar, game and pause screens (Menus scene) and the
    // level world with the player's plane prefab (Level scene).
    public static partial class Scenes
    {
        static partial void BuildRunScreens()
        {
            var workshop = BackTo(Screen("WorkshopCanvas", GameModel.State.WORKSHOP), GameModel.State.MAIN_MENU);
            Buttons(Wire(Sub<WorkshopScreen>(workshop)), "ButtonStartHangar", "ButtonStartWorkbench", "ButtonStartShop", "ButtonBack");

            var hangarCanvas = BackTo(Screen("HangarCanvas", GameModel.State.CUSTOMISATION), GameModel.State.WORKSHOP);
            var hangar = Node("HangarScreen", hangarCanvas.transform.GetChild(0).GetChild(0)).AddComponent<HangarScreen>();
            foreach (var f in typeof(HangarScreen).GetFields())
                if (f.FieldType == typeof(LocalizerView)) f.SetValue(hangar, Localized(f.Name, hangar.transform));
            hangar.iconPrefab = Asset(Node("Icon", null, typeof(Image))).GetComponent<RectTransform>();
            Wire(hangar);
            Buttons(hangar, "ButtonStartLevel", "ButtonStartWorkshop");
            hangarCanvas.transform.GetChild(0).gameObject.SetActive(false);
            var mount = new GameObject("PlaneMount_Base");
            mount.SetActive(false);
            Node("GRA-CON", mount.transform);
            mount.AddComponent<DummySkyActor>();
            var preview = mount.AddComponent<PlaneCustomizationManager>();
            preview.turretPrefab = Turret();
            // The hangar's plane only shows its parts: its guns are stripped of their function.
            preview.VisualsOnly = true;
            mount.SetActive(true);

            var game = Screen("GameCanvas", GameModel.State.LEVEL, GameModel.State.LEVEL_RISE, GameModel.State.DIVE, GameModel.State.MICROMISSIONS_SCREEN);
            var gameScreen = Sub<GameScreen>(game);
            // The HUD: money texts on the panels that ShowMoney/HideMoney toggle, the weapon icon under its slot.
            gameScreen.moneyText = Node("moneyText", Node("MoneyPanel", gameScreen.transform).transform, typeof(Text)).GetComponent<Text>();
            gameScreen.moneyTextCoop = Node("moneyTextCoop", Node("MoneyPanelCoop", gameScreen.transform).transform, typeof(Text)).GetComponent<Text>();
            gameScreen.weaponObjects = new[] { Node("Weapon", gameScreen.transform) };
            Node("Icon", gameScreen.weaponObjects[0].transform, typeof(Image));
            gameScreen.weaponAlternateObjects = gameScreen.harpoonObjects = new GameObject[0];
            Wire(gameScreen);
            // The boss bar's stage marker, which the bar copies for each stage.
            foreach (RectTransform panel in new[] { gameScreen.BossHealthStagesPanel, gameScreen.BossHealthStagesPanelCoop }) Node("StageMarker", panel);
            Node("AUTOGEN_HingeCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            Node("AUTOGEN_FixedCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            gameScreen.gameObject.SetActive(false);

            LaunchAnimation(mount);

            // The damage numbers' particle systems, one a digit.
            var numbers = Object.FindObjectOfType<DamageNumberParticles>();
            typeof(DamageNumberParticles).GetField("ps", Fields).SetValue(numbers, Enumerable.Range(0, 10).Select(i => Node("Digit" + i, numbers.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());

            new GameObject("GamePauser").AddComponent<GamePauser>();
            var pause = Screen("PauseCanvas", GameModel.State.PAUSE);
            var pauseScreen = Wire(Sub<PauseScreen>(pause));
            Buttons(pauseScreen, "ButtonStartLevel", "ButtonShowOptions", "ButtonStartMainMenu");
            pauseScreen.gameObject.SetActive(false);
        }

        // The launch from the hangar: its clip sets the bridge's running flag while it plays and
        // finished at its end, as the scene's animation would.
        static void LaunchAnimation(GameObject planeRotator)
        {
            const float seconds = 3f;
            var go = new GameObject("LaunchAnimationManager");
            go.SetActive(false);
            var launch = go.AddComponent<LaunchAnimationManager>();
            launch.startAnim = go.AddComponent<Animation>();
            launch.startAnim.clip = new AnimationClip { name = "Launch", length = seconds };
            launch.startAnim.clip.SetCurve("", typeof(LaunchAnimatorBridge), "running", AnimationCurve.Linear(0f, 1f, seconds, 1f));
            launch.startAnim.clip.SetCurve("", typeof(LaunchAnimatorBridge), "finished", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(seconds - 0.01f, 0f), new Keyframe(seconds, 1f)));
            launch.startAnimCoop = Node("CoopLaunch", go.transform, typeof(Animation)).GetComponent<Animation>();
            launch.startAnimCoop.clip = new AnimationClip { name = "LaunchCoop", length = seconds };
            launch.PlaneRotator = planeRotator;
            launch.Duration = 1f;
            launch.DoorEasing = launch.RotatorEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Wire(launch);
            go.AddComponent<LaunchAnimatorBridge>().myLaunch = launch;
            // Held still while a story shows over the launch, as the scene's launch holds a Pausable.
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.SetActive(true);
        }

        static Transform Turret()
        {
            var turret = new GameObject("Turret");
            Node("WE_TU_ME", turret.transform);
            return Asset(turret).transform;
        }

        // The player's plane prefab (ItemManagerModel.Player): its parts are mounted from the
        // game status by PlaneCustomizationManager.
        static GameObject PlayerPlane()
        {
            var plane = new GameObject("Player") { tag = "Player" };
            plane.SetActive(false);
            var body = plane.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            // It flies level on its layer, as the sky actors' bodies are reset to; the dive frees it.
            body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            plane.AddComponent<SphereCollider>().radius = 5f;
            plane.AddComponent<Utils.Behaviours.Pausable>();
            plane.AddComponent<PlaneCustomizationManager>().turretPrefab = Turret();
            var movement = plane.AddComponent<MovementView>();
            movement.Model = new MovementModel();
            movement.shipModelTurner = Node("ShipModelTurner", plane.transform);
            movement.shipModelSwayer = Node("ShipModelSwayer", movement.shipModelTurner.transform);
            Node("GRA-CON", movement.shipModelSwayer.transform);
            var view = plane.AddComponent<PlayerView>();
            // The speed the boost winds back to (cached before the engine sets its own): the ability engines' 310.
            view.Model = new PlayerModel { healthSystem = new HealthSystem(), speed = 310f, CanUsePortal = true, myType = ActorType.Player };
            view.shipModel = movement.shipModelTurner.transform;
            view.Model.TutorialInfoSprite = Node("TutorialInfo", plane.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            Asset(plane);
            plane.SetActive(true);
            return plane;
        }

        static partial void BuildRunWorld()
        {
            ItemManagerView.Instance.Model.Player = PlayerPlane();
            var circle = new GameObject("UIHealthCircle").AddComponent<UIHealthCircleFollower>();
            circle.healthImage = Node("Health", circle.transform, typeof(Image)).GetComponent<Image>();
            ItemManagerView.Instance.Model.UIHealthCircle = Asset(circle.gameObject).transform;
            var holder = new GameObject("GameObjectHolder").AddComponent<GameObjectHolder>();
            holder.allGameObjects = new[] { Node("DiveCineMachine", holder.transform), Node("CrashCineMachine", holder.transform), Node("LandingAirplaneHinge", holder.transform) };
            var particles = new GameObject("ParticleSpawner").AddComponent<ParticleSpawner>();
            particles.allParticles = ((ParticleSpawner.ParticleType[])System.Enum.GetValues(typeof(ParticleSpawner.ParticleType))).Select(t => Asset(new GameObject(t.ToString()))).ToArray();
            // Who is whose friend: each kind of actor with its own kind.
            var fractions = Wire(new GameObject("FractionMatrix").AddComponent<Actors.AI.FractionMatrix>());
            fractions.Init();
            for (int i = 0; i < fractions.FriendshipGrid2D.Length; i++) fractions.FriendshipGrid2D[i].Column[i] = true;
            // The camera rig over the plane, looking down; the main camera rides on it.
            var rig = Wire(new GameObject("PlayerCamera").AddComponent<PlayerCameraComponent>());
            rig.verticalDistance = 150f;
            rig.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Camera.main.transform.SetParent(rig.transform, false);
            Wire(new GameObject("SpawnManager").AddComponent<SpawnManger>());
            new GameObject("SecondarySpeciesLayers").AddComponent<Evdarel.Fishes.SecondarySpeciesLayers>().SecondarySpecies.Add(new Evdarel.Fishes.SecondarySpeciesData());
            for (int layer = 1; layer <= 3; layer++)
            {
                var level = new GameObject(GameModeSettings.Current.LevelPrefix + layer);
                level.transform.position = new Vector3(0f, layer * PlayerSettings.Level_Y_Interval, 0f);
                Node("Enemies", level.transform);
                level.AddComponent<Level>().FishContainer = Node("Fishes", level.transform).transform;
            }
            Shots();
            Spawners();
            HealthPacks();
            TurretStars();
        }

        // The bullet all guns fire (a trigger sphere moved by its broadcaster), made once and pooled.
        static Transform bullet;
        static Transform Bullet()
        {
            if (bullet != null) return bullet;
            var go = new GameObject("Bullet") { tag = "Shot" };
            go.SetActive(false);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 1f;
            go.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 4f, lifeTime = 2f, damage = 2f };
            go.AddComponent<Utils.Behaviours.Pausable>();
            Asset(go);
            go.SetActive(true);
            return bullet = go.transform;
        }

        static void Shots()
        {
            var pool = Node("BulletPool", new GameObject("Shots").AddComponent<ShotGameStateBroadcaster>().transform).AddComponent<ShotPoolView>();
            pool.Model = new ObjectPoolModel { InitalPoolSize = 20, AllowPoolExpanding = true, PoolPrefab = Bullet().gameObject };
        }

        // What the spawners put in the level: a wreck drifting in, a drone; a body and a collider.
        static GameObject Prop(string name)
        {
            var go = new GameObject(name, typeof(SphereCollider), typeof(Utils.Behaviours.Pausable));
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<SphereCollider>().radius = 5f;
            return Asset(go);
        }

        // A wreck once a run on layer 1 inside the level (pushing off what bumps into it), drones every 10 s off screen on layer 1, at most 3 drones by the limited spawner.
        static void Spawners()
        {
            var spawner = new GameObject("WreckSpawner");
            spawner.SetActive(false);
            var layered = spawner.AddComponent<LayerBasedSpawner>();
            // The wreck pushes away the planes (the default layer) that bump into it.
            GameObject wreck = Prop("Wreck");
            Set(wreck.AddComponent<AddRepulsiveForceOnCollision>(), "AllowedLayers", (LayerMask)(1 << 0));
            layered.RandomPrefabs = new[] { wreck };
            layered.SpawnOnLayers = new List<SpawnSettings> { new SpawnSettings { Layer = 1, SpawnProbability = 100 } };
            layered.MinWaitTimeToSpawn = layered.MaxWaitTimeToSpawn = 1;
            layered.SpawnType = LayerBasedSpawner.SpawnTypeEnum.INSIDE_LEVEL;
            spawner.SetActive(true);

            var planes = new GameObject("DroneSpawner");
            planes.SetActive(false);
            planes.transform.SetParent(GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform, false);
            var planeSpawner = planes.AddComponent<PlaneSpawner>();
            GameObject drone = Drone("Drone");
            planeSpawner.planePrefabs = new[] { drone.transform };
            planeSpawner.spawnRate = 10f;
            typeof(PlaneSpawner).GetField("levelLayer", Fields).SetValue(planeSpawner, 1);
            planes.SetActive(true);

            var limited = new GameObject("DroneLimit");
            limited.SetActive(false);
            var limit = limited.AddComponent<LimitedSpawner>();
            typeof(LimitedSpawner).GetField("_prefabs", Fields).SetValue(limit, new[] { drone });
            typeof(LimitedSpawner).GetField("_limit", Fields).SetValue(limit, 3);
            typeof(LimitedSpawner).GetField("_spawnerType", Fields).SetValue(limit, LimitedSpawnerType.Drone);
            limited.SetActive(true);
        }

        // One bonus tree on layer 1, off the launched plane's path, chosen by the manager each run; its crown shakes as it is flown through.
        static void HealthPacks()
        {
            var manager = new GameObject("HealthPackTriggerManager").AddComponent<HealthPackTriggerManager>();
            manager.SpawnOnLayers = new List<HealthPackSpawnSettings> { new HealthPackSpawnSettings { Layer = 1, HealthPackCount = 1 } };
            manager.Parable = manager.ThrowEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            var tree = new GameObject("BonusTree", typeof(BoxCollider));
            tree.SetActive(false);
            tree.transform.SetParent(GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform, false);
            tree.transform.position = new Vector3(80f, 300f, 80f);
            var box = tree.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20f, 20f, 4f);
            var trigger = tree.AddComponent<HealthPackTrigger>();
            trigger.TargetTree = Node("LOD0", Node("Tree", tree.transform).transform, typeof(MeshRenderer));
            trigger.TargetTree.GetComponent<MeshRenderer>().materials = new Material[2];
            trigger.GoldMaterial = new Material(Shader.Find("Standard"));
            trigger.glowEffect = Asset(new GameObject("Glow"));
            // Its crown shakes its leaves when a plane or an enemy flies through it.
            var crown = Node("Crown", tree.transform, typeof(BoxCollider));
            crown.GetComponent<BoxCollider>().isTrigger = true;
            crown.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, 4f);
            crown.AddComponent<ParticleTrigger>().desiredParticle = ParticleSpawner.ParticleType.BumpTree;
            tree.SetActive(true);
        }

        // Stars on layer 1 ahead of the zeppelin's launch: a co-op turret's shot picks one up, and it flies to the turret, which
        // counts it towards its next level.
        static void TurretStars()
        {
            Transform layer = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform;
            foreach (Vector3 at in new[] { new Vector3(0f, 300f, 60f), new Vector3(-40f, 300f, 100f), new Vector3(40f, 300f, 100f) })
            {
                var star = new GameObject("TurretStar", typeof(SphereCollider));
                star.SetActive(false);
                star.transform.SetParent(layer, false);
                star.transform.position = at;
                star.GetComponent<SphereCollider>().isTrigger = true;
                star.GetComponent<SphereCollider>().radius = 3f;
                var pickUp = star.AddComponent<TurretStarPickUp>();
                pickUp.HitPFX = ParticleSpawner.ParticleType.SparkEffect;
                pickUp.PickUpPFX = ParticleSpawner.ParticleType.RewardSparks;
                pickUp.pickUpEasing = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                star.SetActive(true);
            }
        }
    }
}
