/*
 * Shows the input icon bound to one Rewired action on an attached UI Image, SpriteRenderer, or
 * both. The icon refreshes on enable, when a controller connects, disconnects or is about to
 * disconnect, when the player switches between controller and keyboard, and when the forced
 * controller type is set. With no forced type it follows the device currently in use; otherwise it
 * shows controller or keyboard icons. Subscriptions made in Awake are removed in OnDestroy.
 */
using System;
using Rewired;
using UnityEngine;
using RewiredButton = RewiredConsts.Action;
using UnityEngine.UI;

public class VisualButtonDisplay : MonoBehaviour
{
    public enum ControllerTypeEnum
    {
        NONE,
        CONTROLLER,
        KEYBOARD
    }
    
    /// <summary>
    /// Either renderer may be absent; setImage skips whichever is null.
    /// </summary>
    Image myImg;

    [SerializeField]
    private int playerID;
    /// <summary>
    /// Not serialized, so it starts at NONE, which lets the current device decide.
    /// </summary>
    private ControllerTypeEnum forcedControllerType;

    private SpriteRenderer mySprite;

    /// <summary>
    /// Holds a Rewired action ID; the attribute lets the inspector pick it from the RewiredConsts
    /// action list.
    /// </summary>
    [ActionIdProperty(typeof(RewiredButton))]
    [SerializeField]
    private int reWiredAction;

    [SerializeField]
    private bool printButtonName;

    public ControllerTypeEnum ForcedControllerType
    {
        get { return forcedControllerType;}
        set
        {
            forcedControllerType = value;
            // Refreshes immediately so the change shows without waiting for an input event.
            updateSprite();
        }
    }

    /// <summary>
    /// Does not refresh the sprite; the new player shows at the next refresh trigger.
    /// </summary>
    public void SetPlayerID(int newID)
    {
        playerID = newID;
    }

    /// <summary>
    /// Does not refresh the sprite; the new action shows on enable, on a device event or on a
    /// forced type change.
    /// </summary>
    public void SetActionID(int newActionID)
    {
        reWiredAction = newActionID;
    }

    // Use this for initialization
    void Awake ()
    {
        myImg = GetComponent<Image>();
        mySprite = GetComponent<SpriteRenderer>();
        
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        // This is a static event, so it is removed in OnDestroy to keep it from holding a
        // reference to the destroyed component.
        ReWiredMouseHider.OnControllerUsingChanged += onUsageChanged;
    }

    private void OnEnable()
    {
        updateSprite();
    }

    private void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        
        ReWiredMouseHider.OnControllerUsingChanged -= onUsageChanged;
    }

    void onAppletClosed(int newPlayerCount)
    {
        
        updateSprite();
    }

    void onUsageChanged(bool usingController)
    {
        updateSprite();
    }

    void updateSprite()
    {
        var actionElementMapList = ReInput.mapping.GetAction(reWiredAction);
        // For an unknown action ID, the current sprite is left unchanged.
        if (actionElementMapList == null) return;

        switch (forcedControllerType)
        {
            case ControllerTypeEnum.NONE:
                // Chooses by which kind of device ReWiredMouseHider currently reports as in use.
                if (ReWiredMouseHider.UsingController)
                    setImage(
                                VisualButtonMapper.Instance.GetIcon(reWiredAction, 
                                    actionElementMapList.categoryId,
                                    printButtonName,
                                    playerID));
                else
                    setImage(
                        VisualButtonMapper.Instance.GetKeyboardIcon(reWiredAction, 
                            actionElementMapList.categoryId,
                            playerID));
                break;
            
            case ControllerTypeEnum.CONTROLLER:
                setImage(
                        VisualButtonMapper.Instance.GetIcon(reWiredAction, 
                        actionElementMapList.categoryId,
                        printButtonName,
                        playerID));
                break;
            
            case ControllerTypeEnum.KEYBOARD:
                setImage(
                    VisualButtonMapper.Instance.GetKeyboardIcon(reWiredAction, 
                    actionElementMapList.categoryId,
                    playerID));
                break;
        }
    }

    void setImage(Sprite s)
    {
        // Both renderers receive the same sprite when both are present.
        if (myImg != null)
            myImg.sprite = s;

        if (mySprite != null)
            mySprite.sprite = s;
    }
    
    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }

    void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        updateSprite();
    }
}
