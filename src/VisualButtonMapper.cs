/*
 * Finds the button sprite to show for a Rewired action. Awake caches four Rewired players and
 * claims the static Instance. GetIcon maps an action to the name of the element bound to it in the
 * player's joystick or keyboard map, picks a VisualButtonMapData by the joystick's name, and looks
 * up the sprite by that element name. GetKeyboardIcon does the same against the keyboard map and
 * the Keyboard data only. Any failed step yields UnknownButton.
 */
using Rewired;
using Rewired.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class VisualButtonMapper : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static VisualButtonMapper Instance;

    /// <summary>
    /// Inspector-assigned sprite tables; GetMapData chooses among them by controller name.
    /// </summary>
    public VisualButtonMapData XboxOne;
    public VisualButtonMapData PS4;
    public VisualButtonMapData Switch;
    public VisualButtonMapData BitDo8;
    public VisualButtonMapData Generic;
    public VisualButtonMapData Keyboard;


    [Header("Console Specific Maps")]
    //Console Specific Maps
    public VisualButtonMapData PS4_Console;
    public VisualButtonMapData XboxOne_Console;

    public Sprite UnknownButton;


    private Player p1;
    private Player p2;
    private Player p3;
    private Player p4;


    private Player getPlayer(int playerID = 0)
    {

        // IDs 0 to 3 pick a cached player; any other ID falls back to the first.
        switch (playerID)
        {
            case 0: return p1;
            case 1: return p2;
            case 2: return p3;
            case 3: return p4;
        }

        return p1;
    }



    /// <summary>
    /// When any joystick is connected and this player has one, the joystick map is used even if this
    /// player last used the keyboard; otherwise the keyboard map is used.
    /// </summary>
    private ControllerMap GetControllerMap(int categoryId, int playerID = 0)
    {
        Player p = getPlayer(playerID);

        if (ReInput.controllers.joystickCount > 0) //Default Joystick
        {
            // Prefers the joystick this player used last, else the first joystick assigned to it.
            int? joystickId = p.controllers.GetLastActiveController(ControllerType.Joystick)?.id
                ?? p.controllers.Joysticks.FirstOrDefault()?.id;

            if (joystickId.HasValue)
            {
                // Returns layout 0 of the given category on that joystick.
                return p.controllers.maps.GetMap<JoystickMap>(joystickId.Value, categoryId, 0);
            }
        }

        if (p == null)
        {
            return default;
        }

        ControllerMap map = p.controllers.maps.GetMap<KeyboardMap>(ReInput.controllers.Keyboard.id, categoryId, 0);

        return map;
    }


    private ControllerMap GetKeyboardMap(int categoryId, int playerID = 0)
    {
        Player p = getPlayer(playerID);

        ControllerMap map = p.controllers.maps.GetMap<KeyboardMap>(ReInput.controllers.Keyboard.id, categoryId, 0); //Default Keyboard

        return map;

    }



    void Awake()
    {
        // Players are fetched only here, so getPlayer and every lookup depend on Awake having run.
        p1 = ReInput.players.GetPlayer(RewiredConsts.Player.Player0);
        p2 = ReInput.players.GetPlayer(RewiredConsts.Player.Player1);
        p3 = ReInput.players.GetPlayer(RewiredConsts.Player.Player2);
        p4 = ReInput.players.GetPlayer(RewiredConsts.Player.Player3);



        if (Instance == null)
        {
            Instance = this;
        }
    }



    void printController(Player p)
    {
        Controller[] controllers = p.controllers.Joysticks.ToArray();
        foreach (var controller in controllers)
        {
        }
    }

    VisualButtonMapData GetMapData(int playerID)
    {
        VisualButtonMapData result = null;
        var p = getPlayer(playerID);
        // Uses the same joystick preference as GetControllerMap; no joystick at all selects the
        // Keyboard table.
        var c = p.controllers.GetLastActiveController(ControllerType.Joystick)
             ?? p.controllers.Joysticks.FirstOrDefault();

        if (c == null)
        {
            //Keyboard
            return Keyboard;
        }

        // Checks run in order and the first match wins, using case-sensitive substrings; a name
        // containing both "Xbox" and "Joy" gets XboxOne.
        if (c.name.Contains("Xbox") || c.name.Contains("Microsoft") || c.name.Contains("XInput"))
        {
            return XboxOne;
        }

        if (c.name.Contains("PS") || c.name.Contains("Sony") || c.name.Contains("Playstation") || c.name.Contains("DualShock"))
        {
            return PS4;
        }

        if (c.name.Contains("Nintendo") || c.name.Contains("Switch") || c.name.Contains("Joy"))
        {
            return Switch;
        }

        if (c.name.Contains("8Bitdo") || c.name.Contains("NES30") || c.name.Contains("8Bit"))
        {
            return BitDo8;
        }

        // Names that match none of the lists use Generic.
        return Generic;
    }

    public Sprite GetButtonIcon(string buttonName, int playerID)
    {
        var data = GetMapData(playerID);

        // Null when the chosen table slot is unassigned in the inspector.
        if(data == null)
        { 
            return UnknownButton;
        }

        // Matches exact button names; the first mapping with that name is used.
        var map = data.Mappings.Find(mp => mp.ReWiredButtonName.Equals(buttonName));
        if (map != null)
        {
            return map.Icon;
        }

        return UnknownButton;
    }

    public Sprite GetKeyboardIcon(string buttonName)
    {

        var data = Keyboard;
        // Uses the Keyboard table whatever controller the player has.
        var map = data.Mappings.Find(mp => mp.ReWiredButtonName.Equals(buttonName));
        if (map != null)
        {
            return map.Icon;
        }


        return UnknownButton;
    }

    string getButtoNameByActionID(int actionID, int categoryID, int playerID = 0)
    {
        ControllerMap map = GetControllerMap(categoryID, playerID);

        if (map == null)
        {
            return string.Empty;
        }

        var maps = map.GetElementMaps();
        if (maps == null)
        {
            return string.Empty;
        }


        // Takes the first element map bound to the action, so an action bound to several elements
        // reports only that one.
        var ls = maps.ToList().Find(a => a.actionId == actionID);

        if (ls != null)
        {
            return ls.elementIdentifierName;
        }

        return string.Empty;

    }

    string getKeyNameByActionID(int actionID, int categoryID, int playerID = 0)
    {
        ControllerMap map = GetKeyboardMap(categoryID, playerID);

        if (map == null)
        {
            return string.Empty;
        }

        // Always reads the keyboard map, even when joysticks are connected.
        var ls = map.GetElementMaps().ToList().Find(a => a.actionId == actionID);
        if (ls != null)
        {
            return ls.elementIdentifierName;
        }

        return string.Empty;

    }


    public Sprite GetIcon(int ActionID, int categoryID, bool printButtonName = false, int playerID = 0)
    {
        int newCategory = categoryID;
        // Categories 1 and 2 are swapped before lookup and all others pass through; e.g. 1 is
        // looked up as 2.
        if (categoryID == 1)
        { newCategory = 2; }
        else if (categoryID == 2)
        { newCategory = 1; }

        var name = getButtoNameByActionID(ActionID, newCategory, playerID);

        // An empty name from a failed lookup still goes through GetButtonIcon, which returns
        // UnknownButton when no mapping matches.
        var icon = GetButtonIcon(name, playerID);
        return icon;

    }

    public Sprite GetKeyboardIcon(int ActionID, int categoryID, int playerID = 0)
    {

        int newCategory = categoryID;
        if (categoryID == 1)
        { newCategory = 2; }
        else if (categoryID == 2)
        { newCategory = 1; }


        var name = getKeyNameByActionID(ActionID, newCategory, playerID);
        var icon = GetKeyboardIcon(name);

        return icon;
    }





    void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
    }

    void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {

    }

    private void OnDestroy()
    {
    }
}
