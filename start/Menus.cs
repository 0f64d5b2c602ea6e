using CydaNix.UI.Dialogue;
using Evdarel;
using Evdarel.Audio;
using Evdarel.Localization;
using Evdarel.Options;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Start
{
    // Scene 2: the menus. One UICanvas a screen, each shown in its states.
    public static partial class Scenes
    {
        static UICanvas Screen(string name, params GameModel.State[] states)
        {
            var go = Node(name, null, typeof(Canvas), typeof(CanvasScaler));
            Node("safeAreaWrapper", Node("Panel", go.transform).transform);
            var canvas = go.AddComponent<UICanvas>();
            canvas.ActivationStates.AddRange(states);
            return canvas;
        }

        // Where a screen's content goes: under its first panel, which stays hidden until the screen
        // shows, as the saved scenes hold it.
        static Transform Content(UICanvas canvas)
        {
            canvas.transform.GetChild(0).gameObject.SetActive(false);
            return canvas.transform.GetChild(0).GetChild(0);
        }

        static T Sub<T>(UICanvas canvas) where T : UISubCanvas
        {
            var sub = Node(typeof(T).Name, canvas.transform.GetChild(0).GetChild(0)).AddComponent<T>();
            canvas.SubCanvases = canvas.SubCanvases.Append(sub).ToArray();
            canvas.CameraBackground ??= Node("CameraBackground", canvas.transform);
            return sub;
        }

        static LocalizerView Localized(string name, Transform parent)
        {
            var view = Node(name, parent, typeof(Text)).AddComponent<LocalizerView>();
            view.Model = new LocalizerModel();
            return view;
        }

        static void Toggles(Transform parent, params string[] names)
        {
            foreach (string n in names) Node(n, parent, typeof(Toggle));
        }

        // As the scene's onValueChanged calls the handler with its toggle.
        static void OnToggle(Component script, Transform toggle, string handler) => OnToggle(script, toggle.GetComponent<Toggle>(), handler);
        static void OnToggle(Component script, Toggle toggle, string handler)
        {
            var m = script.GetType().GetMethod(handler, new[] { typeof(Toggle) });
            toggle.onValueChanged.AddListener(on => m.Invoke(script, new object[] { toggle }));
        }

        static void BuildMenus()
        {
            var audioManager = Wire(new GameObject("AudioManager").AddComponent<AudioManager>());
            foreach (var f in typeof(AudioManager).GetFields())
                if (f.FieldType == typeof(AudioMixerSnapshot)) f.SetValue(audioManager, new AudioMixerSnapshot(audioManager._masterMixer, f.Name));
            audioManager.levelSnapshots = new[] { 1, 2, 3, 4, 5 }.Select(i => new AudioMixerSnapshot(audioManager._levelMixer, "level" + i)).ToArray();
            audioManager.bossSnapshots = new[] { new AudioMixerSnapshot(audioManager._levelMixer, "boss") };
            var damageNumbers = Wire(new GameObject("DamageNumberParticles").AddComponent<DamageNumberParticles>());
            typeof(DamageNumberParticles).GetField("ps", Fields).SetValue(damageNumbers,
                Enumerable.Range(0, 10).Select(digit => Node("Digit" + digit, damageNumbers.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());

            var modal = Screen("ModalCanvas", (GameModel.State[])System.Enum.GetValues(typeof(GameModel.State)));
            var announcer = Node("Announcer", modal.transform).AddComponent<Announcer>();
            Node("Content", announcer.transform);
            announcer.title = Localized("title", announcer.transform);
            announcer.question = Localized("question", announcer.transform);
            Wire(announcer);
            Node("Text", announcer.button1.transform, typeof(Text));
            Node("Text", announcer.button2.transform, typeof(Text));

            var options = Screen("OptionsCanvas", GameModel.State.OPTIONS);
            var optionsScreen = Wire(Node("OptionsScreen", options.transform).AddComponent<OptionsScreen>(), "modal");
            optionsScreen.modal = announcer;
            Buttons(optionsScreen, "ButtonBack");
            var language = Wire(Node("Language", options.transform).AddComponent<LanguageOptions>());
            Buttons(language, "NextLanguage", "PreviousLanguage");
            Localized("OptionsTitle", options.transform).Model.LanguageKey = "LOC_CANCEL";
            var audio = Wire(Node("Audio", options.transform).AddComponent<AudioOptions>());
            audio.mixer = audioManager._masterMixer;
            Wire(audio.SoundEnvController);
            audio.SoundEnvController.gameObject.AddComponent<AudioSource>();
            // The sound environment's toggles, by the names SoundEnvironmentController looks for: stereo, 5.1, 7.1, prologic.
            Toggles(audio.SoundEnvController.SoundEnvironmentToggles, "soundenv_0", "soundenv_1", "soundenv_2", "soundenv_3");
            foreach (var (i, handler) in new[] { (0, "SetStereoSound"), (1, "Set51Sound"), (2, "Set71Sound") })
                OnToggle(audio.SoundEnvController, audio.SoundEnvController.SoundEnvironmentToggles.GetChild(i), handler);
            var display = Wire(Node("Display", options.transform).AddComponent<OptionsDisplayScreen>());
            Toggles(display.FullScreenToggles, "fullscreenon", "fullscreenoff");
            Toggles(display.ColorButtons, "WHITE", "RED", "GREEN");
            Buttons(display, "IncreaseFPS", "DecreaseFPS");
            OnToggle(display, display.FullScreenToggles.GetChild(0), "SetFullscreenOn");
            OnToggle(display, display.FullScreenToggles.GetChild(1), "SetFullscreenOff");
            OnToggle(display, (Toggle)typeof(OptionsDisplayScreen).GetField("vsyncToggleOn", Fields).GetValue(display), "SetVSyncOn");
            OnToggle(display, (Toggle)typeof(OptionsDisplayScreen).GetField("vsyncToggleOff", Fields).GetValue(display), "SetVSyncOff");
            var gameplay = Node("Gameplay", options.transform).AddComponent<OptionsGameplayScreen>();
            gameplay.MouseSensitivity = Node("MouseSensitivity", gameplay.transform, typeof(Slider)).GetComponent<Slider>();
            gameplay.ButtonGravity = Node("ButtonGravity", gameplay.transform, typeof(Slider)).GetComponent<Slider>();
            Node("Label", gameplay.MouseSensitivity.transform, typeof(Text));
            Node("Label", gameplay.ButtonGravity.transform, typeof(Text));
            Wire(gameplay);
            Toggles(gameplay.SteeringToggles, "absolute", "relative");
            Toggles(gameplay.DamageInfoToggles, "damageon", "damageoff");
            foreach (RectTransform pair in new[] { gameplay.ShowFPSToggle, gameplay.AutoReturnToggle, gameplay.VibrationToggle, gameplay.CameraShakeToggle, gameplay.UseControllerToggle })
                Toggles(pair, "hideon", "hideoff");
            OnToggle(gameplay, gameplay.SteeringToggles.GetChild(0), "SetSteeringAbsolute");
            OnToggle(gameplay, gameplay.SteeringToggles.GetChild(1), "SetSteeringRelative");
            OnToggle(gameplay, gameplay.VibrationToggle.GetChild(0), "SetVibrationTrue");
            OnToggle(gameplay, gameplay.VibrationToggle.GetChild(1), "SetVibrationFalse");
            gameplay.MouseSensitivity.onValueChanged.AddListener(v => gameplay.MouseSensitivityChanged(gameplay.MouseSensitivity));
            Buttons(gameplay, "IncreaseFPS", "DecreaseFPS");

            var splash = Screen("SplashCanvas", GameModel.State.SPLASH_SCREEN);
            var splashScreen = Node("SplashScreen", Content(splash)).AddComponent<SplashScreen>();
            splashScreen.Audio = audio;
            splashScreen.Display = display;
            splashScreen.Gameplay = gameplay;
            Buttons(splashScreen, "ButtonStartGame");

            var start = Screen("StartCanvas", GameModel.State.START);
            Content(start);
            Buttons(Sub<StartMenuScreen>(start), "ButtonStartGame");

            var main = Screen("MainMenuCanvas", GameModel.State.MAIN_MENU);
            Content(main);
            Buttons(Wire(Sub<MainMenuScreen>(main)), "ButtonStartLevel", "ButtonStarCoOp", "ButtonStartNewGame", "ButtonShowOptions",
                "ButtonShowCredits", "ButtonShowCinematicsOverview", "ButtonQuit", "ButtonBack", "ButtonSignUp", "ButtonShowUpdates");

            var signUp = Screen("SignUpCanvas", GameModel.State.SIGNUP_SCREEN);
            var signUpScreen = Wire(Node("SignUpScreen", Content(signUp)).AddComponent<SignUpScreen>());
            signUpScreen.RequiredTextFields = new[] { signUpScreen.FirstName, signUpScreen.LastName, signUpScreen.EMail };
            Toggles(signUpScreen.Gender.transform, "female", "male");
            foreach (Toggle t in signUpScreen.Gender.GetComponentsInChildren<Toggle>(true)) t.group = signUpScreen.Gender;
            Buttons(signUpScreen, "SavePerson", "ButtonMainMenu");

            BuildRunScreens();
            BuildEconomyScreens();
            BuildMetaScreens();
            BuildInputScreens();
            BuildExamples();
            BuildCraftingScreens();
            BuildMetaGame();
            BuildPhotoMode();
            BuildCoopScreens();
        }
    }
}
