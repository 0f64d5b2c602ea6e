/*
 * Button handlers for the cinematics overview. Back returns to the main menu, credits opens the
 * end-credits state, and ShowStory opens a story panel that returns to this screen.
 */
using Evdarel;
using UnityEngine;

public class CinematicsOverviewScreen:MonoBehaviour {
	public void ButtonBack() {
		GameView.Instance.SetGameState( GameModel.State.MAIN_MENU );
	}

	public void ShowStory(StoryPanelTypeEnum sType) {
		StoryScreenPanel.Instance.ShowStory( sType , GameModel.State.CINEMATICS_SCREEN , -1 );
	}

	/// <summary>
	/// Integer overload, so a UI event can pass the value; it is cast straight to
	/// StoryPanelTypeEnum.
	/// </summary>
	public void ShowStory(int sType) {
		StoryPanelTypeEnum type = (StoryPanelTypeEnum)sType;
		StoryScreenPanel.Instance.ShowStory( type , GameModel.State.CINEMATICS_SCREEN , -1 );
	}

	public void ShowEndCredits() {
		GameView.Instance.SetGameState( GameModel.State.ENDCREDITS_SCREEN );
	}
}
