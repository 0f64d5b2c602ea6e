// Stand-in for Rewired's controllers, controller maps and action element maps (Rewired plug-in stand-in).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    /// <summary>
    /// Rewired's ControllerType also has a Custom member, which this stub lacks.
    /// </summary>
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public enum AxisRange { Full, Positive, Negative }

    public class ControllerElementIdentifier
    {
        public int id { get; }
        public string name { get; }

        internal ControllerElementIdentifier(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    public class Controller
    {
        static int activityCount;
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();
        internal int lastActive;

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }
        public IList<ControllerElementIdentifier> ElementIdentifiers { get; }

        internal Controller(int id, string name, ControllerType type, string[] elements)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            ElementIdentifiers = elements.Select((n, i) => new ControllerElementIdentifier(i, n)).ToList().AsReadOnly();
        }

        internal float Get(string element)
        {
            return values.TryGetValue(element, out float v) ? v : 0f;
        }

        internal void Set(string element, float value)
        {
            if (!ElementIdentifiers.Any(e => e.name == element))
                throw new ArgumentException(name + " has no element \"" + element + "\"");
            values[element] = value;
            if (value != 0f) MarkActive();
        }

        internal void MarkActive()
        {
            lastActive = ++activityCount;
        }

        internal static Controller LastActive(IEnumerable<Controller> controllers)
        {
            return controllers.Where(c => c.lastActive > 0).OrderByDescending(c => c.lastActive).FirstOrDefault();
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard, InputManagerData.KeyboardElements) { }
    }

    public class Joystick : Controller
    {
        /// <summary>
        /// Here the two motor values are only stored. In Rewired, setting them drives the gamepad's
        /// rumble motors where the device supports it.
        /// </summary>
        public float vibrationLeftMotor { get; set; }
        public float vibrationRightMotor { get; set; }

        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick, InputManagerData.GamepadElements) { }
    }

    public class ControllerMap
    {
        internal readonly Player player;
        internal readonly Controller controller;
        internal readonly int categoryId;
        internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
        internal bool enabled = true;

        public ControllerType controllerType => controller.type;

        internal ControllerMap(Player player, Controller controller, int categoryId)
        {
            this.player = player;
            this.controller = controller;
            this.categoryId = categoryId;
        }

        internal static ControllerMap Create(Player player, Controller controller, int categoryId)
        {
            switch (controller.type)
            {
                case ControllerType.Joystick: return new JoystickMap(player, controller, categoryId);
                case ControllerType.Keyboard: return new KeyboardMap(player, controller, categoryId);
                default: return new ControllerMap(player, controller, categoryId);
            }
        }

        public IList<ActionElementMap> GetElementMaps()
        {
            return elementMaps;
        }

        internal float Value(ActionElementMap a)
        {
            float v = controller.Get(a.elementIdentifierName) * a.sign;
            if (controller.type == ControllerType.Mouse && a.elementIdentifierName.StartsWith("Mouse "))
                v *= a.elementIdentifierName == "Mouse Wheel" ? player.behavior.mouseOtherAxisSensitivity : player.behavior.mouseXYAxisSensitivity;
            return v;
        }

        internal void Load(string bindings)
        {
            elementMaps.Clear();
            foreach (string entry in bindings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                string element = entry.Substring(eq + 1);
                bool negative = element.StartsWith("-");
                elementMaps.Add(new ActionElementMap(this, int.Parse(entry.Substring(0, eq)), negative ? element.Substring(1) : element, negative ? -1 : 1));
            }
        }

        internal string Save()
        {
            return string.Join(";", elementMaps.Select(a => a.actionId + "=" + (a.sign < 0 ? "-" : "") + a.elementIdentifierName));
        }
    }

    public class JoystickMap : ControllerMap
    {
        internal JoystickMap(Player player, Controller controller, int categoryId) : base(player, controller, categoryId) { }
    }

    public class KeyboardMap : ControllerMap
    {
        internal KeyboardMap(Player player, Controller controller, int categoryId) : base(player, controller, categoryId) { }
    }

    public class ActionElementMap
    {
        internal readonly ControllerMap map;
        internal readonly int sign;

        public int actionId { get; }
        public string elementIdentifierName { get; internal set; }

        internal ActionElementMap(ControllerMap map, int actionId, string elementIdentifierName, int sign)
        {
            this.map = map;
            this.actionId = actionId;
            this.elementIdentifierName = elementIdentifierName;
            this.sign = sign;
        }
    }
}
