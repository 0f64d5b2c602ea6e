using System;
using Evdarel;
using Evdarel.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    // The build's scenes, each as code that creates what the game's scene would hold.
    public static partial class Scenes
    {
        public static void Register(bool examples = false)
        {
            if (examples)
            {
                EngineHost.RegisterScene("Examples", BuildExamples);
                return;
            }
            EngineHost.RegisterScene("Loader", BuildLoader);
            EngineHost.RegisterScene("Game", BuildGame);
            EngineHost.RegisterScene("Menus", BuildMenus);
            EngineHost.RegisterScene("Level", BuildLevelScene);
        }

        // Scene 0: the loader, which loads the other scenes additively.
        static void BuildLoader()
        {
            var loader = new GameObject("FirstSceneLoader").AddComponent<FirstSceneLoader>();
            loader.LoadingCanvas = new GameObject("LoadingCanvas", typeof(RectTransform));
            loader.LoadingCanvas.AddComponent<Canvas>();
            loader.ProgressFill = UI<Image>("ProgressFill", loader.LoadingCanvas.transform);
        }

        // Scene 1: the core: camera, input, item catalogue, game modes and MonoParent.
        static void BuildGame()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            // The input mode, awake before the options restore it.
            events.AddComponent<ReWiredMouseHider>();

            var items = new GameObject("ItemManager").AddComponent<ItemManagerView>();
            var mode = ScriptableObject.CreateInstance<GameModeData>();
            mode.name = "DefaultMode";
            mode.InitalGameState = GameModel.State.SPLASH_SCREEN;
            mode.ShowUpdatesStack = true;
            mode.ShowInGameTutorial = mode.ShowExplicitTutorialButton = true;
            BuildItemCatalogue(items, mode);
            // The fair's mode (OptionsRedeemCodeScreen's cheat switches to it): the same start items, a run
            // ends by its time limit, idle players go back to the start and their progress is wiped,
            // the tutorial only by the hangar's button, no updates stack.
            var exhibition = UnityEngine.Object.Instantiate(mode);
            exhibition.name = "ExhibitionMode";
            exhibition.ExhibitionIdleReset = exhibition.HasTimeLimit = true;
            exhibition.ShowInGameTutorial = exhibition.ShowCraftingTutorial = exhibition.ShowUpdatesStack = false;
            exhibition.ShowExplicitTutorialButton = true;
            new GameObject("GameModeSettings").AddComponent<GameModeSettings>().GameModes = new[] { mode, exhibition };
            // The analytics tracker stands before MonoParent, whose GameView starts the session.
            new GameObject("GoogleAnalytics").AddComponent<GoogleAnalyticsV4>();
            new GameObject("MonoParent").AddComponent<MonoParent>();
            new GameObject("PlayerPrefsSaver").AddComponent<PlayerPrefsSaver>();
        }

        // Scene 3: the run's world (levels, spawners, the plane's scene parts).
        static void BuildLevelScene()
        {
            BuildRunWorld();
            BuildWorldVisuals();
            BuildRunExtras();
            BuildEnemies();
            BuildEnemyGraphs();
            BuildAIParts();
            BuildAbilities();
            BuildBosses();
            BuildEconomyWorld();
            BuildBossFights();
            BuildFish();
            BuildTutorial();
            BuildMicroMissions();
            BuildCoop();
            BuildWeapons();
            BuildMenuLevelParts();
            BuildCreatures();
        }

        // Each area of the game adds its part to the scenes in a file of its own.
        static partial void BuildRunWorld();
        static partial void BuildRunScreens();
        static partial void BuildEconomyScreens();
        static partial void BuildMetaScreens();
        static partial void BuildInputScreens();
        static partial void BuildWorldVisuals();
        static partial void BuildExamples();
        static partial void BuildRunExtras();
        static partial void BuildEnemies();
        static partial void BuildEnemyGraphs();
        static partial void BuildAIParts();
        static partial void BuildBosses();
        static partial void BuildEconomyWorld();
        static partial void BuildBossFights();
        static partial void BuildFish();
        static partial void BuildAbilities();
        static partial void BuildCraftingScreens();
        static partial void BuildMetaGame();
        static partial void BuildPhotoMode();
        static partial void BuildTutorial();
        static partial void BuildMicroMissions();
        static partial void BuildCoopScreens();
        static partial void BuildCoop();
        static partial void BuildWeapons();
        static partial void BuildCreatures();
        static partial void AddCatalogueItems(ItemManagerModel model, GameModeData mode);
        static partial void AddCraftingItems(ItemManagerModel model, GameModeData mode);
        static partial void AddWeaponItems(ItemManagerModel model, GameModeData mode);

        static T UI<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
