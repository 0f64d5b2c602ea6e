/*
 * Caches the Rewired players and, when disableMouseMaps runs, hides the cursor and turns off mouse
 * controller maps for the system player and for each cached player. Start must run first so that
 * the players array is filled. The cursor is hidden both before and after the map changes.
 */
using UnityEngine;
using Rewired;
using Cinemachine;

public class ConsoleMouseDisabler : MonoBehaviour {

    /// <summary>
    /// Player IDs are looked up in order, so the cached player at index i is the one with ID
    /// playerIDs[i].
    /// </summary>
    int[] playerIDs = new int[] { 0, 1, 2, 3 };

    // The Rewired players
    Player[] players;

    public bool Simulate = false;

    // Use this for initialization
    void Start() {
        // Get how many players are being used
        int playCount = Rewired.ReInput.players.playerCount;

        // Create the array of players
        players = new Player[playCount];

        for (int i = 0; i < playCount; ++i)
        {
            players[i] = Rewired.ReInput.players.GetPlayer(playerIDs[i]);
        }
    }

    void disableMouseMaps() {

        UnityEngine.Cursor.visible = false;

        int playCount = Rewired.ReInput.players.playerCount;

        // Get the system player
        Rewired.Player systemPlayer = ReInput.players.SystemPlayer;

        // Disable the mouse
        systemPlayer.controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 0);
        // Map categories 0 through 3 are disabled with one call each; mouse maps in any other
        // category stay enabled.
        systemPlayer.controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 1);
        systemPlayer.controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 2);
        systemPlayer.controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 3);


        for (int i = 0; i < playCount; ++i)
        {
            // Disable the mouse
            players[i].controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 0);
            players[i].controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 1);
            players[i].controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 2);
            players[i].controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, 3);

        }

        UnityEngine.Cursor.visible = false;
    }
}
