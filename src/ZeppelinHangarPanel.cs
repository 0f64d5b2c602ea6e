/*
 * Hangar panel for zeppelin coop setup: Awake hands itself to four player registrars, which call
 * PlayerJoined and PlayerLeft so the launch button is shown while at least one slot has joined. On
 * enable it activates a child controller starter one frame later. ButtonStartLevel switches to the
 * zeppelin coop style and moves the game to the level or the rise state, and ButtonBack returns to
 * the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZeppelinHangarPanel : MonoBehaviour {

	public ZeppelinPlayerRegistrar P1;
	public ZeppelinPlayerRegistrar P2;
	public ZeppelinPlayerRegistrar P3;
	public ZeppelinPlayerRegistrar P4;

	public GameObject LaunchButton;

	private UICanvas myCanvas;

    public UICanvas MyCanvas { get { return myCanvas; } }

	private Assets.SwitchCoopControllerStarter _controllerStarter;

	/// <summary>
	/// True when any of P1 to P4 has joined; all four must be assigned, since each one is read.
	/// </summary>
	public bool SomebodyJoined
    {
		get
        {
			if (P1.Joined || P2.Joined || P3.Joined || P4.Joined)
            {
				return true;
			}
			return false;
		}

	}

    public void PlayerJoined()
    {
        checkForLaunch();
    }
    public void PlayerLeft()
    {
        checkForLaunch();
    }
	private void checkForLaunch () {
        if (SomebodyJoined)
        {
            enableLaunchButton();
        }
        else
        {
            disableLaunchButton();
        }
    }

    private void OnEnable()
    {
        StartCoroutine(StartController());
    }

    /// <summary>
    /// yield return null resumes on the next frame, so the starter is activated after this OnEnable
    /// returns; _controllerStarter is set in Awake, which Unity runs before OnEnable.
    /// </summary>
    public IEnumerator StartController()
    {
        yield return null;
        _controllerStarter.gameObject.SetActive(true);
    }
    // Use this for initialization
    void Awake () {
		// Passing true also searches inactive children, so a starter that StartController later
		// activates can still be found.
		_controllerStarter = GetComponentInChildren<Assets.SwitchCoopControllerStarter>(true);
		myCanvas = GetComponentInParent<UICanvas>();
		P1.AssignHangar(this);
		P2.AssignHangar(this);
		P3.AssignHangar(this);
		P4.AssignHangar(this);
    }

	public void ButtonStartLevel () {
		GameModeSettings.Instance.DisableSandboxLevelLoading();
		GameModeSettings.Instance.DisableTutorialLevelLoading();
		Evdarel.GameView.Instance.Style.SetPlayerStyle(PlayerStyleEnum.ZEPPELIN_COOP);
		// Inside a run the game goes straight to LEVEL; otherwise it enters ZEPPELIN_LEVEL_RISE.
		if (Evdarel.GameView.Instance.IsInRun)
        {
			Evdarel.GameView.Instance.SetGameState(Evdarel.GameModel.State.LEVEL);
		}
        else
        {
			Evdarel.GameView.Instance.SetGameState(Evdarel.GameModel.State.ZEPPELIN_LEVEL_RISE);

		}
	}

	public void ButtonBack () {
        Evdarel.GameView.Instance.SetGameState(Evdarel.GameModel.State.MAIN_MENU);
    }

	private void enableLaunchButton()
    {
        LaunchButton.SetActive(true);
    }
    private void disableLaunchButton()
    {
        LaunchButton.SetActive(false);
    }
}
