using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;
using Rewired;

/// <summary>
/// Keeps four fixed CoopPlayer slots and binds six Rewired input actions per joined player.
/// </summary>
public class ZeppelinCoopPlayerManager : MonoBehaviour
{
    #region Fields
    public List<CoopPlayer> ZeppelinPlayers;
    /// <summary>
    /// Set in Start by the first instance; later instances do not overwrite it.
    /// </summary>
    public static ZeppelinCoopPlayerManager Instance;

    //This flags whether any associated player objects have been registered or unregistered this level
    private bool playerCountChanged = false;

    /// <summary>
    /// Rewired action ids; the same ids are used to add and to remove each delegate.
    /// </summary>
    private const int CONTROLLER_STICK_X = 55;
    private const int CONTROLLER_STICK_Y = 56;
    private const int CONTROLLER_INTERACT = 57;
    private const int CONTROLLER_SUBMIT = 58;
    private const int CONTROLLER_CANCEL = 59;
    private const int CONTROLLER_PAUSE = 60;
    #endregion

    #region Public
    public void PlayerCountHasChanged()
    {
        // Read when the state changes to LEVEL, to force stations and inputs to be reassigned.
        playerCountChanged = true;
    }

    void Awake()
    {
        // Added here and removed in OnDestroy, so the static GameModel event keeps no handler of a
        // destroyed manager.
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
    }

    void OnDestroy()
    {
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    /// <summary>
    /// The player has left.
    /// </summary>
    /// <param name="controllerID"></param>
    public void PlayerLeave(int controllerID)
    {

        //Find the leaving Rewired.Player instance for that controller ID
        Rewired.Player leavingRewiredPlayer = ReInput.players.Players.ToList().Find(p => p.controllers.GetController<Joystick>(controllerID) != null);

        //Find the leaving CoopPlayer instance
        CoopPlayer leavingCoopPlayer = ZeppelinPlayers.Find(p => p.PlayerID == leavingRewiredPlayer.id);


        //Do all the things.
        UnregisterPlayer(leavingCoopPlayer.PlayerID);
        // Removes delegates directly, without the HasJoined check in unregisterPlayerInputs, so it
        // still works after HasJoined was cleared.
        UnregisterInputs(leavingCoopPlayer);
        leavingCoopPlayer.Leave();

        // Refreshes the panels so the leaving slot loses its overlay.
        AssignOverlayUIs();

    }

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }


        // Slots are created here, after Awake has already subscribed to state changes.
        ZeppelinPlayers = new List<CoopPlayer>();

        // The list index equals PlayerID and the Rewired player id; AssignOverlayUIs relies on
        // this to pick P1 to P4.
        for (int i = 0; i < 4; i++)
        {
            CoopPlayer cp = new CoopPlayer();
            cp.PlayerID = i;
            cp.HasJoined = false;
            ZeppelinPlayers.Add(cp);
        }
    }

    /// <summary>
    /// Registers a player object that has joined the coop game.
    /// </summary>
    /// <param name="playerID"></param>
    /// <param name="playerColor"></param>
    /// <param name="playerSubColor"></param>
    /// <param name="registrar"></param>
    public void RegisterPlayer(int playerID, Color playerColor, Color playerSubColor, ZeppelinPlayerRegistrar registrar)
    {
        // playerID must be 0-3; other values match no slot.
        CoopPlayer cp = ZeppelinPlayers.Find(zp => zp.PlayerID.Equals(playerID));
        cp.PlayerColor = playerColor;
        cp.PlayerSubColor = playerSubColor;
        // Inputs are not bound here; that happens on the next rise from the hangar or on LEVEL.
        cp.HasJoined = true;
        cp.SetRegistrar(registrar);
    }

    /// <summary>
    /// Unregisters a player object.
    /// </summary>
    /// <param name="playerID"></param>
    public void UnregisterPlayer(int playerID)
    {
        CoopPlayer cp = ZeppelinPlayers.Find(zp => zp.PlayerID.Equals(playerID));
        cp.HasJoined = false;
    }
    #endregion

    #region Private
    private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        switch (e.Value){
            case GameModel.State.ZEPPELIN_LEVEL_RISE:
                {
                    //When entering the hangar get the assignment of empty stations. Use that data when the zeppelin level
                    //rises. Find the gondola players' own station and assign the player to it.
                    if (GameView.Instance.LastState == GameModel.State.ZEPPELIN_HANGAR)
                    {
                        // Stations must be assigned before players are registered to them.
                        assignEmptyStations();
                        registerToEmptyStations();
                        registerPlayerInputs();
                    }
                    break;
                }
            case GameModel.State.LEVEL:
                {
                    //If a player has joined or left this level, the assignment of free stations needs to be recalulcated, along with the
                    //special cases this entails (like the need to get the assessment of free stations during the rise)
                    if (playerCountChanged || GameView.Instance.LastState == GameModel.State.ZEPPELIN_HANGAR)
                    {
                        // Recomputed when players joined or left this level, or when coming
                        // straight from the hangar.
                        assignEmptyStations();
                        registerToEmptyStations();
                        registerPlayerInputs();
                    }
                    break;
                }
            case GameModel.State.MAIN_MENU:
                {
                    // Leaving for the main menu removes the delegates of every joined player that
                    // has them.
                    unregisterPlayerInputs();
                    break;
                }
        }
    }

    /// <summary>
    /// This method should be called on registration, to call the assignments of GUI overlay panels to the player objects.
    /// </summary>
    public void AssignOverlayUIs(){
        // Slot 0 maps to P1 through slot 3 to P4; the panel of any slot not joined is unassigned.
        if (ZeppelinPlayers[0] != null && ZeppelinPlayers[0].HasJoined)
        {
            ZeppelinPlayers[0].AssignOverlayGUI(GameScreen.Instance.P1Panel);
        }
        else
        {
            ZeppelinPlayers[0].UnassignOverlayGUI(GameScreen.Instance.P1Panel);
        }
        if (ZeppelinPlayers[1] != null && ZeppelinPlayers[1].HasJoined){
            ZeppelinPlayers[1].AssignOverlayGUI(GameScreen.Instance.P2Panel);
        }
        else
        {
            ZeppelinPlayers[1].UnassignOverlayGUI(GameScreen.Instance.P2Panel);
        }
        if (ZeppelinPlayers[2] != null && ZeppelinPlayers[2].HasJoined)
        {
            ZeppelinPlayers[2].AssignOverlayGUI(GameScreen.Instance.P3Panel);
        }
        else
        {
            ZeppelinPlayers[2].UnassignOverlayGUI(GameScreen.Instance.P3Panel);
        }
        if (ZeppelinPlayers[3] != null && ZeppelinPlayers[3].HasJoined)
        {
            ZeppelinPlayers[3].AssignOverlayGUI(GameScreen.Instance.P4Panel);
        }
        else
        {
            ZeppelinPlayers[3].UnassignOverlayGUI(GameScreen.Instance.P4Panel);
        }
    }

    //This is the post zeppelin level rise method. Now it's time to look at the empty stations that were assigned during the player
    //registration part and connecting the player objects to those ports.
    private void registerToEmptyStations(){
        PlayerCoopView pcv = GameView.Instance.LevelView.PlayerCoop;

        foreach (CoopPlayer p in ZeppelinPlayers){
            if (p.HasJoined){
                pcv.RegisterToEmptyStation(p);
            }
        }
    }

    //This is the pre zeppelin rise method. Use the PlayerCoopView class for the gondola in the level and figure out where players will be directed.
    private void assignEmptyStations(){
        PlayerCoopView pcv = GameView.Instance.LevelView.PlayerCoop;

        foreach (CoopPlayer p in ZeppelinPlayers)
        {
            if (p.HasJoined)
            {
                pcv.AssignEmptyStation(p);
            }
        }
    }

    private void registerPlayerInputs(){
        foreach (CoopPlayer ps in ZeppelinPlayers){
            // The InputRegistered check stops the same delegates being added twice when a state
            // repeats.
            if (ps.HasJoined && !ps.InputRegistered){
                registerInputs(ps);
            }
        }
    }

    private void unregisterPlayerInputs(){
        foreach (CoopPlayer ps in ZeppelinPlayers){
            if (ps.HasJoined && ps.InputRegistered){
                unregisterInputs(ps);
            }
        }
    }

    #region Custom button logic

    private void registerInputs(CoopPlayer ps){
        // The Rewired player is looked up by the slot's PlayerID.
        ps.Controller = ReInput.players.GetPlayer(ps.PlayerID);

        ps.Controller.AddInputEventDelegate(ps.OnStickX, UpdateLoopType.Update, CONTROLLER_STICK_X);
        ps.Controller.AddInputEventDelegate(ps.OnStickY, UpdateLoopType.Update, CONTROLLER_STICK_Y);
        ps.Controller.AddInputEventDelegate(ps.OnInteract, UpdateLoopType.Update, CONTROLLER_INTERACT);
        ps.Controller.AddInputEventDelegate(ps.OnSubmit, UpdateLoopType.Update, CONTROLLER_SUBMIT);
        ps.Controller.AddInputEventDelegate(ps.OnCancel, UpdateLoopType.Update, CONTROLLER_CANCEL);
        ps.Controller.AddInputEventDelegate(ps.OnPauseGame, UpdateLoopType.Update, CONTROLLER_PAUSE);

        // Marks the slot so registerPlayerInputs skips it next time.
        ps.PlayerInputRegistered();
    }

    public void UnregisterInputs(CoopPlayer ps)
    {
        unregisterInputs(ps);
    }

    private void unregisterInputs(CoopPlayer ps){
        // Looks the Rewired player up again instead of relying on the stored Controller.
        ps.Controller = ReInput.players.GetPlayer(ps.PlayerID);

        // Removal matches only with the same handler, update loop and action id used when adding.
        ps.Controller.RemoveInputEventDelegate(ps.OnStickX, UpdateLoopType.Update, CONTROLLER_STICK_X);
        ps.Controller.RemoveInputEventDelegate(ps.OnStickY, UpdateLoopType.Update, CONTROLLER_STICK_Y);
        ps.Controller.RemoveInputEventDelegate(ps.OnInteract, UpdateLoopType.Update, CONTROLLER_INTERACT);
        ps.Controller.RemoveInputEventDelegate(ps.OnSubmit, UpdateLoopType.Update, CONTROLLER_SUBMIT);
        ps.Controller.RemoveInputEventDelegate(ps.OnCancel, UpdateLoopType.Update, CONTROLLER_CANCEL);
        ps.Controller.RemoveInputEventDelegate(ps.OnPauseGame, UpdateLoopType.Update, CONTROLLER_PAUSE);

        ps.PlayerInputUnregistered();
    }
    #endregion
    #endregion
}
