/*
 * Listens for button presses from Rewired player Player0 and, after each press, switches the
 * mouse-hiding mode according to the kind of device that gave the latest input. The delegate is
 * added in Start and removed in OnDestroy with the same update loop type, so the two calls must
 * match.
 */
using Rewired;
using UnityEngine;

public class AutoControlSwitcher : MonoBehaviour {

    private Player player;

    // Use this for initialization
    void Start()
    {
        player = Rewired.ReInput.players.GetPlayer(RewiredConsts.Player.Player0);
        player.AddInputEventDelegate(OnAnyInput, UpdateLoopType.Update);
    }

    private void OnDestroy()
    {
        player.RemoveInputEventDelegate(OnAnyInput, UpdateLoopType.Update);
    }

    void OnAnyInput(InputActionEventData data)
    {
        if (data.GetButtonDown()) {

            Controller li = player.controllers.GetLastActiveController();

            // If the last input was keyboard
            if (li.type == ControllerType.Keyboard)
            {
                ReWiredMouseHider.ForceKeyboard();
            }
            // If the last input was a mouse
            if (li.type == ControllerType.Mouse)
            {
                // Mouse input also selects keyboard mode; any device type other than keyboard,
                // mouse or joystick changes nothing.
                ReWiredMouseHider.ForceKeyboard();
            }
            // If it's a controller
            if (li.type == ControllerType.Joystick)
            {
                ReWiredMouseHider.ForceController();
            }
        }
       
    }

   
}
