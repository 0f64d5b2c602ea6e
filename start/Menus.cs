/*
 * Builds the menus scene. Screen makes each canvas with a Panel and a safe area wrapper inside it,
 * and the helpers below hang content, sub-canvases, localized texts and toggle groups off that
 * shape. BuildMenus creates the audio manager, the damage-number particles and the modal announcer
 * first, because the options and other screens take references to them. It then builds options,
 * splash, start, main menu, credits, end credits and sign-up, and finally calls the other builders
 * in a fixed order. Toggle handlers are found by name through reflection and receive the toggle
 * itself rather than its value.
 */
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
        /// <summary>
        /// Every screen shares this layout: the canvas, its child 0 Panel, and under that the
        /// safeAreaWrapper, which GetChild(0).GetChild(0) reaches throughout. With no states given,
        /// as for ModalCanvas, nothing is added to ActivationStates.
        /// </summary>
        static UICanvas Screen(string name, params GameModel.State[] states)
        {
            var go = Node(name, null, typeof(Canvas), typeof(CanvasScaler));
            Node("safeAreaWrapper", Node("Panel", go.transform).transform);
            var canvas = go.AddComponent<UICanvas>();
            canvas.ActivationStates.AddRange(states);
            // Any input restarts the exhibition mode's idle and progress-wipe timers.
            Set(canvas, "subscribeToAnyInput", true);
            return canvas;
        }

        // Where a screen's content goes: under its first panel, which stays hidden until the screen
        // shows, as the saved scenes hold it.
        static Transform Content(UICanvas canvas)
        {
            // Hides the Panel itself, not the returned wrapper; the start and main menu canvases
            // call it only for this hiding.
            canvas.transform.GetChild(0).gameObject.SetActive(false);
            return canvas.transform.GetChild(0).GetChild(0);
        }

        // Where Cancel on the canvas goes: the state its own Back button goes to.
        static UICanvas BackTo(UICanvas canvas, GameModel.State state)
        {
            // OutOfRunBackState is private, so it goes through Set.
            Set(canvas, "OutOfRunBackState", state);
            return canvas;
        }

        static T Sub<T>(UICanvas canvas) where T : UISubCanvas
        {
            // The sub-canvas is named after its type, e.g. MainMenuScreen, and placed in the safe
            // area wrapper; SubCanvases is rebuilt as a new array with it last.
            var sub = Node(typeof(T).Name, canvas.transform.GetChild(0).GetChild(0)).AddComponent<T>();
            canvas.SubCanvases = canvas.SubCanvases.Append(sub).ToArray();
            // ??= makes the CameraBackground node only for a canvas's first sub-canvas; later
            // calls keep it.
            canvas.CameraBackground ??= Node("CameraBackground", canvas.transform);
            return sub;
        }

        static LocalizerView Localized(string name, Transform parent)
        {
            var view = Node(name, parent, typeof(Text)).AddComponent<LocalizerView>();
            // A fresh model with no language key; callers set LanguageKey where they need one, as
            // for the announcer's title.
            view.Model = new LocalizerModel();
            return view;
        }

        static void Toggles(Transform parent, params string[] names)
        {
            // One Toggle node per name, as children in the given order, so GetChild(0) is the
            // first name.
            foreach (string n in names) Node(n, parent, typeof(Toggle));
        }

        // A pair of toggles of which one is on, by the ToggleGroup on their parent.
        static void Pair(Transform parent, params Toggle[] toggles)
        {
            var group = parent.gameObject.AddComponent<ToggleGroup>();
            // With no toggles given, every Toggle in the parent's subtree joins the group,
            // inactive ones included. When toggles are given, only those join, as for the vsync
            // pair whose group goes on the display object.
            foreach (Toggle t in toggles.Length > 0 ? toggles : parent.GetComponentsInChildren<Toggle>(true)) t.group = group;
        }

        // As the scene's onValueChanged calls the handler with its toggle.
        static void OnToggle(Component script, Transform toggle, string handler) => OnToggle(script, toggle.GetComponent<Toggle>(), handler);
        static void OnToggle(Component script, Toggle toggle, string handler)
        {
            // The handler has to be a method taking one Toggle; if none matches, m is null and the
            // failure surfaces only at the first value change, as a NullReferenceException.
            var m = script.GetType().GetMethod(handler, new[] { typeof(Toggle) });
            // The new bool is ignored and the listener fires on every change, on or off, passing
            // the toggle itself.
            toggle.onValueChanged.AddListener(on => m.Invoke(script, new object[] { toggle }));
        }

        static void BuildMenus()
        {
            var audioManager = Wire(new GameObject("AudioManager").AddComponent<AudioManager>());
            foreach (var f in typeof(AudioManager).GetFields())
                if (f.FieldType == typeof(AudioMixerSnapshot)) f.SetValue(audioManager, new AudioMixerSnapshot(audioManager._masterMixer, f.Name));
            // Level snapshots level1 to level5 on the level mixer sit at indices 0 to 4, plus one
            // named boss.
            audioManager.levelSnapshots = new[] { 1, 2, 3, 4, 5 }.Select(i => new AudioMixerSnapshot(audioManager._levelMixer, "level" + i)).ToArray();
            audioManager.bossSnapshots = new[] { new AudioMixerSnapshot(audioManager._levelMixer, "boss") };
            var damageNumbers = Wire(new GameObject("DamageNumberParticles").AddComponent<DamageNumberParticles>());
            // The private ps array holds ten particle systems, Digit0 to Digit9, so index n
            // belongs to digit n.
            typeof(DamageNumberParticles).GetField("ps", Fields).SetValue(damageNumbers,
                Enumerable.Range(0, 10).Select(digit => Node("Digit" + digit, damageNumbers.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray());

            // The announcer's canvas follows no state: the announcer shows and hides it, and hiding switches
            // off the panel that holds the announcer and its buttons (a short fade lets the announcer hand
            // the selection back first).
            var modal = Screen("ModalCanvas");
            Set(modal, "ignoreAllStates", true);
            // Show and hide share one transition: a 0.2 s linear fade.
            modal.ShowTransition = new CanvasTransition { TransitionType = CanvasTransition.TransitionTypeEnum.FADE, Duration = 0.2f, Easing = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
            modal.HideTransition = modal.ShowTransition;
            // The announcer sits in the safe area wrapper with a Content child and two localized
            // Texts; only the title gets a fixed key.
            var announcer = Node("Announcer", modal.transform.GetChild(0).GetChild(0)).AddComponent<Announcer>();
            Node("Content", announcer.transform);
            announcer.title = Localized("title", announcer.transform);
            announcer.title.Model.LanguageKey = "LOC_ANNOUNCERTITLE";
            announcer.question = Localized("question", announcer.transform);
            // Wire runs before the next lines, which read button1 and button2 that are not
            // assigned here.
            Wire(announcer);
            // The buttons are hidden until a modal shows those it has.
            announcer.button1.gameObject.SetActive(false);
            announcer.button2.gameObject.SetActive(false);
            Node("Text", announcer.button1.transform, typeof(Text));
            Node("Text", announcer.button2.transform, typeof(Text));

            var options = Screen("OptionsCanvas", GameModel.State.OPTIONS);
            // Wire is given "modal", and the field is set by hand to the announcer right after.
            var optionsScreen = Wire(Node("OptionsScreen", options.transform).AddComponent<OptionsScreen>(), "modal");
            optionsScreen.modal = announcer;
            Buttons(optionsScreen, "ButtonBack");
            var language = Wire(Node("Language", options.transform).AddComponent<LanguageOptions>());
            Buttons(language, "NextLanguage", "PreviousLanguage");
            Localized("OptionsTitle", options.transform).Model.LanguageKey = "LOC_CANCEL";
            var audio = Wire(Node("Audio", options.transform).AddComponent<AudioOptions>());
            // The audio options drive the master mixer, the same one the snapshots above are made
            // on.
            audio.mixer = audioManager._masterMixer;
            Wire(audio.SoundEnvController);
            audio.SoundEnvController.gameObject.AddComponent<AudioSource>();
            // The sound environment's toggles, by the names SoundEnvironmentController looks for: stereo, 5.1, 7.1, prologic.
            Toggles(audio.SoundEnvController.SoundEnvironmentToggles, "soundenv_0", "soundenv_1", "soundenv_2", "soundenv_3");
            // Handlers by child index: 0 stereo, 1 5.1, 2 7.1; soundenv_3 gets no handler here.
            foreach (var (i, handler) in new[] { (0, "SetStereoSound"), (1, "Set51Sound"), (2, "Set71Sound") })
                OnToggle(audio.SoundEnvController, audio.SoundEnvController.SoundEnvironmentToggles.GetChild(i), handler);
            var display = Wire(Node("Display", options.transform).AddComponent<OptionsDisplayScreen>());
            Toggles(display.FullScreenToggles, "fullscreenon", "fullscreenoff");
            Pair(display.FullScreenToggles);
            // foreach gives each lambda its own color, so for example Button_RED saves RED.
            foreach (string color in new[] { "WHITE", "YELLOW", "ORANGE", "RED", "PURPLE", "CYAN" })
                Node("Button_" + color, display.ColorButtons, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => display.SaveHUDColor(color));
            display.gameObject.AddComponent<Evdarel.ScreenSettings.ResolutionConstrainer>();
            // Quality and resolution: the display manager holding the saved set, and its screen, whose
            // apply button asks to keep a new resolution.
            new GameObject("DisplayManager").AddComponent<Evdarel.Display.DisplayManager>();
            var displayOptions = Wire(Node("DisplayOptions", options.transform).AddComponent<DisplayOptions>());
            // The fullscreen selectable is the first toggle, fullscreenon.
            displayOptions.FullScreenSelectable = display.FullScreenToggles.GetChild(0).GetComponent<Toggle>();
            displayOptions.uiResolutionApplyButton.onClick.AddListener(displayOptions.OnRequestResolutionChange);
            // Bloom and StylizedFog are made directly under the display options and found by name
            // just after.
            Toggles(displayOptions.transform, "Bloom", "StylizedFog");
            displayOptions.transform.Find("Bloom").GetComponent<Toggle>().onValueChanged.AddListener(displayOptions.OnBloomToggleChange);
            displayOptions.transform.Find("StylizedFog").GetComponent<Toggle>().onValueChanged.AddListener(displayOptions.OnStylizedFogToggleChange);
            Buttons(display, "IncreaseFPS", "DecreaseFPS");
            OnToggle(display, display.FullScreenToggles.GetChild(0), "SetFullscreenOn");
            OnToggle(display, display.FullScreenToggles.GetChild(1), "SetFullscreenOff");
            // The vsync toggles are private, so they are read by reflection after display was
            // wired; the array holds on first and off second.
            var vsync = new[] { "vsyncToggleOn", "vsyncToggleOff" }.Select(f => (Toggle)typeof(OptionsDisplayScreen).GetField(f, Fields).GetValue(display)).ToArray();
            OnToggle(display, vsync[0], "SetVSyncOn");
            OnToggle(display, vsync[1], "SetVSyncOff");
            // Their ToggleGroup goes on the display object but holds only these two toggles.
            Pair(display.transform, vsync);
            Buttons(Node("AudioScreen", options.transform).AddComponent<OptionsAudioScreen>(), "ButtonBack");
            var controllerOptions = Node("ControllerOptions", options.transform).AddComponent<ControllerOptions>();
            controllerOptions.modal = announcer;
            Buttons(controllerOptions, "OnResetButton");
            var gameplay = Node("Gameplay", options.transform).AddComponent<OptionsGameplayScreen>();
            gameplay.MouseSensitivity = Node("MouseSensitivity", gameplay.transform, typeof(Slider)).GetComponent<Slider>();
            gameplay.ButtonGravity = Node("ButtonGravity", gameplay.transform, typeof(Slider)).GetComponent<Slider>();
            Node("Label", gameplay.MouseSensitivity.transform, typeof(Text));
            Node("Label", gameplay.ButtonGravity.transform, typeof(Text));
            // The frame limit's field holds the scene's 60 until a button steps it.
            gameplay.FPSInput = Node("FPSInput", gameplay.transform, typeof(InputField)).GetComponent<RectTransform>();
            // The FPS field starts at 60 and is set before Wire runs on the gameplay screen.
            gameplay.FPSInput.GetComponent<InputField>().text = "60";
            Wire(gameplay);
            Toggles(gameplay.SteeringToggles, "absolute", "relative");
            Toggles(gameplay.DamageInfoToggles, "damageon", "damageoff");
            Pair(gameplay.SteeringToggles);
            Pair(gameplay.DamageInfoToggles);
            // The five on/off settings share one pattern: children hideon then hideoff in one
            // group, with child 0 getting the on handler and child 1 the off handler below.
            foreach (RectTransform pair in new[] { gameplay.ShowFPSToggle, gameplay.AutoReturnToggle, gameplay.VibrationToggle, gameplay.CameraShakeToggle, gameplay.UseControllerToggle })
            {
                Toggles(pair, "hideon", "hideoff");
                Pair(pair);
            }
            OnToggle(gameplay, gameplay.SteeringToggles.GetChild(0), "SetSteeringAbsolute");
            OnToggle(gameplay, gameplay.SteeringToggles.GetChild(1), "SetSteeringRelative");
            OnToggle(gameplay, gameplay.VibrationToggle.GetChild(0), "SetVibrationTrue");
            OnToggle(gameplay, gameplay.VibrationToggle.GetChild(1), "SetVibrationFalse");
            OnToggle(gameplay, gameplay.DamageInfoToggles.GetChild(0), "SetDamageInfoTrue");
            OnToggle(gameplay, gameplay.DamageInfoToggles.GetChild(1), "SetDamageInfoFalse");
            OnToggle(gameplay, gameplay.AutoReturnToggle.GetChild(0), "SetAutoReturnTrue");
            OnToggle(gameplay, gameplay.AutoReturnToggle.GetChild(1), "SetAutoReturnFalse");
            OnToggle(gameplay, gameplay.CameraShakeToggle.GetChild(0), "SetCameraShakeTrue");
            OnToggle(gameplay, gameplay.CameraShakeToggle.GetChild(1), "SetCameraShakeFalse");
            OnToggle(gameplay, gameplay.ShowFPSToggle.GetChild(0), "SetShowFPSTrue");
            OnToggle(gameplay, gameplay.ShowFPSToggle.GetChild(1), "SetShowFPSFalse");
            OnToggle(gameplay, gameplay.UseControllerToggle.GetChild(0), "SetUseControllerOn");
            OnToggle(gameplay, gameplay.UseControllerToggle.GetChild(1), "SetUseControllerOff");
            // The sliders pass themselves, not the new value, to handlers that take a Slider.
            gameplay.MouseSensitivity.onValueChanged.AddListener(v => gameplay.MouseSensitivityChanged(gameplay.MouseSensitivity));
            gameplay.ButtonGravity.onValueChanged.AddListener(v => gameplay.ButtonGravityChanged(gameplay.ButtonGravity));
            Buttons(gameplay, "IncreaseFPS", "DecreaseFPS");

            var splash = Screen("SplashCanvas", GameModel.State.SPLASH_SCREEN);
            // The splash screen holds the audio, display and gameplay option screens built above.
            var splashScreen = Node("SplashScreen", Content(splash)).AddComponent<SplashScreen>();
            splashScreen.Audio = audio;
            splashScreen.Display = display;
            splashScreen.Gameplay = gameplay;
            Buttons(splashScreen, "ButtonStartGame");

            var start = Screen("StartCanvas", GameModel.State.START, GameModel.State.IDLE_SCREEN);
            // Content is called only to hide the panel; Sub places the start menu in the same
            // wrapper.
            Content(start);
            Buttons(Sub<StartMenuScreen>(start), "ButtonStartGame");

            var main = Screen("MainMenuCanvas", GameModel.State.MAIN_MENU);
            Content(main);
            var mainMenu = Wire(Sub<MainMenuScreen>(main));
            Buttons(mainMenu, "ButtonStartLevel", "ButtonStarCoOp", "ButtonStartNewGame", "ButtonShowOptions",
                "ButtonShowCredits", "ButtonShowCinematicsOverview", "ButtonQuit", "ButtonBack", "ButtonSignUp", "ButtonShowUpdates",
                "GoToSteamForum", "ButtonOpenManual", "GoToTwitch", "SendFeedbackEmail", "ShowStack");
            // SafeAreaFix goes on the main menu's safe area wrapper.
            main.transform.GetChild(0).GetChild(0).gameObject.AddComponent<SafeAreaFix>();
            // The title shrinks on screens wider than 2:1.
            var logo = Node("Logo", mainMenu.transform, typeof(Image)).AddComponent<ScreenRatioDependentTransform>();
            logo.defaultLocalScale = Vector3.one;
            // The smaller scale is 0.8 in x and y, with z kept at 1.
            logo.adjustedLocalScale = new Vector3(0.8f, 0.8f, 1f);
            // The updates stack is offered where the game mode shows it.
            GameObject stack = mainMenu.transform.Find("ShowStack").gameObject;
            stack.SetActive(GameModeSettings.Current.ShowUpdatesStack);
            // Set once now, and again on every game mode change.
            GameModeSettings.OnGameModeChanged += () => stack.SetActive(GameModeSettings.Current.ShowUpdatesStack);

            // The credits, and the updates (one screen, also for the stack): a panel scrolling its list and
            // going back to the main menu at its end.
            CreditsPanel Credits(UICanvas canvas)
            {
                // Cancel and the panel's exit both lead to the main menu, one through BackTo and
                // one through exitState.
                var panel = Wire(Node("CreditsPanel", Content(BackTo(canvas, GameModel.State.MAIN_MENU))).AddComponent<CreditsPanel>());
                Set(panel, "exitState", GameModel.State.MAIN_MENU);
                Buttons(panel, "ButtonBack");
                return panel;
            }
            Credits(Screen("CreditsCanvas", GameModel.State.CREDITS_SCREEN));
            // The updates canvas is active in both the updates screen and the stack state, so the
            // stack reuses this panel.
            Credits(Screen("UpdatesCanvas", GameModel.State.UPDATES_SCREEN, GameModel.State.UPDATES_STACK));
            // The end credits, from the cinematics overview: the song plays while they scroll, the camera
            // shows the end plane, and a held Reset skips them.
            var endCredits = Node("EndCreditsPanel", Content(Screen("EndCreditsCanvas", GameModel.State.ENDCREDITS_SCREEN)));
            // Inactive while the panel is added and wired, then switched on at the end.
            endCredits.SetActive(false);
            var endPanel = Wire(endCredits.AddComponent<EndCreditsPanel>());
            Set(endPanel, "exitState", GameModel.State.MAIN_MENU);
            // A one-channel clip of 44100 × 5 = 220500 samples at 44100 Hz, so five seconds long.
            endPanel.SkyWhaleSongAudioSource.clip = AudioClip.Create("SkyWhaleSong", 44100 * 5, 1, 44100, false);
            // false keeps the ring's local position, rotation and scale under the new Skip parent.
            endPanel.SkipRing.transform.SetParent(Node("Skip", endPanel.transform).transform, false);
            endPanel.EndCameraGameObject = Asset(new GameObject("EndCamera", typeof(Camera)));
            Buttons(endPanel, "ButtonBack");
            endCredits.SetActive(true);

            var signUp = BackTo(Screen("SignUpCanvas", GameModel.State.SIGNUP_SCREEN), GameModel.State.MAIN_MENU);
            var signUpScreen = Wire(Node("SignUpScreen", Content(signUp)).AddComponent<SignUpScreen>());
            // The required fields are first name, last name and e-mail, in that order.
            signUpScreen.RequiredTextFields = new[] { signUpScreen.FirstName, signUpScreen.LastName, signUpScreen.EMail };
            Toggles(signUpScreen.Gender.transform, "female", "male");
            // Gender is itself the ToggleGroup, so its female and male toggles join it directly
            // rather than through Pair.
            foreach (Toggle t in signUpScreen.Gender.GetComponentsInChildren<Toggle>(true)) t.group = signUpScreen.Gender;
            Buttons(signUpScreen, "SavePerson", "ButtonMainMenu");

            // The other builders run last and in this order: BuildInputScreens finds
            // MainMenuScreen and StartMenuScreen by type, both built above, BuildRedeemCodeScreen
            // receives the options canvas, and BuildMenuParts receives the main, start and splash
            // canvases.
            BuildRunScreens();
            BuildEconomyScreens();
            BuildMetaScreens();
            BuildInputScreens();
            BuildCraftingScreens();
            BuildMetaGame();
            BuildPhotoMode();
            BuildCoopScreens();
            BuildRedeemCodeScreen(options);
            BuildMenuParts(main, start, splash);
        }

        // The code entry of the options: the master code opens the cheat panel, a button a cheat, whose
        // pad sequences (CheatSequence) also work from the other menus while the panel is open; the
        // event codes add their skins.
        static void BuildRedeemCodeScreen(UICanvas options)
        {
            var redeem = Node("RedeemCodeScreen", options.transform);
            // Inactive until every field, button and sequence is in place.
            redeem.SetActive(false);
            var screen = redeem.AddComponent<OptionsRedeemCodeScreen>();
            // The shop screen is found by type, inactive ones included, so it has to exist before
            // this runs.
            screen.ShopScreen = Object.FindObjectOfType<ShopScreen>(true);
            Wire(screen);
            Buttons(screen, "CheckCheat", "ButtonBack");
            // One button per CheatEnum value, named after it and passing its int value; foreach
            // gives each listener its own cheat.
            foreach (OptionsRedeemCodeScreen.CheatEnum cheat in System.Enum.GetValues(typeof(OptionsRedeemCodeScreen.CheatEnum)))
                Node(cheat.ToString(), screen.CheatPanel, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => screen.ActivateCheat((int)cheat));
            var sequences = screen.CheatPanel.gameObject.AddComponent<Evdarel.Interfaces.CheatSequence>();
            // Each sequence is labelled with the cheat's name and, when entered, calls the same
            // ActivateCheat as the cheat's button.
            Evdarel.Interfaces.SequenceCheat Sequence(OptionsRedeemCodeScreen.CheatEnum cheat, params int[] actions)
            {
                var sequence = new Evdarel.Interfaces.SequenceCheat { Lable = cheat.ToString(), OnCheatEntered = new UnityEngine.Events.UnityEvent(), ActionSequence = actions.ToList() };
                sequence.OnCheatEntered.AddListener(() => screen.ActivateCheat((int)cheat));
                return sequence;
            }
            // Three pad sequences of four actions each: up, up, down, down for exhibition mode;
            // left, right, left, right for invincible; LB, RB, LB, RB for level up.
            sequences.Cheats = new System.Collections.Generic.List<Evdarel.Interfaces.SequenceCheat>
            {
                Sequence(OptionsRedeemCodeScreen.CheatEnum.EXHIBITION_MODE, RewiredConsts.Action.DPadUp, RewiredConsts.Action.DPadUp, RewiredConsts.Action.DPadDown, RewiredConsts.Action.DPadDown),
                Sequence(OptionsRedeemCodeScreen.CheatEnum.INVINCIBLE, RewiredConsts.Action.DPadLeft, RewiredConsts.Action.DPadRight, RewiredConsts.Action.DPadLeft, RewiredConsts.Action.DPadRight),
                Sequence(OptionsRedeemCodeScreen.CheatEnum.LEVELUP, RewiredConsts.Action.LB, RewiredConsts.Action.RB, RewiredConsts.Action.LB, RewiredConsts.Action.RB),
            };
            // The panel, with its CheatSequence, starts hidden, and the redeem screen is activated
            // last.
            screen.CheatPanel.gameObject.SetActive(false);
            redeem.SetActive(true);
        }
    }
}
