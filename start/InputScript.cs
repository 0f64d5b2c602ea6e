using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    // The device stand-in: a script of timed input actions, one a line, "<seconds> <verb> <args>":
    //   2.5 key Space 0.5      a keyboard key held for one frame or the given seconds (the engine's Input and Rewired's keyboard)
    //   3 pad A 0.2            a gamepad element held for one frame or the given seconds (a pad is connected on first use)
    //   3 pad Left_Stick_X 1 -0.6   ... at the given value (default 1; '_' stands for a space in key, element and pad names)
    //   3 pad connect DualShock_4   connects a pad of that name in place of the script's pad; "pad disconnect" unplugs it
    //   3 press UISubmit 0.2   a Rewired action of player 0 held for the given seconds (default one frame)
    //   3 press MoveHorizontal 1.5 -0.6   ... at the given value (default 1)
    //   3 press 1 Submit       the same for the Rewired player of that number
    //   3 mouse 960 540 0 0.2  moves the mouse to the screen point, and holds the given button (0 left, 1 right, 2 middle)
    //   3 focus off            the window loses (off) or gets (on) the focus
    //   4 click ButtonStartGame   a click (pointer down, up, click) on the active button or toggle of that name
    //   4 click Pair/hideon#2     a name may end with its parents' names before it, and #n takes the n-th such control
    //   5 type NameInput Amelia   text typed into the active input field (or a value set on the slider) of that name
    // Blank lines and lines starting with # are skipped.
    public sealed class InputScript
    {
        readonly List<(float time, string verb, string[] args)> _steps = new List<(float, string, string[])>();
        readonly List<(float until, Action release)> _held = new List<(float, Action)>();
        readonly List<Action> _ui = new List<Action>();
        int _next;
        Joystick _pad;

        public float Length => _steps.Count == 0 ? 0f : _steps.Max(s => s.time);

        public static InputScript Parse(string text)
        {
            var script = new InputScript();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) throw new FormatException("input script line needs '<seconds> <verb> <args>': " + line);
                script._steps.Add((float.Parse(parts[0], CultureInfo.InvariantCulture), parts[1], parts.Skip(2).TakeWhile(a => !a.StartsWith("#")).ToArray()));
            }
            script._steps.Sort((a, b) => a.time.CompareTo(b.time));
            return script;
        }

        public static InputScript Load(string path) => Parse(File.ReadAllText(path));

        // Called before each frame: releases what was held long enough and applies the steps that are due.
        public void Apply(float now)
        {
            foreach (var h in _held.Where(h => h.until <= now).ToList())
            {
                _held.Remove(h);
                h.release();
            }
            while (_next < _steps.Count && _steps[_next].time <= now)
            {
                var step = _steps[_next++];
                Console.WriteLine("[input] " + step.verb + " " + string.Join(" ", step.args));
                Run(step.verb, step.args, now);
            }
        }

        void Run(string verb, string[] args, float now)
        {
            switch (verb)
            {
                case "key":
                    string keyName = args[0].Replace('_', ' ');
                    bool engineKey = Enum.TryParse(args[0].Replace("_", ""), out KeyCode key), rewiredKey = ReInput.controllers.Keyboard.ElementIdentifiers.Any(e => e.name == keyName);
                    if (!engineKey && !rewiredKey) throw new FormatException("unknown key: " + args[0]);
                    Hold(now, Number(args, 1, 0.001f), held =>
                    {
                        if (engineKey) EngineHost.SetKey(key, held);
                        if (rewiredKey) RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, keyName, held ? 1f : 0f);
                    });
                    break;
                case "pad" when args[0] == "connect":
                    if (_pad != null) RewiredDeviceStandIn.DisconnectJoystick(_pad);
                    _pad = RewiredDeviceStandIn.ConnectJoystick(string.Join(" ", args.Skip(1)).Replace('_', ' '));
                    break;
                case "pad" when args[0] == "disconnect":
                    if (_pad != null) RewiredDeviceStandIn.DisconnectJoystick(_pad);
                    _pad = null;
                    break;
                case "pad":
                    _pad ??= RewiredDeviceStandIn.ConnectJoystick();
                    Joystick pad = _pad;
                    string element = args[0].Replace('_', ' ');
                    float padValue = Number(args, 2, 1f);
                    Hold(now, Number(args, 1, 0.001f), held => RewiredDeviceStandIn.SetElement(pad, element, held ? padValue : 0f));
                    break;
                case "press":
                    int player = args.Length > 1 && int.TryParse(args[0], out int p) ? p : 0;
                    if (player != 0 || args[0] == "0") args = args.Skip(1).ToArray();
                    string action = args[0];
                    float value = Number(args, 2, 1f);
                    Hold(now, Number(args, 1, 0.001f), held => RewiredDeviceStandIn.SetAction(player, action, held ? value : 0f));
                    break;
                case "mouse":
                    EngineHost.SetMousePosition(new Vector3(Number(args, 0, 0f), Number(args, 1, 0f), 0f));
                    if (args.Length < 3) break;
                    int button = int.Parse(args[2], CultureInfo.InvariantCulture);
                    string buttonName = new[] { "Left", "Right", "Middle" }[button] + " Mouse Button";
                    Hold(now, Number(args, 3, 0.001f), held =>
                    {
                        EngineHost.SetMouseButton(button, held);
                        RewiredDeviceStandIn.SetElement(RewiredDeviceStandIn.Mouse, buttonName, held ? 1f : 0f);
                    });
                    break;
                case "focus":
                    EngineHost.SetFocus(args[0] == "on");
                    break;
                case "click":
                case "type":
                    _ui.Add(() => Ui(verb, args));
                    break;
                default:
                    throw new FormatException("unknown input verb: " + verb);
            }
        }

        // The EventSystem sends the pointer's events in its Update, after the frame's physics steps.
        public void ApplyUi()
        {
            foreach (Action a in _ui.ToArray()) a();
            _ui.Clear();
        }

        void Ui(string verb, string[] args)
        {
            if (verb == "click")
            {
                GameObject target = Named(args[0], typeof(Selectable));
                if (target == null) return;
                var pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
            }
            else
            {
                GameObject field = Named(args[0], typeof(Selectable));
                if (field == null) return;
                if (field.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(args[1], CultureInfo.InvariantCulture);
                else field.GetComponent<InputField>().text = string.Join(" ", args.Skip(1));
            }
        }

        static float Number(string[] args, int index, float otherwise) => args.Length > index ? float.Parse(args[index], CultureInfo.InvariantCulture) : otherwise;

        // Sets the input now and takes it back after the given seconds.
        void Hold(float now, float seconds, Action<bool> set)
        {
            set(true);
            _held.Add((now + seconds, () => set(false)));
        }

        static GameObject Named(string path, Type control)
        {
            int hash = path.LastIndexOf('#');
            int nth = hash > 0 ? int.Parse(path.Substring(hash + 1), CultureInfo.InvariantCulture) : 1;
            string[] names = (hash > 0 ? path.Substring(0, hash) : path).Split('/');
            // Only a control on a shown canvas can be clicked, as the UI's raycaster would hit it.
            var shown = UnityEngine.Object.FindObjectsOfType(control).Cast<Component>()
                .Where(c => PathEndsWith(c.transform, names) && c.GetComponentsInParent<Canvas>().All(canvas => canvas.enabled)).ToList();
            if (shown.Count >= nth) return shown[nth - 1].gameObject;
            // A click or text on a control that isn't shown goes nowhere, as a player's would.
            Console.WriteLine("[input] no " + control.Name + " named " + path + " on a shown canvas");
            return null;
        }

        static bool PathEndsWith(Transform t, string[] names)
        {
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != names[i]) return false;
            return true;
        }
    }
}
