/*
 * Turns the attached Selectable on only while the Rewired player has at least one joystick
 * assigned. The check runs in Awake, Start and OnEnable, and on Rewired's controller connected,
 * disconnected and pre-disconnect events. Those event subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using Rewired;

public class ControllerDependentInteractable:MonoBehaviour {
	private Player player; // The Rewired Player
	/// <summary>
	/// Never assigned here, so it stays 0 and player id 0 is used.
	/// </summary>
	private int PlayerID; // The Rewired player id of this character
	private Selectable _interactable;

	/// <summary>
	/// Only ever true here, so checkController always applies the joystick test.
	/// </summary>
	private bool NeedsController = true;

	void Awake() {
		_interactable = GetComponent<Selectable>();
		player = ReInput.players.GetPlayer( PlayerID );

		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

		checkController();
	}

	void Start() {
		checkController();
	}

	void OnEnable() {
		checkController();
	}
	void OnDestroy() {
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
	}

	private void checkController() {
		if(NeedsController) {
			// If player has at least 1 Joystick assigned, enable the interactable, otherwise disable it
			if(player.controllers.joystickCount < 1) {
				disableInteractable();
			} else {
				enableInteractable();
			}
		}
	}

	/// <summary>
	/// A Toggle is switched off before its component is disabled, so a disabled toggle is not left
	/// reading as on.
	/// </summary>
	private void disableInteractable() {
		if(_interactable as Toggle != null) {
			(_interactable as Toggle).isOn = false;
		}
		_interactable.enabled = false;
	}
	private void enableInteractable() {
		_interactable.enabled = true;
	}

	private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
		checkController();
	}

	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
		checkController();
	}


	private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
		checkController();
	}
}
