/*
 * Checks how the game switches between keyboard and pad: prompt sprites, the cursor, rebinding in
 * the options, and the saved controller choice. Tests boot through StartTests.Run or GameRun with
 * an input script, then drive devices directly and step frames. They read prompts by sprite name
 * and actions through the Rewired player. Press and Fires hold an element for exactly one frame
 * and then release it, so each call counts as a fresh press. Binding rows are found by their icon
 * sprite, which is also how a rebinding is checked.
 */
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using Rewired;
using Rewired.Integration.UnityUI;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Input mode, button prompts and rebinding through the start's scenes; pad and keyboard elements
    // come from the Rewired device stand-in.
    public class InputModeTests
    {
        const string ToMenu = StartTests.ToMainMenu;
        const string ToOptions = ToMenu + "5 click ButtonShowOptions\n";
        /// <summary>
        /// A fixed temp folder rather than one per process; the controller test deletes it first so
        /// the question is asked again.
        /// </summary>
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-input");

        /// <summary>
        /// The held frame produces the button-down; the two frames after it let the release and any
        /// UI reaction settle before the next check.
        /// </summary>
        static void Press(Controller c, string element)
        {
            RewiredDeviceStandIn.SetElement(c, element, 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetElement(c, element, 0f);
            EngineHost.RunFrames(2);
        }

        /// <summary>
        /// Returns null when the image has no sprite, so a missing prompt compares as null instead
        /// of throwing.
        /// </summary>
        static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite?.name;
        /// <summary>
        /// The mapping cell's first child holds one child per binding row.
        /// </summary>
        static Transform Bindings(string cell) => GameObject.Find(cell).transform.GetChild(0);
        /// <summary>
        /// A row's third child is the icon image, whose sprite names the bound element, for example
        /// Keyboard/Space.
        /// </summary>
        static Image Icon(Transform binding) => binding.GetChild(2).GetComponent<Image>();
        /// <summary>
        /// Single throws unless exactly one row shows that icon.
        /// </summary>
        static Transform Binding(string cell, string icon) => Bindings(cell).Cast<Transform>().Single(b => Icon(b).sprite?.name == icon);
        static bool Fires(string element, int action)
        {
            RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, element, 1f);
            EngineHost.Frame();
            // GetButtonDown is read in the press frame itself; the release frame after it makes
            // the next call's press a fresh down.
            bool down = ReInput.players.GetPlayer(RewiredConsts.Player.Player0).GetButtonDown(action);
            RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, element, 0f);
            EngineHost.Frame();
            return down;
        }

        [Fact]
        public void APadPressSwitchesThePromptsToThePadAndHidesTheCursorAndAKeyPressSwitchesBack() => Isolated.Run(() =>
        {
            StartTests.Run(ToMenu, 5f);
            var module = Object.FindObjectOfType<RewiredStandaloneInputModule>();
            Assert.Equal(("Keyboard/Return", "KeyboardAndMouse", true), (Sprite("SubmitPrompt"), Sprite("ControlsPicture"), Cursor.visible));

            Joystick pad = RewiredDeviceStandIn.ConnectJoystick();
            // One pad press switches everything to the pad: Xbox prompts, a hidden cursor, and
            // mouse input turned off in the UI module.
            Press(pad, "A");
            Assert.True(ReWiredMouseHider.UsingController);
            Assert.Equal(("XboxOne/A", "XboxOne", false, false), (Sprite("SubmitPrompt"), Sprite("ControlsPicture"), Cursor.visible, module.allowMouseInput));

            // Any key switches back and turns mouse input on again.
            Press(ReInput.controllers.Keyboard, "Return");
            Assert.False(ReWiredMouseHider.UsingController);
            Assert.Equal(("Keyboard/Return", "KeyboardAndMouse", true, true), (Sprite("SubmitPrompt"), Sprite("ControlsPicture"), Cursor.visible, module.allowMouseInput));
        });

        [Fact]
        public void OptionsRebindAKeyThatThenFiresTheActionAndTheResetHoldRestoresTheDefaults() => Isolated.Run(() =>
        {
            // The script opens the first binding row for listening at 6 s, holds Reset from 8 s
            // for 2.5 s, and clicks button2 at 11 s.
            var run = new GameRun(InputScript.Parse(ToOptions + "6 click Binding(Clone)\n8 press Reset 2.5\n11 click button2"));
            // Stops at 6.5 s, while the row is listening, so the N press below becomes its new
            // key.
            run.Run(6.5f);
            Press(ReInput.controllers.Keyboard, "N");
            Assert.Equal("Keyboard/N", Icon(Bindings("KeyboardMapping").GetChild(0)).sprite.name);
            Assert.True(Fires("N", RewiredConsts.Action.ShootWeapon));
            // N replaced Space for ShootWeapon rather than being added beside it.
            Assert.False(Fires("Space", RewiredConsts.Action.ShootWeapon));

            // Runs to 11.5 s, past the held Reset and the button2 click.
            EngineHost.RunSeconds(5f);
            Assert.Equal(GameModel.State.OPTIONS, GameView.Instance.CurrentState);
            Assert.True(Fires("Space", RewiredConsts.Action.ShootWeapon));
            Assert.False(Fires("N", RewiredConsts.Action.ShootWeapon));
            Assert.Equal("Keyboard/Space", Icon(Bindings("KeyboardMapping").GetChild(0)).sprite.name);

            // The reset button's OK resets them too.
            Bindings("KeyboardMapping").GetChild(0).GetComponent<Button>().onClick.Invoke();
            Press(ReInput.controllers.Keyboard, "N");
            GameObject.Find("OnResetButton").GetComponent<Button>().onClick.Invoke();
            // button2 answers the announcer's reset question.
            CydaNix.UI.Dialogue.Announcer.Instance.button2.onClick.Invoke();
            Assert.True(Fires("Space", RewiredConsts.Action.ShootWeapon));
        });
    

        // Pad-dependent parts follow connects and disconnects; losing the last pad forces keyboard mode.
        [Fact]
        public void PadDependentPartsFollowTheConnectedPadsAndLosingTheLastPadForcesKeyboard() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6.5 pad connect Sony_DualShock_4\n7 pad A\n8 pad disconnect", 6f);
            Transform pad = GameObject.Find("JoystickMapping").transform;
            var tab = pad.Find("PadTab").GetComponent<Button>();
            // At 6 s no pad exists: no reset info, the tab is off, the first child is hidden and
            // the second is shown.
            Assert.Equal((false, false, false, true), (GameObject.Find("PadResetInfo") != null, tab.enabled, pad.GetChild(0).gameObject.activeSelf, pad.GetChild(1).gameObject.activeSelf));

            // At 6.6 s, just after the connect at 6.5 s, all four flip.
            EngineHost.RunSeconds(0.6f);
            Assert.Equal((true, true, true, false), (GameObject.Find("PadResetInfo") != null, tab.enabled, pad.GetChild(0).gameObject.activeSelf, pad.GetChild(1).gameObject.activeSelf));
            // At 7.2 s, after the pad's A at 7 s, the prompts take the DualShock 4's PS4 set.
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(("PS4/A", "PS4"), (Sprite("SubmitPrompt"), Sprite("ControlsPicture")));

            // At 8.2 s, after the disconnect at 8 s, keyboard mode and its prompts return.
            EngineHost.RunSeconds(1f);
            Assert.False(ReWiredMouseHider.UsingController);
            Assert.Equal((false, false, "Keyboard/Return"), (GameObject.Find("PadResetInfo") != null, tab.enabled, Sprite("SubmitPrompt")));
        });

        // Each kind of pad, told by its name, gets its own prompts and picture; an unknown pad gets the
        // generic prompts and the Xbox picture.
        [Fact]
        public void EachPadKindGetsItsOwnPromptsAndPicture() => Isolated.Run(() =>
        {
            StartTests.Run(ToMenu + "5 pad connect Nintendo_Switch_Pro_Controller\n5.5 pad A\n6 pad connect 8Bitdo_SN30_Pro\n6.5 pad A\n7 pad connect USB_Gamepad\n7.5 pad A", 5.9f);
            // Each check falls 0.4 s after that pad's A press and before the next pad connects
            // half a second later.
            Assert.Equal(("Switch/A", "Switch"), (Sprite("SubmitPrompt"), Sprite("ControlsPicture")));
            EngineHost.RunSeconds(1f);
            Assert.Equal(("BitDo8/A", "BitDo8"), (Sprite("SubmitPrompt"), Sprite("ControlsPicture")));
            EngineHost.RunSeconds(1f);
            Assert.Equal(("Generic/A", "XboxOne"), (Sprite("SubmitPrompt"), Sprite("ControlsPicture")));
        });

        // On a PC in German: the PC's hint and legend picture in German, the quit button acting, the
        // consoles' on-screen keyboards hidden.
        [Fact]
        public void PlatformPartsTakeThePCsSetInTheSystemsLanguage() => Isolated.Run(() =>
        {
            // Set before the run, so the start already sees German.
            Application.systemLanguage = SystemLanguage.German;
            StartTests.Run(ToOptions, 3.5f);
            // At 3.5 s, before the menu, the any-key hint is in German.
            Assert.Equal("Beliebige Taste drücken", GameObject.Find("PressAnyKey").GetComponent<Text>().text);
            EngineHost.RunSeconds(1f);
            Assert.True(GameObject.Find("ButtonQuit").GetComponent<Button>().interactable);
            EngineHost.RunSeconds(1.5f);
            // By 6 s the options show the PC legend in German.
            Assert.Equal("Legend/German/PC", Sprite("ControlsLegend"));
            Assert.False(Object.FindObjectOfType<BFPS4OnScreenInput>(true).gameObject.activeSelf || Object.FindObjectOfType<BFXboxOneOnScreenInput>(true).gameObject.activeSelf);
        });

        // A key bound to another action of the map is a conflict, and no key within 3 s a timeout:
        // both keep the binding and its icon and give the UI back.
        [Fact]
        public void AConflictingKeyOrNoKeyKeepsTheBinding() => Isolated.Run(() =>
        {
            StartTests.Run(ToOptions + "6 click Binding(Clone)", 6.5f);
            var events = Object.FindObjectOfType<EventSystem>();
            // F is already bound to ShootHarpoon, so the listening ShootWeapon row rejects it.
            Press(ReInput.controllers.Keyboard, "F");
            Assert.True(events.enabled);
            Assert.True(Fires("Space", RewiredConsts.Action.ShootWeapon));
            Assert.True(Fires("F", RewiredConsts.Action.ShootHarpoon));
            Transform shoot = Binding("KeyboardMapping", "Keyboard/Space");

            shoot.GetComponent<Button>().onClick.Invoke();
            // While a row listens, the event system is off and the row's icon is Blank.
            Assert.False(events.enabled);
            Assert.Equal("Blank", Icon(shoot).sprite.name);
            // 3.2 s passes the timeout.
            EngineHost.RunSeconds(3.2f);
            Assert.True(events.enabled);
            Assert.Equal("Keyboard/Space", Icon(shoot).sprite.name);
        });

        // The pad screen (next tab) takes only pad elements: a key is ignored, a pad button is bound.
        [Fact]
        public void ThePadScreenBindsPadButtonsAndIgnoresKeys() => Isolated.Run(() =>
        {
            var run = new GameRun(InputScript.Parse(ToOptions + "7 press NextTab"));
            Joystick joystick = null;
            // Connects one joystick on the first frame after 5.5 s. The ??= stops the handler from
            // connecting another, and it keeps the joystick for the presses below.
            EngineHost.BeforeFrame += () => joystick ??= Time.unscaledTime > 5.5f ? RewiredDeviceStandIn.ConnectJoystick() : null;
            run.Run(8f);
            // The pad row bound to Right Trigger, which fires ShootWeapon before the rebinding.
            Transform shoot = Binding("JoystickMapping", "XboxOne/Right Trigger");
            var events = Object.FindObjectOfType<EventSystem>();
            shoot.GetComponent<Button>().onClick.Invoke();
            Press(ReInput.controllers.Keyboard, "N");
            // Still listening: the key did not bind, so the event system stays off.
            Assert.False(events.enabled);
            Press(joystick, "Back");
            Assert.Equal("XboxOne/Back", Icon(shoot).sprite.name);
            Player player = ReInput.players.GetPlayer(RewiredConsts.Player.Player0);
            // Back alone now fires ShootWeapon; once it is released, Right Trigger no longer does.
            RewiredDeviceStandIn.SetElement(joystick, "Back", 1f);
            EngineHost.Frame();
            Assert.True(player.GetButton(RewiredConsts.Action.ShootWeapon));
            RewiredDeviceStandIn.SetElement(joystick, "Back", 0f);
            RewiredDeviceStandIn.SetElement(joystick, "Right Trigger", 1f);
            EngineHost.Frame();
            Assert.False(player.GetButton(RewiredConsts.Action.ShootWeapon));
        });

        // The controller question's answer is saved ("usecontrollerasked", "usingcontroller") and the
        // next start comes up in that mode (a pad plugged in from its first frame).
        [Fact]
        public void TheControllerAnswerIsSavedAndRestoredAtTheNextStart()
        {
            // Deletes prefs left from earlier runs so the controller question is asked on this
            // start.
            if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
            Isolated.Run(() =>
            {
                // The pad connects at 1 s, a key at 3 s moves on from the splash screen, and the
                // yes answer comes at 4 s.
                var run = StartTests.Run("1 pad connect Xbox_One\n3 key Space\n4 click YesUseController", 5f, Prefs);
                Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN, GameModel.State.USECONTROLLER_MODAL_SCREEN, GameModel.State.START }, run.States);
                Assert.Equal((1, 1, false), (SingletonPlayerPrefs.Instance.GetInt("usecontrollerasked", 0), SingletonPlayerPrefs.Instance.GetInt("usingcontroller", 0), Cursor.visible));
            });
            Isolated.Run(() =>
            {
                // Connects a pad whenever none is present, so one is there from the first frame;
                // the empty script only runs the start for 3 s.
                EngineHost.BeforeFrame += () => { if (ReInput.controllers.joystickCount == 0) RewiredDeviceStandIn.ConnectJoystick(); };
                StartTests.Run("", 3f, Prefs);
                Assert.True(ReWiredMouseHider.UsingController);
                Assert.False(Cursor.visible);

                // The options' switch writes "on"/"off" as text, but the answered question makes it write the number after.
                var gameplay = Object.FindObjectOfType<OptionsGameplayScreen>(true);
                // Turning the option off reads back as 0, shows the cursor, and leaves the hideon
                // toggle off.
                gameplay.SetUseController(false);
                gameplay.LoadGameplayOptions();
                Assert.Equal((0, true, false), (SingletonPlayerPrefs.Instance.GetInt("usingcontroller", 1), Cursor.visible, gameplay.UseControllerToggle.Find("hideon").GetComponent<Toggle>().isOn));
            });
        }
    }
}
