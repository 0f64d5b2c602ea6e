/*
 * Shows a story button as unlocked or locked based on a saved integer stored under the chosen
 * story-screen key. Check reads that value, defaulting to 0, each time the component is enabled
 * and whenever the game state changes to the cinematics screen. Any value above zero unlocks the
 * button. Unlocking makes every image under this object opaque white, shows the label and makes
 * the button interactable. Locking does the reverse and uses lockedAlpha for the images.
 */
using Evdarel;
using AbstractPlayerPrefs = Evdarel.AbstractPlayerPrefs;
using UnityEngine;
using UnityEngine.UI;

public class CheckStoryAvailability:MonoBehaviour {
	public PlayerSettings.PPKEY_STORY_SCREENS PlayerPrefKey;

	private Image[] imgs;
	private Button myButton;

	private bool storySeen;

	private Text myText;
	private Image myImage;

	/// <summary>
	/// When set, locking also disables this object's own Image and deactivates every direct child,
	/// instead of only dimming them.
	/// </summary>
	[SerializeField]
	bool hideWholePanel = false;


	public float lockedAlpha = 0.15f;


	void Awake() {
		myImage = GetComponent<Image>();
		myText = GetComponentInChildren<Text>();
		imgs = GetComponentsInChildren<Image>();
		myButton = GetComponent<Button>();

		// The handler is added in Awake and removed only in OnDestroy, so a change to the
		// cinematics screen re-runs Check even while this component is disabled.
		GameModel.AddOnGameStateChanged( onGameStateChanged );
	}
	void OnDestroy() {
		GameModel.RemoveOnGameStateChanged( onGameStateChanged );
	}

	private void onGameStateChanged(object sender , EventArgs<GameModel.State> e) {
		switch(e.Value) {
			case GameModel.State.CINEMATICS_SCREEN: {
				Check();
				break;
			}
		}
	}

	void OnEnable() {
		Check();
	}

	private void Check() {
		int val = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt( PlayerPrefKey.ToString() , 0 );
		storySeen = val > 0;
		if(storySeen) {
			enableCinematic();
		} else {
			disableCinematic();
		}
	}

	private void enableCinematic() {
		Color col = Color.white;

		foreach(Image i in imgs) {
			i.color = col;
		}

		myText.gameObject.SetActive( true );
		myButton.interactable = true;

		if(hideWholePanel) {
			myImage.enabled = true;
			for(int j = 0; j < transform.childCount; j++) {
				transform.GetChild( j ).gameObject.SetActive( true );
			}
		}
	}


	private void disableCinematic() {

		Color col = Color.white;
		col.a = lockedAlpha; //gray

		foreach(Image i in imgs) {
			i.color = col;
		}

		myText.gameObject.SetActive( false );
		myButton.interactable = false;

		if(hideWholePanel) {
			myImage.enabled = false;
			for(int j = 0; j < transform.childCount; j++) {
				transform.GetChild( j ).gameObject.SetActive( false );
			}
		}
	}



}
