/*
 * Keeps a static record of the current controller play style and switches it between single-player
 * and co-op when CallControllerApplet is called. Awake stores the latest instance in a static
 * field. Both mode queries return false and callControllerApplet has no body, so a style change
 * only updates the static field.
 */
using UnityEngine;

public class SwitchControllerAssignment : MonoBehaviour
{
    public static System.Action<int> OnAppletClosed;

    private static PlayerStyleEnum currentStyle;

    public PlayerStyleEnum AllowedPlayStyle;

    private static SwitchControllerAssignment _instance;

    public static int BeforePlayerCount = 1;

    public static int CurrentPlayerCount = 1;

    private const int numberOfControllers = 5;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the component that woke last is the one
        // kept.
        _instance = this;
    }

    public bool HasHandheldOrDualMode()
    {
        bool result = false;
        return result;
    }

    public bool HasHorizontalMode()
    {
        bool result = false;
        return result;
    }

    private static void joyConSetUpMultiplayer()
    {
        currentStyle = PlayerStyleEnum.ZEPPELIN_COOP;
    }

    private static void joyConSetUpSingleplayer()
    {
        currentStyle = PlayerStyleEnum.SINGLEPLAYER_DEFAULT;
    }

    public static void CallControllerApplet(PlayerStyleEnum style)
    {
        switch (style)
        {
            // Single-player is set only when the style differs, while co-op is set on every call.
            case PlayerStyleEnum.SINGLEPLAYER_DEFAULT: {
                if (currentStyle != style)
                    joyConSetUpSingleplayer();
                break;
            }
            case PlayerStyleEnum.ZEPPELIN_COOP: {
                joyConSetUpMultiplayer();
                break;
            }
        }
    }

    private static void callControllerApplet()
    {
    }
}
