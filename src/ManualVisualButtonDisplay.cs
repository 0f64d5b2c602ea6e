/*
 * Shows a button-prompt sprite that matches the current input device, on an Image, a
 * SpriteRenderer, or both. Awake subscribes to Rewired connect, disconnect and pre-disconnect
 * events and to the mouse hider's usage change, and OnDestroy removes these subscriptions. Each of
 * these events, and OnEnable, recomputes the sprite through getSprite. getSprite picks the
 * keyboard art when no controller is in use and otherwise matches on the joystick's name.
 */
using UnityEngine;

using UnityEngine.UI;


public class ManualVisualButtonDisplay : MonoBehaviour
{
    public enum ControllerTypeEnum
    {
        NONE,
        CONTROLLER,
        KEYBOARD
    }
    public Sprite KeybaordAndMouse;
    public Sprite XboxOne;
    public Sprite PS4;
    public Sprite Switch;
    public Sprite BitDo8;

    private Image myImg;
    private SpriteRenderer mySprite;

    [SerializeField]
    bool printButtonName = false;




    void Awake()
    {
        myImg = GetComponent<Image>();
        mySprite = GetComponent<SpriteRenderer>();
        Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;
        Rewired.ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        Rewired.ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        ReWiredMouseHider.OnControllerUsingChanged += onUsageChanged;
    }

    void OnEnable()
    {
        updateSprite();
    }

    private Sprite getSprite()
    {
        if (ReWiredMouseHider.UsingController)
        {
            //switch/xbox/ps4
            string myName = (Rewired.ReInput.controllers.GetLastActiveController(Rewired.ControllerType.Joystick) ?? (Rewired.ReInput.controllers.joystickCount > 0 ? Rewired.ReInput.controllers.Joysticks[0] : null))?.name ?? "";
            // The checks run in order and the first match wins, so a name that fits several
            // families takes the earliest sprite.
            if (myName.Contains("Xbox") || myName.Contains("Microsoft"))
            {
                return XboxOne;
            }
            else if (myName.Contains("PS") || myName.Contains("Sony") || myName.Contains("Playstation") || myName.Contains("DualShock"))
            {
                return PS4;
            }
            else if (myName.Contains("Nintendo") || myName.Contains("Switch") || myName.Contains("Joy"))
            {
                return Switch;
            }
            else if (myName.Contains("8Bitdo") || myName.Contains("NES30") || myName.Contains("8Bit"))
            {
                return BitDo8;
            }

            // Any name that matches no family falls back to the Xbox sprite.
            return XboxOne;



        }
        else
        {
            return KeybaordAndMouse;
        }

    }

    void OnDestroy()
    {
        Rewired.ReInput.ControllerConnectedEvent -= OnControllerConnected;
        Rewired.ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        Rewired.ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;

        ReWiredMouseHider.OnControllerUsingChanged -= onUsageChanged;
    }

    void onUsageChanged(bool usingController)
    {
        updateSprite();
    }

    void updateSprite()
    {
        setImage(getSprite());
    }

    /// <summary>
    /// Either component may be missing. Only those found in Awake are updated.
    /// </summary>
    void setImage(Sprite s)
    {
        if (myImg != null)
        {
            myImg.sprite = s;
        }

        if (mySprite != null)
        {
            mySprite.sprite = s;
        }
    }

    private void OnControllerConnected(Rewired.ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }

    private void OnControllerDisconnected(Rewired.ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }

    private void OnControllerPreDisconnect(Rewired.ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }
}
