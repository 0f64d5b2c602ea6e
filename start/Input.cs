/*
 * Builds the input side of the menus. An InputMode object holds the controller switcher and one
 * icon set per controller family, each set made of sprites named <set>/<element>, plus the table
 * InputImages reads. It also sets the quit button's platform rule, the start screen's
 * press-any-key hint, a prompts canvas and the modal that asks about using a controller. Last
 * comes the options' controls screen: a carousel with a keyboard cell and a pad cell, both built
 * from one binding prefab. It looks up MainMenuScreen and StartMenuScreen by type, so those
 * screens have to exist before it runs.
 */
using System.Collections.Generic;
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
        /// <summary>
        /// Names of the twenty pad elements; every pad icon set gets one sprite for each, in this
        /// order.
        /// </summary>
        const string PadElements = "A,B,X,Y,Left Shoulder,Right Shoulder,Left Trigger,Right Trigger,Back,Start,Left Stick Button,Right Stick Button,D-Pad Up,D-Pad Right,D-Pad Down,D-Pad Left,Left Stick X,Left Stick Y,Right Stick X,Right Stick Y";

        // One icon a controller element, named "<set>/<element>".
        static VisualButtonMapData Icons(string set, params string[] elements)
        {
            // A ScriptableObject made at run time. For example, Icons("Generic", "A") holds one
            // mapping whose sprite is named Generic/A.
            var data = ScriptableObject.CreateInstance<VisualButtonMapData>();
            data.name = set;
            data.Mappings = elements.Select(e => new ReWiredSpriteMapping { ReWiredButtonName = e, Icon = new Sprite { name = set + "/" + e } }).ToList();
            return data;
        }

        /// <summary>
        /// A Sprite carrying only a name, which is how the pictures here are told apart.
        /// </summary>
        static Sprite Picture(string name) => new Sprite { name = name };

        static partial void BuildInputScreens()
        {
            var mode = new GameObject("InputMode");
            mode.AddComponent<AutoControlSwitcher>();
            var mapper = mode.AddComponent<VisualButtonMapper>();
            string[] pad = PadElements.Split(',');
            mapper.XboxOne = Icons("XboxOne", pad);
            mapper.PS4 = Icons("PS4", pad);
            mapper.Switch = Icons("Switch", pad);
            mapper.BitDo8 = Icons("BitDo8", pad);
            mapper.Generic = Icons("Generic", pad);
            // The keyboard set uses the element names Rewired reports for the keyboard, so its
            // icons follow Rewired's keyboard elements rather than PadElements.
            mapper.Keyboard = Icons("Keyboard", ReInput.controllers.Keyboard.ElementIdentifiers.Select(e => e.name).ToArray());
            mapper.UnknownButton = Picture("Unknown");
            // The icon table by controller, the keyboard's first as the fallback.
            mode.AddComponent<InputImages>().InputImageRelations = new[] { ("None", mapper.Keyboard), ("XboxOne", mapper.XboxOne), ("PS4", mapper.PS4), ("Switch", mapper.Switch), ("BitDo8", mapper.BitDo8), ("Generic", mapper.Generic) }
                .Select(set => new ControlerSource { ControllerName = set.Item1, InputImageRelations = set.Item2.Mappings.Select(m => new ControlerSource.NamedImage { ButtonName = m.ReWiredButtonName, image = m.Icon }).ToList() }).ToList();
            mode.AddComponent<ConsoleMouseDisabler>();

            // The platform parts of the menus, here on a PC: the quit button only acts on a PC or Mac, and
            // the start screen's hint and the controls' legend picture read their set for the PC in the
            // saved (or the system's) language. The main menu's SwitchControllerAssignment (the Switch's
            // controller applet) is made from its field with the main menu.
            var quit = UnityEngine.Object.FindObjectOfType<MainMenuScreen>(true).transform.Find("ButtonQuit").gameObject.AddComponent<PlatformDependentInteractable>();
            quit.AllowOnPS4 = quit.AllowOnXboxOne = quit.AllowOnSwitch = false;
            // The hint is a Text under the start menu, found even when inactive; its private
            // textComponent is set by reflection to that same Text.
            var hint = Node("PressAnyKey", UnityEngine.Object.FindObjectOfType<StartMenuScreen>(true).transform, typeof(Text)).AddComponent<PlatformSpecificManualSystemLanguageLocalizer>();
            typeof(PlatformSpecificManualSystemLanguageLocalizer).GetField("textComponent", Fields).SetValue(hint, hint.GetComponent<Text>());
            // Each set pairs a language with two wordings: the pad one in FieldText and the PC or
            // Mac one in LanguageKeyPCMac.
            hint.Sets = new List<PlatformSpecificSystemLanguageTextSet>
            {
                new PlatformSpecificSystemLanguageTextSet { Language = SystemLanguage.English, FieldText = "Press any button", LanguageKeyPCMac = "Press any key" },
                new PlatformSpecificSystemLanguageTextSet { Language = SystemLanguage.German, FieldText = "Beliebigen Knopf drücken", LanguageKeyPCMac = "Beliebige Taste drücken" },
            };

            // Shown in the start, main menu and options states; the submit prompt follows the
            // UISubmit action's icon.
            var prompts = Screen("PromptsCanvas", GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.OPTIONS);
            Node("SubmitPrompt", prompts.transform, typeof(Image)).AddComponent<VisualButtonDisplay>().SetActionID(RewiredConsts.Action.UISubmit);
            // One picture per device family; ManualVisualButtonDisplay chooses which one shows.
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
            // PadResetInfo is the target of a count-dependent object whose private
            // minControllerCount is 1, a threshold of one connected controller.
            var padCount = Node("PadPrompts", screen.transform).AddComponent<ControllerCountDependentGameObject>();
            padCount.Target = Node("PadResetInfo", padCount.transform);
            typeof(ControllerCountDependentGameObject).GetField("minControllerCount", Fields).SetValue(padCount, 1);
            // The Panel is the canvas's first child and starts hidden; the carousel goes into the
            // safe area wrapper inside it.
            Transform panel = screen.transform.GetChild(0);
            panel.gameObject.SetActive(false);
            var carousel = Node("Carousel", panel.GetChild(0));
            Transform content = Node("Content", Node("Viewport", carousel.transform).transform).transform;
            var scaler = Wire(carousel.AddComponent<ContinousScrollItemScaler>(), "BackButtonLink", "OnScreenControllerPS4", "OnScreenControllerXboxOne");
            // The consoles' on-screen keyboards, hidden on a PC or Mac.
            scaler.OnScreenControllerPS4 = Wire(Node("OnScreenControllerPS4", carousel.transform, typeof(PlatformDependantGameObject)).AddComponent<BFPS4OnScreenInput>());
            scaler.OnScreenControllerXboxOne = Wire(Node("OnScreenControllerXboxOne", carousel.transform, typeof(PlatformDependantGameObject)).AddComponent<BFXboxOneOnScreenInput>());
            // GetComponentsInChildren with true includes inactive objects, so both on-screen
            // inputs are disallowed on PC or Mac.
            foreach (var console in carousel.GetComponentsInChildren<PlatformDependantGameObject>(true)) console.AllowOnPCMac = false;
            // This linear curve is shared by reference with every mapping cell below through
            // ScrollAdjustEasing.
            scaler.ScrollEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // listenForReset is private, hence the reflection.
            typeof(ContinousScrollItemScaler).GetField("listenForReset", Fields).SetValue(scaler, true);

            // The binding button prefab, made without a parent: a Label Text with a fresh
            // LocalizerModel, a Frame, and an Icon that displays a button image. Both mapping
            // cells use it.
            var binding = Node("Binding", null, typeof(Button));
            Node("Label", binding.transform, typeof(Text)).AddComponent<LocalizerView>().Model = new LocalizerModel();
            Node("Frame", binding.transform);
            Node("Icon", binding.transform, typeof(Image)).AddComponent<VisualButtonDisplay>();
            EngineHost.MakeAsset(binding);

            // The legend: the fire action's name and icon, and a picture of the controls in the language.
            var legend = Node("FireWeapon1Legend", panel, typeof(Text)).AddComponent<DisplayInputButton>();
            legend.CustomPlayerAction = DisplayInputButton.CustomPlayerActions.FireWeapon1;
            legend.TargetImage = Node("Icon", legend.transform, typeof(Image)).GetComponent<Image>();
            var legendPicture = Node("ControlsLegend", panel, typeof(Image)).AddComponent<PlatformSpecificManualImageLanguageLocalizer>();
            // As with the hint, the private imageComponent points at the legend's own Image, and
            // each set holds a pad picture and a PC picture for one language.
            typeof(PlatformSpecificManualImageLanguageLocalizer).GetField("imageComponent", Fields).SetValue(legendPicture, legendPicture.GetComponent<Image>());
            legendPicture.Sets = new List<PlatformSpecificSystemLanguageImageSet>
            {
                new PlatformSpecificSystemLanguageImageSet { Language = SystemLanguage.English, FieldText = Picture("Legend/English"), LanguageKeyPCMac = Picture("Legend/English/PC") },
                new PlatformSpecificSystemLanguageImageSet { Language = SystemLanguage.German, FieldText = Picture("Legend/German"), LanguageKeyPCMac = Picture("Legend/German/PC") },
            };

            // Content's children end up as Start, KeyboardMapping, JoystickMapping, End, so the
            // empty cells keep the two real cells off the carousel's ends.
            Node("Start", content, typeof(ScrollBladeConfiguration));
            foreach (var type in new[] { ControllerType.Keyboard, ControllerType.Joystick })
            {
                // The cell is named from the enum, e.g. KeyboardMapping.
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
            // content.GetChild(2) is the JoystickMapping cell (0 is Start, 1 is KeyboardMapping),
            // so the pad tab button goes into the pad cell.
            Node("PadTab", content.GetChild(2), typeof(Button)).AddComponent<ControllerDependentInteractable>();
            Node("End", content, typeof(ScrollBladeConfiguration));
        }
    }
}
