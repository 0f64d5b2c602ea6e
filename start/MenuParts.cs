using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Audio;
using Evdarel.GameState;
using Evdarel.Testing;
using Evdarel.Utilities.DebugTools;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The menus' smaller parts, placed on the screens that the other files build: the sign-in gate,
    // the dive screen, button feedback, the version, the menu music, the save's continue hint, the
    // debug tools of the cheat panel, and the level layers' scenery that hides below the plane.
    public static partial class Scenes
    {
        static void BuildMenuParts(UICanvas main, UICanvas start, UICanvas splash)
        {
            var signIn = Screen("SignInCanvas", GameModel.State.PLS_SIGN_IN_SCREEN);
            Content(signIn);
            signIn.gameObject.AddComponent<SignInScreen>();
            Node("LogoIntro", Content(splash)).AddComponent<LogoIntroPanel>();
            start.gameObject.AddComponent<Evdarel.SetMainEventCamera>();
            // The exhibition's idle screen: an attract panel on the start canvas.
            var attract = Node("Attract", start.transform.GetChild(0).GetChild(0)).AddComponent<UIScreen>();
            attract.useBaseStateActivator = true;
            attract.activeState = GameModel.State.IDLE_SCREEN;
            attract.gameObject.SetActive(false);

            // The dive: the dive or the crash panel with the plane's health icons.
            var dive = Node("DiveScreen", Content(Screen("DiveCanvas", GameModel.State.DIVE)));
            dive.SetActive(false);
            var diveScreen = Wire(dive.AddComponent<DiveScreen>());
            diveScreen.crashHealthImages = Enumerable.Range(0, 3).Select(i => Node("Health" + i, diveScreen.panel_crash, typeof(Image)).GetComponent<Image>()).ToArray();
            diveScreen.normalHealthColor = Color.white;
            diveScreen.healthMissingColor = Color.gray;
            dive.SetActive(true);

            // The main menu's buttons ease and sound when pressed or selected; Back then focuses the
            // first button that can be pressed.
            var menu = main.GetComponentInChildren<MainMenuScreen>(true);
            foreach (Button b in menu.GetComponentsInChildren<Button>(true))
            {
                b.gameObject.AddComponent<MenuButton>().Easing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                b.gameObject.AddComponent<MenuButtonSelect>().ButtonPressSound = AudioManager.UISFXSoundType.SELECT;
            }
            var focus = menu.gameObject.AddComponent<FocusNextPriority>();
            focus.selectables = new[] { "ButtonStartLevel", "ButtonStartNewGame", "ButtonShowOptions" }.Select(n => menu.transform.Find(n).GetComponent<Selectable>()).ToArray();
            menu.transform.Find("ButtonBack").GetComponent<Button>().onClick.AddListener(focus.ButtonFocusNext);
            var versionText = Node("VersionNumber", menu.transform, typeof(Text));
            versionText.SetActive(false);
            var version = versionText.AddComponent<VersionNumber>();
            version.textField = versionText.GetComponent<Text>();
            version.defaultText = "v%version% (%buildnr%.%patchnr%)";
            versionText.SetActive(true);
            var hint = Node("SaveGameCheck", menu.transform);
            hint.SetActive(false);
            var checker = hint.AddComponent<SafeGameExistenceChecker>();
            Set(checker, "_target", Node("ContinueHint", menu.transform, typeof(Text)));
            Set(checker, "_mainMenuCanvas", main);
            hint.SetActive(true);

            // The options: its pressed buttons shrink, the back icon tells where Back goes, and the
            // carousel's padding cells stand as screens with nothing to reset.
            var options = Object.FindObjectOfType<OptionsScreen>(true);
            foreach (Button b in options.transform.parent.GetComponentsInChildren<Button>(true)) b.gameObject.AddComponent<ButtonClickVisualizer>();
            var icon = Node("BackIcon", options.transform.Find("ButtonBack"), typeof(Image)).AddComponent<StateSensitiveIcon>();
            icon.StateCheckType = StateSensitiveIcon.StateCheckTypeEnum.LAST_STATE;
            icon.Icons = new List<StateSensitiveIconData>
            {
                new StateSensitiveIconData { State = GameModel.State.PAUSE, Icon = Picture("BackToPause") },
                new StateSensitiveIconData { State = GameModel.State.MAIN_MENU, Icon = Picture("BackToMainMenu") },
            };
            foreach (var cell in Object.FindObjectsOfType<ScrollBladeConfiguration>(true).Where(c => c.name == "Start" || c.name == "End"))
                cell.gameObject.AddComponent<GenericResetableScreen>();

            // The pause's options can't be opened while the plane dives.
            var pauseOptions = Object.FindObjectOfType<PauseScreen>(true).transform.Find("ButtonShowOptions").gameObject.AddComponent<ConditionalButton>();
            pauseOptions.ForbiddenStatesBefore = new List<GameModel.State>();
            pauseOptions.DisableOnDive = true;

            // The debug tools of the cheat panel: the device info and the scene tester's buttons.
            var panel = Object.FindObjectOfType<OptionsRedeemCodeScreen>(true).CheatPanel;
            Node("Text", Node("DeviceInfo", panel).AddComponent<DeviceInfoDisplay>().transform, typeof(Text));
            var tester = Node("SceneTester", panel).AddComponent<SceneTester>();
            Buttons(tester, "ToggleCloudicles", "ToggleEnvironment", "ToggleCanvases", "KillActors", "KillFishes", "StopGame");

            // The menu music, which plays once every scene is loaded, in the menus only, and again
            // when the audio device changes.
            var music = Node("MenuMusic", new GameObject("OnAllScenesLoaded").AddComponent<ActivateOnAllScenesLoaded>().transform);
            music.SetActive(false);
            music.AddComponent<AudioSource>().playOnAwake = true;
            music.AddComponent<AudioSettingsRestorer>();
            var menusOnly = music.AddComponent<GameStateEnable>();
            Set(menusOnly, "_enableOnStates", new List<GameModel.State> { GameModel.State.START, GameModel.State.MAIN_MENU });
            Set(menusOnly, "_disableOnStates", new List<GameModel.State> { GameModel.State.LEVEL_RISE, GameModel.State.ZEPPELIN_LEVEL_RISE });
        }

        // The level scene sets itself active; each layer's scenery hides once the plane has risen
        // above it, and the scene tester toggles the first layer's.
        static void BuildMenuLevelParts()
        {
            new GameObject("ActiveScene").AddComponent<SetActiveSceneOnAwake>();
            foreach (Level level in Object.FindObjectsOfType<Level>(true))
            {
                var scenery = new GameObject(level.name + "Scenery");
                scenery.transform.position = level.transform.position;
                scenery.AddComponent<LayerDeactivator>();
            }
            Set(Object.FindObjectOfType<SceneTester>(true), "_environmentObject", Object.FindObjectsOfType<LayerDeactivator>(true).First().gameObject);
        }
    }
}
