/*
 * Declares only state: a serialized input field, a title localization key, a callback slot and a
 * creation flag that starts false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Evdarel;

public class BFXboxOneOnScreenInput: MonoBehaviour {
	public string titleLocKey = "LOC_REDEEMCODE";
	[SerializeField]
	private InputField targetText;

	private Action externalCallBack;
	private bool textSystemCreated = false;
}
