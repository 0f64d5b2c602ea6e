// Device stand-in for Rewired (Rewired plug-in stand-in): the start's input script and tests press
// actions or controller elements and connect or disconnect joysticks here. Values stay until set again.
using System;
using System.Linq;

namespace Rewired
{
    public static class RewiredDeviceStandIn
    {
        public static Controller Mouse => ReInput.controllers.mouse;

        // Sets an action's value on a player directly (1 = button held, 0 = released, -1..1 for axes).
        // The source controller (default: the player's first joystick, else its first controller) becomes
        // its last active controller.
        public static void SetAction(int playerId, int actionId, float value, Controller source = null)
        {
            var player = ReInput.players.GetPlayer(playerId) ?? throw new ArgumentException("No Rewired player " + playerId);
            if (ReInput.mapping.GetAction(actionId) == null) throw new ArgumentException("No Rewired action " + actionId);
            if (value == 0f) player.direct.Remove(actionId);
            else
            {
                player.direct[actionId] = value;
                (source ?? player.controllers.Joysticks.FirstOrDefault() ?? player.controllers.assigned.FirstOrDefault())?.MarkActive();
            }
        }

        public static void SetAction(int playerId, string actionName, float value, Controller source = null)
        {
            var action = ReInput.mapping.actions.Find(a => a.name == actionName) ?? throw new ArgumentException("No Rewired action " + actionName);
            SetAction(playerId, action.id, value, source);
        }

        // Sets a controller element (a key, a gamepad button or axis, a mouse button or axis) by its
        // element name; the players whose maps bind it read their actions from it.
        public static void SetElement(Controller controller, string elementName, float value)
        {
            ReInput.EnsurePump();
            controller.Set(elementName, value);
        }

        public static Joystick ConnectJoystick(string name = "Xbox One Controller")
        {
            ReInput.EnsurePump();
            var joystick = new Joystick(nextJoystickId++, name);
            ReInput.Connect(joystick);
            return joystick;
        }

        public static void DisconnectJoystick(Joystick joystick)
        {
            ReInput.Disconnect(joystick);
        }

        static int nextJoystickId;
    }
}
