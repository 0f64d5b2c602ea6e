using UnityEngine;
using Rewired;

public class Player2CoopJoiner : MonoBehaviour
{

    private Player player;   
    private bool inputRegistered = false;

    [UnityEngine.SerializeField]
    private int playerID = 1;

    private void OnEnable()
    {
        // Outside arcade mode the object destroys itself before registering input.
        if (!GameModeSettings.Current.EnableArcadeMode)
        {
            Destroy(gameObject);
            return;
        }

        player = ReInput.players.GetPlayer(playerID);
        player.AddInputEventDelegate(onJoin,
                   UpdateLoopType.Update,     // update when the game's Update method is called
                   InputActionEventType.Update    // call the delegate on every update
               );

        inputRegistered = true;
    }

    private void OnDisable()
    {
        // Keeps OnDisable from removing a delegate that was never added.
        if (inputRegistered)
        {
            player.RemoveInputEventDelegate(onJoin,
                UpdateLoopType.Update,     // update when the game's Update method is called
                InputActionEventType.Update    // call the delegate on every update
                );
        }
    }    

    void onJoin(InputActionEventData data)
    {
        // Called every update for each of this player's actions; only a button-down frame joins
        // player 2.
        var btn = data.GetButtonDown();
        if (btn)
        {
            JoinPlayer2();
        }
    }
    
    private void JoinPlayer2()
    {
        Evdarel.GameView.Instance.JoinPlayer2();        
    }
}
