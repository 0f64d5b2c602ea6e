using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class InputTests
    {
        [Fact]
        public void ButtonRecognizerShowsTheActionPressedOnTheJoystick() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                var r = new GameObject("Recognizer").AddComponent<ReWiredButtonRecognizer>();
                r.ActionID = r.gameObject.AddComponent<Text>();
                r.ActionName = new GameObject("Name").AddComponent<Text>();
                r.ActionDescriptve = new GameObject("Descriptive").AddComponent<Text>();
                r.HardwareName = new GameObject("Hardware").AddComponent<Text>();
                r.ButtonName = new GameObject("Button").AddComponent<Text>();
            });
            EngineHost.Boot();
            Joystick pad = RewiredDeviceStandIn.ConnectJoystick();
            EngineHost.Frame();
            var recognizer = Object.FindObjectOfType<ReWiredButtonRecognizer>();

            RewiredDeviceStandIn.SetAction(0, RewiredConsts.Action.SwitchWeapon, 1f, pad);
            EngineHost.RunFrames(3);
            Player player = ReInput.players.GetPlayer(0);
            Assert.True(player.GetButton(RewiredConsts.Action.SwitchWeapon));
            Assert.False(player.GetButtonDown(RewiredConsts.Action.SwitchWeapon));
            Assert.Equal(RewiredConsts.Action.SwitchWeapon.ToString(), recognizer.ActionID.text);
            Assert.Equal("SwitchWeapon", recognizer.ActionName.text);
            Assert.Contains("Right Trigger", recognizer.HardwareName.text);

            RewiredDeviceStandIn.SetAction(0, RewiredConsts.Action.SwitchWeapon, 0f, pad);
            EngineHost.Frame();
            Assert.True(player.GetButtonUp(RewiredConsts.Action.SwitchWeapon));
            EngineHost.Frame();
            Assert.False(player.GetButton(RewiredConsts.Action.SwitchWeapon));
        });
    }
}
