/*
 * Displays, for player 0's input events, the action id, name and descriptive name, the name of the
 * mapped element, and a list of the last active joystick's element identifiers. An input delegate
 * added in Start and removed in OnDestroy drives the updates. Two lookup pairs resolve a
 * controller map for a category and then find the first element map bound to the action.
 */
using System.Collections.Generic;
using Rewired;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using System;

public class ReWiredButtonRecognizer : MonoBehaviour {

   


	private Player player;
	/// <summary>
	/// Never assigned here, so the player looked up is always player 0.
	/// </summary>
	private int PlayerID;

	public Text ActionID;
	public Text ActionName;
	public Text ActionDescriptve;
	public Text HardwareName;
	public Text ButtonName;

	void Start(){

		player = ReInput.players.GetPlayer (PlayerID);
		player.AddInputEventDelegate (onAnyInput);

	}

	void OnDestroy(){

		player.RemoveInputEventDelegate (onAnyInput);

	}


	string getButtoNameByActionID (int actionID, int categoryID) {
		
		var actionMap = GetControllerMap(categoryID);

		var elementMaps = actionMap.GetElementMaps();
		if (elementMaps == null) return string.Empty;
		
		// Find returns the first element map bound to the action; an action with no binding gives
		// an empty name.
		var elementMap = elementMaps.ToList().Find(x => x.actionId == actionID);
		if (elementMap == null)
		{
			return string.Empty;
		}
		return elementMap.elementIdentifierName;
	}


	/// <summary>
	/// With any joystick connected, this uses the globally last active joystick, falling back to
	/// the first one in the joystick list, and returns its map for layout 0. With no joystick
	/// connected, it returns the keyboard map instead.
	/// </summary>
	ControllerMap GetControllerMap (int categoryId) {
		int controllerId = 0;
		if (ReInput.controllers.joystickCount > 0) {
			var lastActiveJoystick = ReInput.controllers.GetLastActiveController(ControllerType.Joystick);
			if (lastActiveJoystick == null) lastActiveJoystick = ReInput.controllers.Joysticks.FirstOrDefault();
			controllerId = lastActiveJoystick.id;
			return player.controllers.maps.GetMap<JoystickMap>(controllerId, categoryId, 0);
		} else {
			return player.controllers.maps.GetMap<KeyboardMap>(ReInput.controllers.Keyboard.id, categoryId, 0);
		}
	}



	void onAnyInput(InputActionEventData data) {

		
		if (!ReInput.isReady) return;
		if (player == null) return;

		bool buttonDown = data.GetButtonDown();
		var axisValue = data.GetAxis();

		InputAction action = ReInput.mapping.GetAction(data.actionId);

		int actionCategory = action.categoryId;

		// Categories 1 and 2 are swapped before lookup (1 is looked up as 2, 2 as 1); every other
		// category passes through unchanged.
		if (action.categoryId == 1) actionCategory = 2;
		else if (action.categoryId == 2) actionCategory = 1;

		// Only a button press or a positive axis value updates these labels; negative axis
		// movement is ignored here.
		if (buttonDown || axisValue>0) {

			ActionID.text = data.actionId.ToString();
			ActionName.text = data.actionName;
			ActionDescriptve.text = data.actionDescriptiveName;
			ButtonName.text = getButtoNameByActionID(data.actionId, actionCategory, 0);
			
		}

	

		// With two arguments, C# picks the overload without optional parameters, so this uses the
		// last-active-joystick lookup. It runs on every event, and its prefixed result is what
		// ButtonName finally shows.
		string buttonName = getButtoNameByActionID(data.actionId, actionCategory);

		ButtonName.text = "ButtonName: " + buttonName;

		string layout = string.Empty;

		var last = player.controllers.GetLastActiveController(ControllerType.Joystick);

		// Builds one "id: name" line per element of the player's last active joystick; with no
		// joystick, HardwareName is set to an empty string.
		List<ControllerElementIdentifier> layouts = last != null ? last.ElementIdentifiers.ToList() : new List<ControllerElementIdentifier>();
		foreach (var l in layouts)
		{   
			layout += l.id + ": " + l.name + "\n";
		   
		}

		HardwareName.text = layout;

	}

	/// <summary>
	/// Same element search as the two-parameter version, but resolves the map through the
	/// player-aware GetControllerMap and returns an empty name when no map is found.
	/// </summary>
	string getButtoNameByActionID (int actionID, int categoryID, int playerID = 0) {
		
		var actionMap = GetControllerMap(categoryID, playerID);
		if (actionMap == null) return string.Empty;

		var elementMaps = actionMap.GetElementMaps();
		if (elementMaps == null) return string.Empty;
		
		
		var elementMap = elementMaps.ToList().Find(x => x.actionId == actionID);
		if (elementMap == null)
		{
			return string.Empty;
		}
		return elementMap.elementIdentifierName;
	}


	/// <summary>
	/// Unlike the single-argument version, this prefers the first joystick assigned to the given
	/// player. It only falls back to the globally last active joystick when that player has none.
	/// </summary>
	ControllerMap GetControllerMap (int categoryId, int playerID = 0) {

		int controllerId = 0; // Output variable - controller id

		var p = ReInput.players.GetPlayer(playerID);

		// Check if a joystick is active. If it is, return its joystick Action map. Otherwise, keyboard Action map.
		if(ReInput.controllers.joystickCount > 0) {

			if (p != null) {

				var firstJoyStick = p.controllers.Joysticks.FirstOrDefault();

				if (firstJoyStick != null) controllerId = firstJoyStick.id;
				else controllerId = ReInput.controllers.GetLastActiveController(ControllerType.Joystick).id;
			} else {
				controllerId = ReInput.controllers.GetLastActiveController(ControllerType.Joystick).id;
			}
			
			return p.controllers.maps.GetMap<JoystickMap>(controllerId, categoryId, 0);
		} else { // No joystick is active
			controllerId = p.controllers.Keyboard.id;
			return p.controllers.maps.GetMap<KeyboardMap>(controllerId, categoryId, 0);
		}
	}
}
