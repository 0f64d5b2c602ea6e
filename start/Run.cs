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
            var workshop = Screen("WorkshopCanvas", GameModel.State.WORKSHOP);
            Buttons(Wire(Sub<WorkshopScreen>(workshop)), "ButtonStartHangar", "ButtonStartWorkbench", "ButtonStartShop", "ButtonBack");

            var hangarCanvas = Screen("HangarCanvas", GameModel.State.CUSTOMISATION);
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
            mount.AddComponent<PlaneCustomizationManager>().turretPrefab = Turret();
            mount.SetActive(true);

            var game = Screen("GameCanvas", GameModel.State.LEVEL, GameModel.State.LEVEL_RISE);
            var gameScreen = Wire(Sub<GameScreen>(game));
            Node("AUTOGEN_HingeCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            Node("AUTOGEN_FixedCam", game.CameraBackground.transform, typeof(Cinemachine.CinemachineVirtualCamera));
            gameScreen.gameObject.SetActive(false);

            LaunchAnimation(mount);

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
            plane.AddComponent<Rigidbody>().useGravity = false;
            plane.AddComponent<SphereCollider>().radius = 5f;
            plane.AddComponent<PlaneCustomizationManager>().turretPrefab = Turret();
            var movement = plane.AddComponent<MovementView>();
            movement.Model = new MovementModel();
            movement.shipModelTurner = Node("ShipModelTurner", plane.transform);
            movement.shipModelSwayer = Node("ShipModelSwayer", movement.shipModelTurner.transform);
            Node("GRA-CON", movement.shipModelSwayer.transform);
            var view = plane.AddComponent<PlayerView>();
            view.Model = new PlayerModel { healthSystem = new HealthSystem(), speed = 30f, CanUsePortal = true, myType = ActorType.Player };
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
            Wire(new GameObject("ParticleSpawner").AddComponent<ParticleSpawner>());
            Wire(new GameObject("FractionMatrix").AddComponent<Actors.AI.FractionMatrix>());
            Wire(new GameObject("PlayerCamera").AddComponent<PlayerCameraComponent>());
            Wire(new GameObject("SpawnManager").AddComponent<SpawnManger>());
            new GameObject("SecondarySpeciesLayers").AddComponent<Evdarel.Fishes.SecondarySpeciesLayers>().SecondarySpecies.Add(new Evdarel.Fishes.SecondarySpeciesData());
            for (int layer = 1; layer <= 3; layer++)
            {
                var level = new GameObject(GameModeSettings.Current.LevelPrefix + layer);
                Node("Enemies", level.transform);
                level.AddComponent<Level>().FishContainer = Node("Fishes", level.transform).transform;
            }
        }
    }
}
