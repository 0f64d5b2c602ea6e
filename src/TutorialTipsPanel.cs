/*
 * Shows one tip at a time in either the examiner panel or the game-mechanics panel. A separate
 * progress panel can be shown or hidden, and hiding it clears its text. Hide turns off all three
 * sub-panels and then the root object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTipsPanel:MonoBehaviour {
	public GameObject examinerPanel;
	public Text examinerText;

	public GameObject gameMechanicsPanel;
	public Text gameMechanicsText;

	public GameObject progressPanel;
	public Text progressText;

	public GameObject continueButton;

	public Transform ButtonTipsParent;

	// Use this for initialization
	void Start() {

	}
	
	// Update is called once per frame
	void Update() {

	}


	/// <summary>
	/// Either branch also hides the progress panel, so showProgressPanel must be called after
	/// changeText if that panel should stay visible.
	/// </summary>
	public void changeText(bool ifExaminer, string newText) {
		if(ifExaminer){
			examinerText.text = newText;

			examinerPanel.SetActive( true );
			gameMechanicsPanel.SetActive( false );
			progressPanel.SetActive(false);
		}else{
			gameMechanicsText.text = newText;

			gameMechanicsPanel.SetActive( true );
			progressPanel.SetActive( false );
			examinerPanel.SetActive(false);
		}
	}

	public void showProgressPanel() {
		progressPanel.SetActive(true);
	}

	public void hideProgressPanel() {
		progressText.text = string.Empty;
		progressPanel.SetActive(false);
	}

	public void Show() {
		gameObject.SetActive( true );
	}

	/// <summary>
	/// Sub-panels are switched off before the root, so a later Show opens with no tip visible until
	/// changeText runs.
	/// </summary>
	public void Hide() {
		examinerPanel.SetActive( false );
		gameMechanicsPanel.SetActive( false );
		progressPanel.SetActive( false );
		gameObject.SetActive( false );
	}
}
