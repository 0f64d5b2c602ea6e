/*
 * Handles one coop slot in the zeppelin hangar: on enable it binds the Submit, Cancel and
 * PauseGame actions of this slot's Rewired player to the join, leave-or-back and launch handlers,
 * and on disable it removes them. Joining and leaving update the slot's colors and instruction UI,
 * register or unregister the player ID with ZeppelinCoopPlayerManager, and notify the hangar set
 * through AssignHangar.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rewired;

public class ZeppelinPlayerRegistrar : MonoBehaviour
{
    private Rewired.Player player;

    [SerializeField]
    private int myPlayerID;
    private bool joined = false;

    /// <summary>
    /// Alpha is zero, so indicators given this color are fully transparent.
    /// </summary>
    private Color notJoinedColor = new Color(0,0,0,0);
   
    public bool Joined { get { return joined; } }

    public RectTransform JoinInstruction;
    public RectTransform LeaveInstruction;

    public Image PlayerColorIndication;
	public Image PlayerColorSubIndication;
    public Color PlayerColor;
	public Color PlayerSubColor;

    private ZeppelinHangarPanel zepHangar;

    public bool UseJoyConColor;

    public void AssignHangar(ZeppelinHangarPanel zH) {
        zepHangar = zH;
    }

    private void OnEnable()
    {
        player = ReInput.players.GetPlayer(myPlayerID);
        player.AddInputEventDelegate(OnJoin, UpdateLoopType.Update, RewiredConsts.Action.Submit);
        player.AddInputEventDelegate(OnLeave, UpdateLoopType.Update, RewiredConsts.Action.Cancel);
        player.AddInputEventDelegate(OnLaunch, UpdateLoopType.Update, RewiredConsts.Action.PauseGame);

        // Coming from the main menu resets the slot: Leave notifies the hangar and unregisters
        // this ID even if the slot never joined, so zepHangar must already be assigned.
        if (GameView.Instance.LastState == GameModel.State.MAIN_MENU) {
            Leave();
            PlayerColorIndication.color = notJoinedColor;
            PlayerColorSubIndication.color = notJoinedColor;
        }
    }

    private void OnDisable()
    {
        // Removal must use the same method, loop type and action as the calls in OnEnable.
        player.RemoveInputEventDelegate(OnJoin, UpdateLoopType.Update, RewiredConsts.Action.Submit);
        player.RemoveInputEventDelegate(OnLeave, UpdateLoopType.Update, RewiredConsts.Action.Cancel);
        player.RemoveInputEventDelegate(OnLaunch, UpdateLoopType.Update, RewiredConsts.Action.PauseGame);
    }

    // any players
    private void OnLaunch(Rewired.InputActionEventData data)
    {
        // PauseGame from any slot starts the level, but only once at least one slot in the hangar
        // has joined.
        bool pressed = data.GetButtonDown();
        if (zepHangar.SomebodyJoined) {
            if (pressed){
                Launch();
            }
        }
    }

    // this player
    private void OnJoin(Rewired.InputActionEventData data)
    {
        
        // The button-down check makes each press act once, and a slot that has already joined
        // ignores Submit.
        if (!joined)
        {
            bool pressed = data.GetButtonDown();
            if (pressed)
            {
                Join();
            }
        }
    }

    // this player
    private void OnLeave(Rewired.InputActionEventData data)
    {
        bool pressed = data.GetButtonDown();
        if (pressed)
        {
            // With no slot joined, Cancel leaves for the main menu; otherwise it runs Leave for
            // this slot, even when only another slot has joined.
            if (!zepHangar.SomebodyJoined) {
                goBack();
            }else {
                Leave();
            }
        }
    }

    private void goBack()
    {
        GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
    }

    public void Join()
    {
        // joined is set before PlayerJoined so the hangar's SomebodyJoined check counts this slot
        // and shows the launch button.
        joined = true;
        zepHangar.PlayerJoined();
        PlayerColorIndication.color = PlayerColor;
        PlayerColorSubIndication.color = PlayerSubColor;
        PlayerColorIndication.gameObject.SetActive(true);
        JoinInstruction.gameObject.SetActive(false);
        LeaveInstruction.gameObject.SetActive(true);
        ZeppelinCoopPlayerManager.Instance.RegisterPlayer(myPlayerID, PlayerColor, PlayerSubColor, this);
    }

    public void Leave()
    {
        // Cleared before PlayerLeft so that, when this was the last joined slot, the hangar hides
        // the launch button.
        joined = false;
        zepHangar.PlayerLeft();
        PlayerColorIndication.gameObject.SetActive(false);
        LeaveInstruction.gameObject.SetActive(false);
        JoinInstruction.gameObject.SetActive(true);
        ZeppelinCoopPlayerManager.Instance.UnregisterPlayer(myPlayerID);
    }

    private void Launch()
    {
        zepHangar.ButtonStartLevel();
    }
}
