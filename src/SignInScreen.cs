/*
 * Listens for the submit action only while its UICanvas is shown. Awake hooks the canvas activate
 * and deactivate events, which add and remove the submit delegate, and OnDestroy unhooks them.
 * closeScreen goes to START only while the canvas is visible.
 */
using Rewired;
using UnityEngine;

public class SignInScreen : MonoBehaviour {

    UICanvas myUICanvas;
    Player player;

    int PlayerID;

    void Awake()
    {
        // If Rewired is not ready, nothing is hooked and the screen never listens for submit.
        if (!ReInput.isReady) { return; }
        player = ReInput.players.GetPlayer(PlayerID);
        myUICanvas = GetComponent<UICanvas>();
        myUICanvas.OnActivate += onShow;
        myUICanvas.OnDeactivate += onHide;
    }

    void onShow()
    {
        // The submit action. It must match the removal in onHide.
        player.AddInputEventDelegate(OnSignIn, Rewired.UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
    }

    void onHide()
    {
        player.RemoveInputEventDelegate(OnSignIn, Rewired.UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
    }

    private void OnDestroy()
    {
        myUICanvas.OnActivate -= onShow;
        myUICanvas.OnDeactivate -= onHide;
    }

    void OnSignIn(InputActionEventData data)
    {
    }

    bool isSignedIn()
    {
        return true;
    }
    void closeScreen(bool newUser)
    {
        if (myUICanvas.IsVisible)
        {
            Evdarel.GameView.Instance.SetGameState(Evdarel.GameModel.State.START);
        }
    }
}
