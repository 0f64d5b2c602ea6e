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
        const string ToMenu = "3 key Space\n4 press UISubmit\n";
        const string ToOptions = ToMenu + "5 click ButtonShowOptions\n";
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-input");

        static void Press(Controller c, string element)
        {
            RewiredDeviceStandIn.SetElement(c, element, 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetElement(c, element, 0f);
            EngineHost.RunFrames(2);
        }

        static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite?.name;
        static Transform Bindings(string cell) => GameObject.Find(cell).transform.GetChild(0);
        static Image Icon(Transform binding) => binding.GetChild(2).GetComponent<Image>();
        static Transform Binding(string cell, string icon) => Bindings(cell).Cast<Transform>().Single(b => Icon(b).sprite?.name == icon);
        static bool Fires(string element, int action)
        {
            RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, element, 1f);
            EngineHost.Frame();
            bool down = ReInput.players.GetPlayer(0).GetButtonDown(action);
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
            Press(pad, "A");
            Assert.True(ReWiredMouseHider.UsingController);
            Assert.Equal(("XboxOne/A", "XboxOne", false, false), (Sprite("SubmitPrompt"), Sprite("ControlsPicture"), Cursor.visible, module.allowMouseInput));

            Press(ReInput.controllers.Keyboard, "Return");
            Assert.False(ReWiredMouseHider.UsingController);
            Assert.Equal(("Keyboard/Return", "KeyboardAndMouse", true, true), (Sprite("SubmitPrompt"), Sprite("ControlsPicture"), Cursor.visible, module.allowMouseInput));
        });

        [Fact]
        public void OptionsRebindAKeyThatThenFiresTheActionAndTheResetHoldRestoresTheDefaults() => Isolated.Run(() =>
        {
            var run = new GameRun(InputScript.Parse(ToOptions + "6 click Binding(Clone)\n8 press Reset 2.5\n11 click button2"));
            run.Run(6.5f);
            Press(ReInput.controllers.Keyboard, "N");
            Assert.Equal("Keyboard/N", Icon(Bindings("KeyboardMapping").GetChild(0)).sprite.name);
            Assert.True(Fires("N", RewiredConsts.Action.ShootWeapon));
            Assert.False(Fires("Space", RewiredConsts.Action.ShootWeapon));

            EngineHost.RunSeconds(5f);
            Assert.Equal(GameModel.State.OPTIONS, GameView.Instance.CurrentState);
            Assert.True(Fires("Space", RewiredConsts.Action.ShootWeapon));
            Assert.False(Fires("N", RewiredConsts.Action.ShootWeapon));
            Assert.Equal("Keyboard/Space", Icon(Bindings("KeyboardMapping").GetChild(0)).sprite.name);
        });
    }
}
