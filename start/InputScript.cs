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
    //   2.5 key Space          a keyboard key pressed for one frame (the engine's Input and Rewired's keyboard)
    //   3 pad A 0.2            a gamepad element pressed for one frame or the given seconds (a pad is connected on first use)
    //   3 press UISubmit 0.2   a Rewired action of player 0 held for the given seconds (default one frame)
    //   3 press 1 Submit       the same for the Rewired player of that number
    //   4 click ButtonStartGame   a click on the active button or toggle of that name
    //   5 type NameInput Amelia   text typed into the active input field (or a value set on the slider) of that name
    // Blank lines and lines starting with # are skipped.
    public sealed class InputScript
    {
        readonly List<(float time, string verb, string[] args)> _steps = new List<(float, string, string[])>();
        readonly List<(float until, Action release)> _held = new List<(float, Action)>();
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
                script._steps.Add((float.Parse(parts[0], CultureInfo.InvariantCulture), parts[1], parts.Skip(2).ToArray()));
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
                    bool engineKey = Enum.TryParse(args[0], out KeyCode key), rewiredKey = ReInput.controllers.Keyboard.ElementIdentifiers.Any(e => e.name == args[0]);
                    if (!engineKey && !rewiredKey) throw new FormatException("unknown key: " + args[0]);
                    if (engineKey) EngineHost.SetKey(key, true);
                    if (rewiredKey) RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, args[0], 1f);
                    _held.Add((now + 0.001f, () =>
                    {
                        if (engineKey) EngineHost.SetKey(key, false);
                        if (rewiredKey) RewiredDeviceStandIn.SetElement(ReInput.controllers.Keyboard, args[0], 0f);
                    }));
                    break;
                case "pad":
                    _pad ??= RewiredDeviceStandIn.ConnectJoystick();
                    string element = args[0];
                    RewiredDeviceStandIn.SetElement(_pad, element, 1f);
                    _held.Add((now + (args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0.001f), () => RewiredDeviceStandIn.SetElement(_pad, element, 0f)));
                    break;
                case "press":
                    int player = args.Length > 1 && int.TryParse(args[0], out int p) ? p : 0;
                    if (player != 0 || args[0] == "0") args = args.Skip(1).ToArray();
                    string action = args[0];
                    float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0.001f;
                    RewiredDeviceStandIn.SetAction(player, action, 1f);
                    _held.Add((now + seconds, () => RewiredDeviceStandIn.SetAction(player, action, 0f)));
                    break;
                case "click":
                    GameObject target = Named(args[0], typeof(Selectable));
                    ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                    break;
                case "type":
                    GameObject field = Named(args[0], typeof(Selectable));
                    if (field.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(args[1], CultureInfo.InvariantCulture);
                    else field.GetComponent<InputField>().text = string.Join(" ", args.Skip(1));
                    break;
                default:
                    throw new FormatException("unknown input verb: " + verb);
            }
        }

        static GameObject Named(string name, Type control)
        {
            // Only a control on a shown canvas can be clicked, as the UI's raycaster would hit it.
            foreach (Component c in UnityEngine.Object.FindObjectsOfType(control))
                if (c.gameObject.name == name && c.GetComponentsInParent<Canvas>().All(canvas => canvas.enabled)) return c.gameObject;
            throw new InvalidOperationException("no " + control.Name + " named " + name + " on a shown canvas");
        }
    }
}
