/*
 * Handles both answers to the use-a-controller question. Each sets the "usecontrollerasked" flag
 * to 1, passes the choice to ReWiredMouseHider, then saves the prefs and moves to the START state.
 */
using Evdarel;
using AbstractPlayerPrefs = Evdarel.AbstractPlayerPrefs;
using UnityEngine;

public class ControllerModalScreen:MonoBehaviour {
	public void YesUseController() {
		AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt( "usecontrollerasked" , 1 );
		ReWiredMouseHider.SetControllerUsing( true , this.gameObject );

		goToNextScreen();
	}

	public void NoDontUseController() {
		AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt( "usecontrollerasked" , 1 );
		ReWiredMouseHider.SetControllerUsing( false , this.gameObject );

		goToNextScreen();
	}

	private void goToNextScreen() {
		AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.Save();
		GameView.Instance.SetGameState( GameModel.State.START );
	}


}
