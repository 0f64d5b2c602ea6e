/*
 * Greys out and disables a button according to the game state. The check runs just before each
 * state change and again on enable, using the last state. The button is disabled if the incoming
 * state is in ForbiddenStatesBefore, or if DisableOnDive is set and the last dive-related state
 * seen was DIVE. Disabling hides LineImage, greys direct child Text and Image components, and can
 * deactivate all descendants. Enabling reverses each of these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

[RequireComponent( typeof( Button ) )]
public class ConditionalButton:MonoBehaviour {
	public List<GameModel.State> ForbiddenStatesBefore;
	public bool IsDeveloperOption;
	public Image LineImage;
	public bool CompletelyDeactivate;
	/// <summary>
	/// Starts true, so with DisableOnDive the button stays disabled until a LEVEL, RETURN_HOME or
	/// CRASH_HOME state is seen. States outside the switch keep the previous value.
	/// </summary>
	private bool inDive = true;
	public bool DisableOnDive = false;
	private readonly List<GameObject> deactivatedChildren = new List<GameObject>();

	private void Awake() {
		GameModel.AddOnBeforeGameStateChange( CheckIfAllowed );
	}
	private void OnDestroy() {
		GameModel.RemoveOnBeforeGameStateChange( CheckIfAllowed );
	}
	private void OnEnable() {
		CheckIfAllowedLive( GameView.Instance.LastState );
	}

	private void OnDisable() {
		// Only interactable is reset here; colors, LineImage and deactivated children stay as they
		// were until the next check.
		GetComponent<Button>().interactable = true; //unmark
	}

	private void CheckIfAllowed(object sender , EventArgs<GameModel.State> e) {
		CheckIfAllowedLive( e.Value );
	}

	private void enableButton() {
		GetComponent<Button>().interactable = true;

		if(LineImage != null) {
			LineImage.enabled = true;
		}

		resetColors( Color.white );

		foreach(GameObject child in deactivatedChildren) {
			if(child != null) {
				child.SetActive( true );
			}
		}
		deactivatedChildren.Clear();
	}

	private void disableButton() {
		GetComponent<Button>().interactable = false;

		if(LineImage != null) {
			LineImage.enabled = false;
		}

		grayOut();

		// Deactivated children are remembered so enableButton can reactivate them.
		if(CompletelyDeactivate) {
			// This collects only descendants that are active right now, including this object
			// itself (which is skipped below). A repeated disable therefore does not list already
			// deactivated children twice.
			Transform[] transforms = GetComponentsInChildren<Transform>();

			foreach(Transform t in transforms) {
				if(t != transform) {
					deactivatedChildren.Add( t.gameObject );
					t.gameObject.SetActive( false );
				}
			}
		}
	}

	private void grayOut() {
		for(int j = 0; j < transform.childCount; j++) {
			if(transform.GetChild( j ).GetComponent<Text>() != null) {
				transform.GetChild( j ).GetComponent<Text>().color = Color.gray;
			}
			if(transform.GetChild( j ).GetComponent<Image>() != null) {
				transform.GetChild( j ).GetComponent<Image>().color = Color.gray;
			}
		}
	}

	private void resetColors(Color col) {
		for(int j = 0; j < transform.childCount; j++) {
			if(transform.GetChild( j ).GetComponent<Text>() != null) {
				transform.GetChild( j ).GetComponent<Text>().color = col;
			}
			if(transform.GetChild( j ).GetComponent<Image>() != null) {
				transform.GetChild( j ).GetComponent<Image>().color = col;
			}
		}
	}

	private void CheckIfAllowedLive(GameModel.State state) {
		switch(state) {
			case GameModel.State.LEVEL:
			case GameModel.State.RETURN_HOME:
			case GameModel.State.CRASH_HOME:
				inDive = false;
				break;
			case GameModel.State.DIVE:
				inDive = true;
				break;
		}


		// Example: with DisableOnDive set, entering DIVE disables the button. A later OPTIONS
		// state keeps it disabled, because inDive is still true until LEVEL, RETURN_HOME or
		// CRASH_HOME arrives.
		if(ForbiddenStatesBefore.Contains( state ) || (DisableOnDive && inDive)) {
			disableButton();
		} else {
			enableButton();
		}
	}
}
