/*
 * Enables a button only in the LEVEL state, or in OPTIONS or SCREENSHOT_SCREEN when the game was
 * paused from LEVEL. Every other state disables it. The check runs just before each state change
 * and again on enable, using the last state. Disabling hides LineImage and greys the direct child
 * Text and Image components; enabling restores them to white.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

[RequireComponent( typeof( Button ) )]
public class DisallowOnDiveAndRise:MonoBehaviour {

	public Image LineImage;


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
		// Colors and LineImage are left as they were until the next check.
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
	}

	private void disableButton() {
		GetComponent<Button>().interactable = false;

		if(LineImage != null) {
			LineImage.enabled = false;
		}

		grayOut();
	}

	/// <summary>
	/// Only direct children are recolored; deeper descendants keep their colors.
	/// </summary>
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
		bool allowedState = false;

		switch(state) {
			case GameModel.State.LEVEL:
				allowedState = true;
				break;
			case GameModel.State.OPTIONS:
			case GameModel.State.SCREENSHOT_SCREEN:
				// Example: opening OPTIONS while StateBeforePause is LEVEL keeps the button
				// enabled. With any other earlier state it is disabled.
				if(GameView.Instance.StateBeforePause == GameModel.State.LEVEL) {
					allowedState = true;
				}
				break;
		}

		// Guarantees DIVE and LEVEL_RISE end disabled, whatever the switch above decided.
		if(state == GameModel.State.DIVE || state == GameModel.State.LEVEL_RISE) {
			allowedState = false;
		}

		if(allowedState) {
			enableButton();
		} else {
			disableButton();
		}
	}
}
