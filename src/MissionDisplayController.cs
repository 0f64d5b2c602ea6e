/*
 * Shows the title and description of whichever micro mission raises the static enter event and
 * switches the game to the mission screen. On exit it switches back to LEVEL. It subscribes in
 * Start and unsubscribes in OnDestroy, so the static events do not keep calling a destroyed
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel;
using Evdarel.MicroMissions;

public class MissionDisplayController : MonoBehaviour {

    [SerializeField]
    private Text MissionTitle;

    [SerializeField]
    private Text MissionDescription;

    void Start () {
        StandardMicroMission.OnMissionEnter += onMissionEnter;
        StandardMicroMission.OnMissionExit += onMissionExit;
	}

    private void OnDestroy() {
        StandardMicroMission.OnMissionEnter -= onMissionEnter;
        StandardMicroMission.OnMissionExit -= onMissionExit;
    }

    void onMissionEnter(IMicroMission mm) {
        this.MissionTitle.text = mm.MissionTitle;
        this.MissionDescription.text = mm.MissionDescription;
        GameView.Instance.SetGameState(GameModel.State.MICROMISSIONS_SCREEN);
    }

    void onMissionExit(IMicroMission mm) {
        GameView.Instance.SetGameState(GameModel.State.LEVEL);
    }
}
