/*
 * Builds a scrollable list of rebind buttons for one hardware type, keyboard or joystick, from a
 * Rewired controller map, and runs an InputMapper capture when a button is clicked. Each OnEnable
 * calls Ini, which sets up ignore lists, a new mapper and event subscriptions; OnDisable removes
 * them again. checkPermission switches between the list panel (child 0) and a fallback panel
 * (child 1) and rebuilds the list. StartMapping locks the EventSystem, the scroller and cancel
 * input and blanks the button's icon. The mapper's end events undo this through resetUI, whose
 * end-of-frame coroutine finally clears currentlyMapping. Bindings are saved to Rewired's user
 * data store after a successful mapping and on disable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;
using Evdarel;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerMappingController : MonoBehaviour, IResetableScreen
{
    /// <summary>
    /// Joystick edits the player's joystick map; any other value makes GetControllerMap use the
    /// keyboard map, though isAllowed only accepts Joystick or Keyboard.
    /// </summary>
    public ControllerType HardwareControllerType;
    /// <summary>
    /// Parent of the spawned buttons; clear destroys all of its children, so it should hold only
    /// rebind buttons.
    /// </summary>
    public RectTransform Container;
    /// <summary>
    /// The prefab's child at index 2 must carry both an Image and a VisualButtonDisplay, because
    /// StartMapping, resetUI, OnInputMapped and spawnButton all reach the icon by that index.
    /// </summary>
    public GameObject ButtonPrefab;
    Player player;
    /// <summary>
    /// Passed to ReInput.players.GetPlayer in Ini; nothing here assigns it, so it keeps its default
    /// of 0.
    /// </summary>
    int PlayerID;

    [Header("ScrollView Config")]

    ScrollRect myScroll;

    /// <summary>
    /// Length in seconds of the tween in adjustScroll; ScrollAdjustEasing maps its 0 to 1 progress
    /// to the blend between start and target.
    /// </summary>
    [SerializeField] float scrollAdjustDuration = 0.3f;
    public AnimationCurve ScrollAdjustEasing;


    /// <summary>
    /// Element identifier names left out of the list and, on joystick screens, rejected while
    /// capturing.
    /// </summary>
    List<string> ignoreForMapping;
    /// <summary>
    /// Action descriptive names left out of the list, so the movement and aim axes get no rebind
    /// button.
    /// </summary>
    List<string> ignoreActionsForMapping;

    public Sprite BlankButton;

    Rewired.InputMapper.ConflictFoundEventData conflictData;
    InputMapper inputMapper;
    /// <summary>
    /// True from StartMapping until delayedUIReset runs; OnSave checks it so nothing is saved
    /// mid-capture.
    /// </summary>
    bool isMapping = false;
    /// <summary>
    /// The button whose binding is being captured; it stays set until the end of the frame after
    /// resetUI, so handlers can still reselect it right after calling resetUI.
    /// </summary>
    Button currentlyMapping;
    /// <summary>
    /// Icon sprite saved before it is blanked, put back by resetUI(true) when a capture ends
    /// without a new binding.
    /// </summary>
    Sprite buttonBefore;

    /// <summary>
    /// Captured in OnEnable and disabled during capture, so UI navigation and submit input are not
    /// processed while the mapper listens for a press.
    /// </summary>
    EventSystem currentEventSystem;

    ContinousScrollItemScaler scroller;

    UICanvas myUICanvas;

    /// <summary>
    /// Caches the UICanvas whose cancel block is raised during capture and lowered again in
    /// resetUI.
    /// </summary>
    private void Start()
    {
        myUICanvas = GetComponentInParent<UICanvas>();
    }

    /// <summary>
    /// Loads the default maps for this hardware type, then rebuilds the list and reselects the
    /// button at the same position as the current selection.
    /// </summary>
    public void ResetScreen()
    {
        ResetBindings();
        int selected = getSelectedIndex();
        populateButtons(selected);
    }

    /// <summary>
    /// Prefers the last active joystick, else the first joystick; map category 0 and layout 0 are
    /// requested in both branches. With no joystick connected, even a joystick screen gets the
    /// keyboard map.
    /// </summary>
    ControllerMap GetControllerMap()
    {
        int id = 0;
        if (HardwareControllerType == ControllerType.Joystick && player.controllers.joystickCount > 0)
        {
            var tempController = player.controllers.GetLastActiveController(ControllerType.Joystick);
            if (tempController == null)
                tempController = player.controllers.Joysticks.FirstOrDefault();
            // Only reached when the player has at least one joystick, so a joystick is expected
            // to exist here.
            id = tempController.id;

            return player.controllers.maps.GetMap<JoystickMap>(id, 0, 0);
        }
        else
        {
            id = player.controllers.Keyboard.id;
            return player.controllers.maps.GetMap<KeyboardMap>(id, 0, 0);
        }
    }
    /// <summary>
    /// Runs on every enable and creates a new InputMapper each time; OnDisable unhooks the old one,
    /// so handlers do not pile up across enables.
    /// </summary>
    void Ini()
    {
        ignoreForMapping = new List<string>();
        ignoreForMapping.Add("Left Stick Y");
        ignoreForMapping.Add("Left Stick X");
        ignoreForMapping.Add("Right Stick Y");
        ignoreForMapping.Add("Right Stick X");
        ignoreForMapping.Add("Touchpad Button");
        ignoreForMapping.Add("touch pad button");
        ignoreForMapping.Add("Touch Pad Button");


        ignoreActionsForMapping = new List<string>();
		ignoreActionsForMapping.Add("DYN_CONTROLS_MOVEHORIZONTAL");
		ignoreActionsForMapping.Add("DYN_CONTROLS_MOVEVERTICAL");
        ignoreActionsForMapping.Add("DYN_CONTROLS_AIMHORIZONTAL");
		ignoreActionsForMapping.Add("DYN_CONTROLS_AIMVERTICAL");

        player = ReInput.players.GetPlayer(PlayerID);

        myScroll = GetComponentInChildren<ScrollRect>();

        inputMapper = new InputMapper();
        // After 3 seconds without input the mapper raises TimedOutEvent, handled by OnTimedOut.
        inputMapper.options.timeout = 3f;
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;
        inputMapper.options.checkForConflicts = true;
        // Every element the mapper polls is filtered through OnIsElementAllowed before it can be
        // bound.
        inputMapper.options.isElementAllowedCallback = OnIsElementAllowed;

        inputMapper.ConflictFoundEvent += OnConflictFound;
        inputMapper.InputMappedEvent += OnInputMapped;
        inputMapper.ErrorEvent += OnInputError;
        inputMapper.StartedEvent += OnMappingStarted;
        inputMapper.TimedOutEvent += OnTimedOut;


        ReWiredMouseHider.OnControllerUsingChanged += onUsageChanged;

        // Only the joystick screen follows connect and disconnect events, since only its
        // permission depends on connected joysticks.
        if (HardwareControllerType == ControllerType.Joystick)
        {
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
            ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
        }

        // checkPermission already builds the list when allowed. When it is not, the list is still
        // built, and GetControllerMap then falls back to the keyboard map because no joystick is
        // present.
        if (checkPermission() == false)
        {
            populateButtons(-1);
        }
    }

    private void onUsageChanged(bool usingCOntroller)
    {
    }

    private void OnEnable()
    {
        // Until Rewired is ready, Ini and the state captured here are skipped for this enable.
        if (ReInput.isReady == false)
            return;

        isMapping = false;
        currentEventSystem  = EventSystem.current;
        scroller = GetComponentInParent<ContinousScrollItemScaler>();

        Ini();
    }

    void disableBlades()
    {
        scroller.DisableScrolling();
    }

    void enableBlades()
    {
        scroller.EnableScrolling();
    }

    private void OnDisable()
    {
        // The EventSystem and scroller are unlocked first, since the screen may be disabled in the
        // middle of a capture.
        currentEventSystem.enabled = true;
        enableBlades();

        // A pending capture gets its original icon back before the mapper is stopped.
        if(currentlyMapping != null)
            resetUI(true);

        if (inputMapper != null)
        {
            inputMapper.Stop();
            inputMapper.RemoveAllEventListeners();
        }
            
        SaveMapping();
        player.RemoveInputEventDelegate(OnSave);

        inputMapper.ConflictFoundEvent -= OnConflictFound;
        inputMapper.InputMappedEvent -= OnInputMapped;
        inputMapper.TimedOutEvent -= OnTimedOut;
        inputMapper.ErrorEvent -= OnInputError;
        inputMapper.StartedEvent -= OnMappingStarted;

        ReWiredMouseHider.OnControllerUsingChanged -= onUsageChanged;

        if (HardwareControllerType == ControllerType.Joystick)
        {
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
            ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        }
    }

    /// <summary>
    /// Returns the sibling index of the selected object under its parent, or 0 when nothing is
    /// selected or it has no parent; for example, selecting the third button returns 2.
    /// </summary>
    int getSelectedIndex()
    {
        var selected = EventSystem.current.currentSelectedGameObject;

        if(selected != null && selected.transform.parent != null)
        {
            var parent = selected.transform.parent;

            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);

                if(child.gameObject.Equals(selected))
                {
                    return i;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Joystick screens need at least one connected joystick, keyboard screens are always allowed,
    /// and any other type is refused.
    /// </summary>
    bool isAllowed()
    {
        if (HardwareControllerType == ControllerType.Joystick)
        {
            if(player.controllers.joystickCount > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        if(HardwareControllerType == ControllerType.Keyboard)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Shows child 0 and rebuilds the list at the current selection when allowed, otherwise shows
    /// child 1; returns the permission either way.
    /// </summary>
    bool checkPermission()
    {
        bool permission = isAllowed();

        if (isAllowed())
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(1).gameObject.SetActive(false);

            int selected = getSelectedIndex();
            populateButtons(selected);
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(true);
        }

        return permission;
    }

    /// <summary>
    /// Connect, disconnect and pre-disconnect events all re-run checkPermission, so the panel and
    /// the list follow the joystick count.
    /// </summary>
    void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        checkPermission();
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        checkPermission();
    }

    void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        checkPermission();
    }

    /// <summary>
    /// Saves on the button-down of the delegate's action, but never while a capture is running.
    /// </summary>
    void OnSave(InputActionEventData data)
    {
        bool mapped = data.GetButtonDown();

        if (mapped)
        {
            if(isMapping)
            {
                return;
            }
            SaveMapping();
        }
    }


    /// <summary>
    /// Writes all bindings through Rewired's user data store; this does nothing if Rewired is not
    /// ready.
    /// </summary>
    public void SaveMapping()
    {
        if (ReInput.isReady)
        {
            ReInput.userDataStore.Save();
        }
    }

    /// <summary>
    /// Replaces this hardware type's maps with the defaults; custom bindings for it are lost on the
    /// next save.
    /// </summary>
    public void ResetBindings()
    {
        player.controllers.maps.LoadDefaultMaps(HardwareControllerType);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during this loop and
    /// each old child is visited once. Buttons spawned right after sit beside the old ones until
    /// then.
    /// </summary>
    void clear()
    {
        for (int i = 0; i < Container.transform.childCount; i++)
        {
            Destroy(Container.transform.GetChild(i).gameObject);
        }
    }

    void printAllMaps()
    {
        var listOfControllers = player.controllers.Controllers.ToList();
        foreach (var controller in listOfControllers)
        {
            var maps = ReInput.players.GetPlayer(PlayerID).controllers.maps.GetAllMaps().ToList();
            foreach (var map in maps)
            {
                if (map.controllerType != ControllerType.Joystick)
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// i counts only the buttons actually spawned, so selected is an index into the visible list.
    /// For example, if the first two element maps are ignored sticks, the third becomes button 0.
    /// </summary>
    void populateButtons(int selected = -1)
    {
        clear();

        int i = 0;

        var map = GetControllerMap();
        var allElementsInMap = map.GetElementMaps();
        foreach (var action in allElementsInMap)
        {
            // The action is looked up so that filtering can use its descriptive name, not just the
            // element name.
            var inputAction = ReInput.mapping.GetAction(action.actionId);

            if (ignoreForMapping.Contains(action.elementIdentifierName))
            {
                continue;
            }
            if (ignoreActionsForMapping.Contains(inputAction.descriptiveName))
            {
                continue;
            }

            if (i == selected)
            {
                spawnButton(action, i, true);
            }
            else
            {
                spawnButton(action, i, false);
            }

            i++;
        }
    }

    /// <summary>
    /// The locks go on in this order before the mapper starts; each of them is undone by resetUI
    /// and delayedUIReset when the capture ends.
    /// </summary>
    void StartMapping(Button b, ActionElementMap action)
    {
        myUICanvas.SetCancelBlock(true);

        var actionIndex = action.actionId;

        disableBlades();
        isMapping = true;
        b.interactable = false;
        currentEventSystem.enabled = false;

        currentlyMapping = b;

        // The current icon is stored before it is blanked so that a failed, cancelled or timed-out
        // capture can restore it.
        buttonBefore = currentlyMapping.transform.GetChild(2).gameObject.GetComponent<Image>().sprite;
        currentlyMapping.transform.GetChild(2).gameObject.GetComponent<Image>().sprite = BlankButton;

        var controlmap = GetControllerMap();

        InputMapper.Context context;
        // actionElementMapToReplace makes the captured input overwrite this exact binding rather
        // than add a second one; AxisRange.Full binds the whole axis.
        context = new InputMapper.Context

        {
            actionId = actionIndex,
            controllerMap = controlmap,
            actionRange = AxisRange.Full,
            actionElementMapToReplace = action
        };

        // If the capture fails to start, the locks set above are released and the icon restored.
        if(inputMapper.Start(context) == false)
        {
            myUICanvas.SetCancelBlock(false);
            resetUI(true);
        }
    }

    /// <summary>
    /// resetUI runs first but only clears currentlyMapping at the end of the frame, so the reselect
    /// call can still read it.
    /// </summary>
    void OnTimedOut(InputMapper.TimedOutEventData data)
    {
        resetUI(true);
        reselectButton(currentlyMapping.gameObject);
    }

    /// <summary>
    /// Like the other end handlers, this one calls resetUI, so the EventSystem and button are
    /// unlocked.
    /// </summary>
    void OnInputError(InputMapper.ErrorEventData data)
    {
        reselectButton(currentlyMapping.gameObject);
        myUICanvas.SetCancelBlock(false);
        resetUI(true);
        Debug.LogError("[MappingError]" + data.message);
    }

    void OnMappingStarted(InputMapper.StartedEventData data)
    {
    }

    /// <summary>
    /// The new icon comes from VisualButtonMapper by action and category. resetUI(false) keeps that
    /// icon instead of restoring buttonBefore, and the binding is saved at once.
    /// </summary>
    void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        var action = ReInput.mapping.GetAction(data.actionElementMap.actionId);
        
        if (HardwareControllerType == ControllerType.Joystick)
        {
            currentlyMapping.transform.GetChild(2).gameObject.GetComponent<Image>().sprite =VisualButtonMapper.Instance.GetIcon(data.actionElementMap.actionId, action.categoryId, false);
        }
        else
        {
            currentlyMapping.transform.GetChild(2).gameObject.GetComponent<Image>().sprite = VisualButtonMapper.Instance.GetKeyboardIcon(data.actionElementMap.actionId, action.categoryId);             
        }

        reselectButton(currentlyMapping.gameObject);
        resetUI(false);
        SaveMapping();
    }

    /// <summary>
    /// Joystick screens reject keyboard input, names in ignoreForMapping and names containing
    /// lowercase "touch"; the Contains check is case-sensitive, so "Touch Pad Button" is caught by
    /// the ignore list instead. Keyboard screens accept every polled element.
    /// </summary>
    bool OnIsElementAllowed(ControllerPollingInfo info)
    {
        bool joystickControl = HardwareControllerType != ControllerType.Keyboard;
        bool keyboardInfo = info.controllerType == ControllerType.Keyboard;
        bool ignored = ignoreForMapping.Contains(info.elementIdentifierName);
        bool touchPad = info.elementIdentifierName.Contains("touch");

        if (joystickControl)
        {
            if (keyboardInfo || ignored || touchPad)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Selection is set from a coroutine at the end of the frame. A destroyed object compares equal
    /// to null in Unity, so it is skipped.
    /// </summary>
    void reselectButton(GameObject go)
    {
        StartCoroutine(reselectButtonRoutine(go));
    }

    IEnumerator reselectButtonRoutine(GameObject go)
    {
        yield return new WaitForEndOfFrame();

        if (go != null)
        {
            currentEventSystem.SetSelectedGameObject(go);
        }
    }

    void OnStopped(InputMapper.StoppedEventData data)
    {
        resetUI();
        reselectButton(currentlyMapping.gameObject);
    }

    void OnCanceled(InputMapper.CanceledEventData data)
    {
        resetUI(true);
        reselectButton(currentlyMapping.gameObject);
    }

    void OnConflictFound(InputMapper.ConflictFoundEventData data)
    {
        resetUI(true);
        reselectButton(currentlyMapping.gameObject);
    }

    /// <summary>
    /// Optionally restores the saved icon and releases the cancel block straight away; unlocking
    /// the EventSystem, button and scroller waits for the end of the frame.
    /// </summary>
    void resetUI(bool resetButton = false)
    {

        if (resetButton)
        {
            currentlyMapping.transform.GetChild(2).gameObject.GetComponent<Image>().sprite = buttonBefore; 
        }

        myUICanvas.SetCancelBlock(false);

        StartCoroutine(delayedUIReset());
    }

    IEnumerator delayedUIReset()
    {
        yield return new WaitForEndOfFrame();

        // A failed start also raises the error event, so two resets can wait on the same frame;
        // the first one does the work.
        if (currentlyMapping == null)
            yield break;

        // Unlocks everything StartMapping locked, then drops the button reference so a second
        // queued reset stops at the check above.
        currentEventSystem.enabled = true;
        currentlyMapping.interactable = true;
        enableBlades();
        isMapping = false;

        currentlyMapping = null;
    }

    /// <summary>
    /// The button is parented with its world position kept, so localScale is reset to one to undo
    /// any scale change from the reparenting.
    /// </summary>
    void spawnButton(ActionElementMap action, int index, bool selected = false)
    {
        GameObject go = Instantiate(ButtonPrefab, transform.position, Quaternion.identity);
        go.transform.SetParent(Container);
        go.transform.localScale = Vector3.one;

        var buttonComponent = go.GetComponent<Button>();

        var actionName = go.GetComponentInChildren<Evdarel.Localization.LocalizerView>(true);
        // The label text is the action's descriptive name, handed to the localizer.
        actionName.Set(ReInput.mapping.GetAction(action.actionId).descriptiveName);
        VisualButtonDisplay icon = go.transform.GetChild(2).gameObject.GetComponent<VisualButtonDisplay>();
        icon.SetActionID(action.actionId);

        var actionid = ReInput.mapping.GetAction(action.actionId).categoryId;

        // The icon is forced to controller or keyboard glyphs to match this screen, whatever
        // device is active.
        if(HardwareControllerType == ControllerType.Joystick)
        {
            icon.ForcedControllerType = VisualButtonDisplay.ControllerTypeEnum.CONTROLLER;
        }
        else
        {
            icon.ForcedControllerType = VisualButtonDisplay.ControllerTypeEnum.KEYBOARD;
        }


        // The click handler captures this button and its element map, so each button rebinds its
        // own entry.
        buttonComponent.onClick.AddListener(() => { StartMapping(buttonComponent, action); });

        EventTrigger trigger = go.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Select;
        // On select, the button's list index is passed to OnItemSelect, which scrolls it into
        // view.
        entry.callback.AddListener((data) => { OnItemSelect(data, index); });
        trigger.triggers.Add(entry);

        if (selected == true)
        {
            reselectButton(go);
        }
    }

    /// <summary>
    /// Maps the index to 0 to 1 over childCount - 1 and inverts it, since a vertical scrollbar
    /// value of 1 is the top. With 5 children, index 1 gives 0.25 and a target of 0.75; with one
    /// child, InverseLerp(0, 0, 0) returns 0, so the target is 1.
    /// </summary>
    void OnItemSelect(BaseEventData data, int index)
    {
        if(myScroll == null || myScroll.content == null)
        { 
            return; 
        }

        int elementAmount = myScroll.content.childCount - 1; //-1 because of index starting at 0
        float position = Mathf.InverseLerp(0, elementAmount, index);

        StartCoroutine(adjustScroll(1f - position));
    }

    /// <summary>
    /// Eases from the current scrollbar value toward the target each frame, then sets the target
    /// exactly, since the last timer step stops short of the full duration.
    /// </summary>
    IEnumerator adjustScroll(float target)
    {
        float start = myScroll.verticalScrollbar.value;

        for (float timer = 0; timer < scrollAdjustDuration; timer += Time.deltaTime)
        {
            float lerp = Mathf.InverseLerp(0, scrollAdjustDuration, timer);
            float curveLerp = ScrollAdjustEasing.Evaluate(lerp);

            myScroll.verticalScrollbar.value = Mathf.Lerp(start, target, curveLerp);
            yield return null;
        }

        myScroll.verticalScrollbar.value = target;
	}
}
