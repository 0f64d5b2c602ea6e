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

        static void BuildMenus()
        {
            var audioManager = Wire(new GameObject("AudioManager").AddComponent<AudioManager>());
            foreach (var f in typeof(AudioManager).GetFields())
                if (f.FieldType == typeof(AudioMixerSnapshot)) f.SetValue(audioManager, new AudioMixerSnapshot(audioManager._masterMixer, f.Name));
            audioManager.levelSnapshots = new[] { 1, 2, 3, 4, 5 }.Select(i => new AudioMixerSnapshot(audioManager._levelMixer, "level" + i)).ToArray();
            audioManager.bossSnapshots = new[] { new AudioMixerSnapshot(audioManager._levelMixer, "boss") };
            Wire(new GameObject("DamageNumberParticles").AddComponent<DamageNumberParticles>());

            var modal = Screen("ModalCanvas");
            var announcer = Node("Announcer", modal.transform).AddComponent<Announcer>();
            Node("Content", announcer.transform);
            announcer.title = Localized("title", announcer.transform);
            announcer.question = Localized("question", announcer.transform);
            Wire(announcer);
            Node("Text", announcer.button1.transform, typeof(Text));
            Node("Text", announcer.button2.transform, typeof(Text));

            var options = Screen("OptionsCanvas", GameModel.State.OPTIONS);
            var audio = Wire(Node("Audio", options.transform).AddComponent<AudioOptions>());
            Wire(audio.SoundEnvController);
            audio.SoundEnvController.gameObject.AddComponent<AudioSource>();
            Toggles(audio.SoundEnvController.SoundEnvironmentToggles, "stereo", "51", "71", "prologic");
            var display = Wire(Node("Display", options.transform).AddComponent<OptionsDisplayScreen>());
            Toggles(display.FullScreenToggles, "fullscreenon", "fullscreenoff");
            Toggles(display.ColorButtons, "WHITE", "RED", "GREEN");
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

            var splash = Screen("SplashCanvas", GameModel.State.SPLASH_SCREEN);
            var splashScreen = Node("SplashScreen", splash.transform).AddComponent<SplashScreen>();
            splashScreen.Audio = audio;
            splashScreen.Display = display;
            splashScreen.Gameplay = gameplay;
            Buttons(splashScreen, "ButtonStartGame");

            var start = Screen("StartCanvas", GameModel.State.START);
            Buttons(Sub<StartMenuScreen>(start), "ButtonStartGame");

            var main = Screen("MainMenuCanvas", GameModel.State.MAIN_MENU);
            Buttons(Wire(Sub<MainMenuScreen>(main)), "ButtonStartLevel", "ButtonStarCoOp", "ButtonStartNewGame", "ButtonShowOptions",
                "ButtonShowCredits", "ButtonShowCinematicsOverview", "ButtonQuit", "ButtonBack");

            BuildRunScreens();
            BuildEconomyScreens();
            BuildMetaScreens();
        }
    }
}
