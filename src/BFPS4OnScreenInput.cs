/*
 * Holds a serialized input field, a title localization key and a callback slot. Enabling the
 * component calls registerEvents and disabling it calls unregisterEvents.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel;
using System;

public class BFPS4OnScreenInput:MonoBehaviour {
	public string titleLocKey = "LOC_REDEEMCODE";
	[SerializeField]
	private InputField targetText;

	private Action externalCallBack;

	// Update is called once per frame
	void Update() {

	}

	public void CloseDialog() {
	}

	public void OpenDialog() {
	}

	public void InitalizeDialog(Action callBack) {
	}

	void OnEnable() {
		registerEvents();
	}

	void OnDisable() {
		unregisterEvents();
	}

	private void registerEvents() {
	}

	private void unregisterEvents() {
	}
}
