/*
 * Runs when the component is enabled and shows or hides two things together: the Text on its own
 * GameObject and an optional Image. OnlyShowForController decides which. When the flag is set,
 * both are hidden. Otherwise both are shown, and the Image gets the sprite from getIconSprite.
 * Awake fills a map from each action to a key string, once per instance and before the first
 * OnEnable.
 */
using Evdarel;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplayInputButton : MonoBehaviour
{
    /// <summary>
    /// Only SwitchWeapon has an explicit value. FireWeapon1 and FireWeapon2 are 0 and 1, and every
    /// member after SwitchWeapon counts up from 8, so Interaction is 9 and Cancel is 28. Unity
    /// stores the number in serialized fields, so reordering or renumbering members changes what
    /// existing scene objects select.
    /// </summary>
    public enum CustomPlayerActions
    {
        FireWeapon1,
        FireWeapon2,
        SwitchWeapon = 8,
        Interaction,
        Pause,
        Special,
        StartDive,
        SpecialRight,
        DPadUp,
        DPadRight,
        DPadDown,
        DPadLeft,
        LeftStickUp,
        LeftStickRight,
        LeftStickDown,
        LeftStickLeft,
        RightStickUp,
        RightStickRight,
        RightStickDown,
        RightStickLeft,
        RightStick,
        LeftStick,
        Cancel,
    }

    public enum PlayerEnum
    {
        ANY_OR_KEYBOARD,
        P1,
        P2,
    }

    public bool OnlyShowForController;

    private string lookingFor;

    private Dictionary<CustomPlayerActions, string> dict;

    public DisplayInputButton.CustomPlayerActions CustomPlayerAction;
    public DisplayInputButton.PlayerEnum Player;
    public Image TargetImage;
    private Sprite getIconSprite()
    {
        return null;
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each action may appear only once. RightStick and
    /// LeftStick get no entry, so an indexer lookup for either of them would throw
    /// KeyNotFoundException.
    /// </summary>
    private void Awake()
    {
        dict = new Dictionary<CustomPlayerActions, string>();
        dict.Add(CustomPlayerActions.FireWeapon1, "KEYBINDINGS_TEXT_ACTION_FIREWEAPON_01");
        dict.Add(CustomPlayerActions.FireWeapon2, "KEYBINDINGS_TEXT_ACTION_FIREWEAPON_02");
        dict.Add(CustomPlayerActions.SwitchWeapon, "KEYBINDINGS_TEXT_ACTION_SWITCHWEAPONS");
        dict.Add(CustomPlayerActions.StartDive, "KEYBINDINGS_TEXT_ACTION_STARTDIVE");
        dict.Add(CustomPlayerActions.Interaction, "KEYBINDINGS_TEXT_ACTION_INTERACTION");
        dict.Add(CustomPlayerActions.Special, "KEYBINDINGS_TEXT_ACTION_SPECIALABILITY");
        dict.Add(CustomPlayerActions.SpecialRight, "KEYBINDINGS_TEXT_ACTION_SECONDSPECIALABILITY");
        dict.Add(CustomPlayerActions.Pause, "KEYBINDINGS_TEXT_ACTION_PAUSE");
        dict.Add(CustomPlayerActions.DPadUp, "KEYBINDINGS_TEXT_ACTION_DPADLUP");
        dict.Add(CustomPlayerActions.DPadRight, "KEYBINDINGS_TEXT_ACTION_DPADTIGHT");
        dict.Add(CustomPlayerActions.DPadDown, "KEYBINDINGS_TEXT_ACTION_DPADDOWN");
        dict.Add(CustomPlayerActions.DPadLeft, "KEYBINDINGS_TEXT_ACTION_DPADLEFT");
        dict.Add(CustomPlayerActions.LeftStickLeft, "KEYBINDINGS_TEXT_ACTION_MOVELEFT");
        dict.Add(CustomPlayerActions.LeftStickUp, "KEYBINDINGS_TEXT_ACTION_MOVEUP");
        dict.Add(CustomPlayerActions.LeftStickRight, "KEYBINDINGS_TEXT_ACTION_MOVERIGHT");
        dict.Add(CustomPlayerActions.LeftStickDown, "KEYBINDINGS_TEXT_ACTION_MOVEDOWN");
        dict.Add(CustomPlayerActions.RightStickLeft, "KEYBINDINGS_TEXT_ACTION_TURRETLEFT");
        dict.Add(CustomPlayerActions.RightStickUp, "KEYBINDINGS_TEXT_ACTION_TURRETUP");
        dict.Add(CustomPlayerActions.RightStickRight, "KEYBINDINGS_TEXT_ACTION_TURRETRIGHT");
        dict.Add(CustomPlayerActions.RightStickDown, "KEYBINDINGS_TEXT_ACTION_TURRETDOWN");
        dict.Add(CustomPlayerActions.Cancel, "KEYBINDINGS_TEXT_ACTION_CANCEL");
    }

    private void OnEnable()
    {
        // GetComponent returns null when no Text sits on this GameObject, and the checks below
        // allow for that.
        Text a = base.GetComponent<Text>();
        // The flag is read only here, so changing it at runtime takes effect at the next enable.
        if (OnlyShowForController)
        {
            if (TargetImage != null)
            {
                TargetImage.enabled = false;
            }

            if (a != null)
            {
                a.enabled = false;
            }
        }
        else
        {
            if (TargetImage != null)
            {
                TargetImage.enabled = true;
                TargetImage.sprite = getIconSprite();
            }

            if (a != null)
            {
                a.enabled = true;
            }
        }
    }
}
