using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Localization;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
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

        // The keyboard rebinding screen lists the flight bindings; clicking ShootWeapon's button and
        // pressing K rebinds it, so the button shows K's icon and the action follows K, not Space.
        [Fact]
        public void MappingScreenRebindsAnActionToTheNextPressedKey() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                GameScene.Build();
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var keys = ScriptableObject.CreateInstance<VisualButtonMapData>();
                keys.Mappings = new List<ReWiredSpriteMapping> { new() { ReWiredButtonName = "Space", Icon = new Sprite { name = "Space" } }, new() { ReWiredButtonName = "K", Icon = new Sprite { name = "K" } } };
                new GameObject("Icons").AddComponent<VisualButtonMapper>().Keyboard = keys;
                var canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler));
                var panel = new GameObject("Panel");
                panel.transform.SetParent(canvas.transform);
                new GameObject("safeAreaWrapper").transform.SetParent(panel.transform);
                var ui = canvas.AddComponent<UICanvas>();
                ui.ActivationStates = ui.IgnoreStates = ui.BlockStates = new List<GameModel.State>();
                ui.SubCanvases = new UISubCanvas[0];
                ui.enabled = false;
                canvas.AddComponent<ContinousScrollItemScaler>().enabled = false;
                var button = new GameObject("Binding", typeof(Button));
                new GameObject("Label", typeof(Text), typeof(LocalizerView)).transform.SetParent(button.transform);
                new GameObject("Frame").transform.SetParent(button.transform);
                new GameObject("Icon", typeof(Image), typeof(VisualButtonDisplay)).transform.SetParent(button.transform);
                button.GetComponentInChildren<LocalizerView>().Model = new LocalizerModel();
                EngineHost.MakeAsset(button);
                var screen = new GameObject("Mapping");
                screen.SetActive(false);
                screen.transform.SetParent(canvas.transform);
                var list = new GameObject("List", typeof(RectTransform));
                list.transform.SetParent(screen.transform);
                new GameObject("NoController").transform.SetParent(screen.transform);
                var mapping = screen.AddComponent<ControllerMappingController>();
                mapping.HardwareControllerType = ControllerType.Keyboard;
                mapping.Container = (RectTransform)list.transform;
                mapping.ButtonPrefab = button;
            });
            EngineHost.Boot();
            EngineHost.Frame();
            GameObject.Find("Canvas").transform.Find("Mapping").gameObject.SetActive(true);
            EngineHost.Frame();
            Image Icon(Transform b) => b.GetChild(2).GetComponent<Image>();
            var shoot = GameObject.Find("List").transform.Cast<Transform>().Single(b => Icon(b).sprite?.name == "Space");
            Keyboard keyboard = ReInput.controllers.Keyboard;
            Player player = ReInput.players.GetPlayer(0);
            var events = EventSystem.current;

            shoot.GetComponent<Button>().onClick.Invoke();
            Assert.False(events.enabled);
            RewiredDeviceStandIn.SetElement(keyboard, "K", 1f);
            EngineHost.Frame();
            Assert.Equal("K", Icon(shoot).sprite.name);
            RewiredDeviceStandIn.SetElement(keyboard, "K", 0f);
            EngineHost.RunFrames(2);
            Assert.True(events.enabled);

            RewiredDeviceStandIn.SetElement(keyboard, "Space", 1f);
            EngineHost.Frame();
            Assert.False(player.GetButton(RewiredConsts.Action.ShootWeapon));
            RewiredDeviceStandIn.SetElement(keyboard, "Space", 0f);
            RewiredDeviceStandIn.SetElement(keyboard, "K", 1f);
            EngineHost.Frame();
            Assert.True(player.GetButtonDown(RewiredConsts.Action.ShootWeapon));
        });
    }
}
