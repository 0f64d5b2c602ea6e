using System.Linq;
using Evdarel;
using Evdarel.Localization;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The input mode (keyboard or pad), the button prompts and the controls screens of the options.
    public static partial class Scenes
    {
        const string PadElements = "A,B,X,Y,Left Shoulder,Right Shoulder,Left Trigger,Right Trigger,Back,Start,Left Stick Button,Right Stick Button,D-Pad Up,D-Pad Right,D-Pad Down,D-Pad Left,Left Stick X,Left Stick Y,Right Stick X,Right Stick Y";

        // One icon a controller element, named "<set>/<element>".
        static VisualButtonMapData Icons(string set, params string[] elements)
        {
            var data = ScriptableObject.CreateInstance<VisualButtonMapData>();
            data.name = set;
            data.Mappings = elements.Select(e => new ReWiredSpriteMapping { ReWiredButtonName = e, Icon = new Sprite { name = set + "/" + e } }).ToList();
            return data;
        }

        static Sprite Picture(string name) => new Sprite { name = name };

        static partial void BuildInputScreens()
        {
            var mode = new GameObject("InputMode");
            mode.AddComponent<ReWiredMouseHider>();
            mode.AddComponent<AutoControlSwitcher>();
            var mapper = mode.AddComponent<VisualButtonMapper>();
            string[] pad = PadElements.Split(',');
            mapper.XboxOne = Icons("XboxOne", pad);
            mapper.PS4 = Icons("PS4", pad);
            mapper.Switch = Icons("Switch", pad);
            mapper.BitDo8 = Icons("BitDo8", pad);
            mapper.Generic = Icons("Generic", pad);
            mapper.Keyboard = Icons("Keyboard", ReInput.controllers.Keyboard.ElementIdentifiers.Select(e => e.name).ToArray());
            mapper.UnknownButton = Picture("Unknown");

            var prompts = Screen("PromptsCanvas", GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.OPTIONS);
            Node("SubmitPrompt", prompts.transform, typeof(Image)).AddComponent<VisualButtonDisplay>().SetActionID(RewiredConsts.Action.UISubmit);
            var controls = Node("ControlsPicture", prompts.transform, typeof(Image)).AddComponent<ManualVisualButtonDisplay>();
            controls.KeybaordAndMouse = Picture("KeyboardAndMouse");
            controls.XboxOne = Picture("XboxOne");
            controls.PS4 = Picture("PS4");
            controls.Switch = Picture("Switch");
            controls.BitDo8 = Picture("BitDo8");

            var ask = Screen("ControllerModalCanvas", GameModel.State.USECONTROLLER_MODAL_SCREEN);
            Buttons(Node("ControllerModalScreen", ask.transform).AddComponent<ControllerModalScreen>(), "YesUseController", "NoDontUseController");

            // The controls screen: a carousel of the keyboard and the pad bindings, padded by an empty cell at each end.
            var screen = Screen("ControlsCanvas", GameModel.State.OPTIONS);
            var padCount = Node("PadPrompts", screen.transform).AddComponent<ControllerCountDependentGameObject>();
            padCount.Target = Node("PadResetInfo", padCount.transform);
            typeof(ControllerCountDependentGameObject).GetField("minControllerCount", Fields).SetValue(padCount, 1);
            Transform panel = screen.transform.GetChild(0);
            panel.gameObject.SetActive(false);
            var carousel = Node("Carousel", panel.GetChild(0));
            Transform content = Node("Content", Node("Viewport", carousel.transform).transform).transform;
            var scaler = Wire(carousel.AddComponent<ContinousScrollItemScaler>(), "BackButtonLink", "OnScreenControllerPS4", "OnScreenControllerXboxOne");
            scaler.ScrollEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            typeof(ContinousScrollItemScaler).GetField("listenForReset", Fields).SetValue(scaler, true);

            var binding = Node("Binding", null, typeof(Button));
            Node("Label", binding.transform, typeof(Text)).AddComponent<LocalizerView>().Model = new LocalizerModel();
            Node("Frame", binding.transform);
            Node("Icon", binding.transform, typeof(Image)).AddComponent<VisualButtonDisplay>();
            EngineHost.MakeAsset(binding);

            Node("Start", content, typeof(ScrollBladeConfiguration));
            foreach (var type in new[] { ControllerType.Keyboard, ControllerType.Joystick })
            {
                var cell = Node(type + "Mapping", content, typeof(ScrollBladeConfiguration));
                var list = Node("List", cell.transform);
                Node("ConnectAPad", cell.transform);
                var mapping = cell.AddComponent<ControllerMappingController>();
                mapping.HardwareControllerType = type;
                mapping.Container = (RectTransform)list.transform;
                mapping.ButtonPrefab = binding;
                mapping.BlankButton = Picture("Blank");
                mapping.ScrollAdjustEasing = scaler.ScrollEasing;
            }
            Node("PadTab", content.GetChild(2), typeof(Button)).AddComponent<ControllerDependentInteractable>();
            Node("End", content, typeof(ScrollBladeConfiguration));
        }
    }
}
