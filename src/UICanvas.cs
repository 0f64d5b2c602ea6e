/*
 * Shows and hides a UI canvas as the game state changes, and drives its entry and exit effects. On
 * each state change it applies the ignore, block and activation lists, then forwards activation
 * states to its sub-canvases. Show and Hide add or remove Rewired input handlers and call Activate
 * or Deactivate, which switch the background camera and fly buttons and the title in or out. They
 * then start a slide, slide-scale or fade coroutine on the first child panel, and the single
 * routine field holds it so that a new transition stops the running one. While shown, Update
 * counts time for auto-proceed, auto-hide and the exhibition idle reset. Awake must run before any
 * Show, because it caches the canvas, the first panel and the nine positions that slide
 * transitions index.
 */
using CydaNix.Analytics;
using CydaNix.UI.Dialogue;
using Evdarel;
using Evdarel.Audio;
using Evdarel.Fishes;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Attach this script as a parent to a UICanvas which you want to automatically transition.
public class UICanvas : MonoListener
{
  [Header("Input Subscription")]

  [SerializeField] private bool subscribeToCancelInput = true;

  /// <summary>
  /// When set, Show registers OnAnyInput for every action, so any press or release resets both idle
  /// counters that Update uses for the exhibition reset.
  /// </summary>
  [SerializeField]
  private bool subscribeToAnyInput;

  /// <summary>
  /// Fetched from Rewired in Show; Hide removes handlers only when this is non-null, so a Hide
  /// before any Show has got past its Rewired check skips the removal.
  /// </summary>
  private Player player;

  /// <summary>
  /// Never assigned in this class, so Show always asks Rewired for player 0.
  /// </summary>
  private int PlayerID;
  /// <summary>
  /// Static, so one flag is shared by every UICanvas; it decides whether a canvas component is
  /// enabled on state activation, ForceShow and the GUI toggle cheat.
  /// </summary>
  static bool guiVisible = true;
  private Canvas myCanvas;
  public static bool GUIVisible
  {
    get => guiVisible;
    set => guiVisible = value;
  }
  //<--- transition delegates
  public static System.Action OnTransitionOver;
  /// <summary>
  /// Invoked at the start of Activate, which Show calls before it checks block states, so it also
  /// fires for a Show that ends in an immediate Hide.
  /// </summary>
  public System.Action OnActivate;
  public System.Action OnDeactivate;
  /// <summary>
  /// When true, OnCancel returns before any other check; set only through SetCancelBlock.
  /// </summary>
  bool blockCancel = false;

  [Header("Activation Logic")]
  public List<GameModel.State> ActivationStates;  //this UICanvas is visible in these states only.
  public List<GameModel.State> IgnoreStates;  //this UICanvas will ignore state change
  public List<GameModel.State> BlockStates;  //this UICanvas will be blocked in these states.
  /// <summary>
  /// When set, checkState returns at once for every state, so only direct calls to Show, Hide,
  /// ForceShow or ForceHide change visibility.
  /// </summary>
  [SerializeField] bool ignoreAllStates;
  public bool IsInitalState = false;      //if this UICanvas is visible on game start, will be activated at Start()
  [SerializeField] Selectable firstSelectedButton, secondSelectedButton;     //if present this button will be selected when the UICanvas is shown
  /// <summary>
  /// Makes Show select the starting button even without a controller; otherwise selection happens
  /// only when ReWiredMouseHider reports controller use.
  /// </summary>
  [SerializeField] bool forceFirstSelection = false;
  /// <summary>
  /// Static and overwritten by every Show with this canvas's first or second button, or null, so
  /// the most recently shown canvas decides it.
  /// </summary>
  public static Selectable GlobalFirstSelectedButton;
  /// <summary>
  /// Seconds selectButtonRoutine waits before selecting; 0 or less waits for the end of the frame
  /// instead.
  /// </summary>
  [SerializeField] float firstButtonActivationDelay = 0;

  /// <summary>
  /// While active, a camera found under this object replaces the main camera; see
  /// ActivateBackground.
  /// </summary>
  [SerializeField] GameObject cameraBackground;

  [Header("Auto-Hide Logic")]
  [SerializeField] private bool autoHide;     //if UICanvas auto-hides after some seconds
  /// <summary>
  /// Seconds after showTime at which Update hides the canvas when autoHide is set; with showTime 10
  /// and the default 2, Hide runs on the first frame where Time.time &gt;= 12.
  /// </summary>
  [SerializeField] public float autoHideAfter = 2f;
  /// <summary>
  /// showTime is Time.time once Show has passed its block check; timeInState is reset by Show and
  /// grows in Update, and OnCancel ignores presses until it exceeds 0.1 seconds.
  /// </summary>
  private float showTime, timeInState;

  [Header("Auto-Proceed Logic")]
  [SerializeField] private bool autoProceedToState;
  /// <summary>
  /// Seconds after showTime at which Update switches to autoProceedState; this is checked before
  /// auto-hide and returns, so with equal times the state change wins that frame.
  /// </summary>
  [SerializeField] private float autoProceedMaxTime;
  [SerializeField] private GameModel.State autoProceedState;

  [Header("Transition Logic")]
  public CanvasTransition ShowTransition, HideTransition;

  /// <summary>
  /// Parallel to maskableGraphicsOriginalCol: entry i there is the colour graphic i had when
  /// refreshMaskableGraphics captured it, and every fade starts from or returns to it.
  /// </summary>
  MaskableGraphic[] maskableGraphics;
  Color[] maskableGraphicsOriginalCol;
  /// <summary>
  /// Chooses by IsInRun alone, so during a run it can be NONE even when OnCancel would fall back to
  /// OutOfRunBackState.
  /// </summary>
  public GameModel.State BackState => !GameView.Instance.IsInRun ? OutOfRunBackState : InRunBackState;

  [Header("UI FX")]
  [SerializeField] RectTransform[] flyInButtons;
  [SerializeField] float ButtonFlyInDuration = 0.2f;
  [SerializeField] float ButtonFlyInDelay = 0.01f;
  /// <summary>
  /// Placed at y = 500 and slid to y = 0 after TitleFlyInDelay, reusing ButtonFlyInDuration and
  /// FlyInEasing.
  /// </summary>
  [SerializeField] RectTransform titlePanel;
  [SerializeField] float TitleFlyInDelay = 0.1f;
  public AnimationCurve FlyInEasing;

  protected CanvasScaler scaler;             //the CanvasScaler referenceresolution is used to determine the position on screen at runtime.
  protected GameObject firstPanel;           //first gameObject, in the "MODAL" type UICanvas transitionns between non-shown and shown state.
  protected GameObject safeAreaPanel;           //second gameObject, in the "MODAL" type UICanvas transitionns between non-shown and shown state.
  protected Vector2[] positions;             //screen space positons used by the UI_Canvas transitions (includes offscreen positions)
  protected bool shown = false;              //true if the canvas is visible
  /// <summary>
  /// Set in Awake when any Button exists under this object, inactive ones included, and never reset
  /// afterwards.
  /// </summary>
  protected bool hasButtons;
  /// <summary>
  /// Invoked as the last step of Show, so the early returns (Rewired not ready, blocked state, FADE
  /// already shown) skip it.
  /// </summary>
  public UnityEvent OnActivateUIPanel;
  [Header("SubCanvas")]
  public UISubCanvas[] SubCanvases;

  IEnumerator routine;        //used by UICanvas transitions
  protected bool deactivateWHoleGameObject; // set to true always - if the UICanvas is a Panel type UICanvas, this should be changed to false

  /// <summary>
  /// Guards Start so that an initial-state canvas runs its automatic Show at most once.
  /// </summary>
  private bool initalized = false;

  /// <summary>
  /// Seconds spent shown on the START screen; past IdleTime, Update moves to IDLE_SCREEN and starts
  /// the count again.
  /// </summary>
  float idleTimer = 0;
  /// <summary>
  /// Seconds spent shown in any state other than START; reaching ProgressWipeInactivityTime wipes
  /// progress and returns to START.
  /// </summary>
  float progressWipeIdleTimer = 0;

  /// <summary>
  /// When set, ActivateBackground and DeactivateBackground leave the cameras untouched during a
  /// run.
  /// </summary>
  [SerializeField] bool KeepCameraIfInRun = false;

  /// <summary>
  /// OnCancel prefers this during a run; NONE here makes it fall back to OutOfRunBackState, and
  /// NONE in both leaves the state unchanged.
  /// </summary>
  [SerializeField] GameModel.State InRunBackState = GameModel.State.NONE;
  [SerializeField] GameModel.State OutOfRunBackState = GameModel.State.NONE;

  public bool IgnoreSafeArea = false;

  void checkAndApplySafeArea()
  {
    if (IgnoreSafeArea) return;
  }

  public void SetCancelBlock(bool blocked)
  {
    blockCancel = blocked;
  }

  public bool BlockCancel => blockCancel;

  /// <summary>
  /// Disables the Canvas component until a state or Initial-state Start shows it, subscribes to
  /// cheats and game state changes (undone in OnDestroy), and keeps the object across scene loads.
  /// The first child must contain a child named "safeAreaWrapper", because Transform.Find returns
  /// null otherwise and reading its gameObject throws.
  /// </summary>
  public void Awake()
  {
    myCanvas = GetComponent<Canvas>();
    myCanvas.enabled = false;
    OptionsRedeemCodeScreen.OnCheatCodeEntered += onCheatEntered;
    GameModel.AddOnGameStateChanged(onGameStateChanged);
    DontDestroyOnLoad(gameObject);
    firstPanel = transform.GetChild(0).gameObject;
    safeAreaPanel = firstPanel.transform.Find("safeAreaWrapper").gameObject;

    // Must run here, before any Show, because the slide transitions read positions by index.
    setPositions();
    if (GetComponentInChildren<Button>(true) != null)
      hasButtons = true;

    foreach (var s in SubCanvases)
      s.SetVirtualCameraTargets();
  }

  /// <summary>
  /// Only press and release edges reset the counters, so a button held down does not keep the
  /// canvas out of idle.
  /// </summary>
  void OnAnyInput(InputActionEventData data)
  {
    if (data.GetButtonDown() || data.GetButtonUp())
    {
      idleTimer = 0;
      progressWipeIdleTimer = 0;
    }
  }

  void OnCancel(InputActionEventData data)
  {

    // Each state listed below returns before any navigation, so cancel is inert there no matter
    // which canvas receives it.
    if (blockCancel) return;
    if (GameView.Instance.CurrentState == GameModel.State.WORKBENCH)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.PAUSE)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.OPTIONS)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.START)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.USECONTROLLER_MODAL_SCREEN)
      return;
    if (GameView.Instance.CurrentState == GameModel.State.ENDCREDITS_SCREEN)
      return;

    // Needs a fresh press while this canvas is shown, and ignores presses in the first 0.1 seconds
    // after Show.
    if (isActiveAndEnabled && data.GetButtonDown() && IsVisible && timeInState > 0.1f)
    {
      // An open announcer modal consumes the press: it is closed and no back state is applied.
      if (Announcer.Instance.ModalVisible)
      {
        Announcer.Instance.HideModal();
        return;
      }
      // During a run InRunBackState is used when it is set. If it is NONE, OutOfRunBackState is
      // used even during a run. If both are NONE, the state does not change.
      if (GameView.Instance.IsInRun && InRunBackState != GameModel.State.NONE)
        GameView.Instance.SetGameState(InRunBackState);
      else if (OutOfRunBackState != GameModel.State.NONE)
        GameView.Instance.SetGameState(OutOfRunBackState);

      // Read after the state change above, so no cancel sound plays when the press leads to LEVEL.
      if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
        AudioManager.Instance.PlayUISound(AudioManager.UISFXSoundType.CANCEL);
    }
  }

  void ActivateBackground()
  {
    // Leaves cameras unchanged when coming from LEVEL_RISE, from STORY_SCREEN during a run, or
    // during a run with KeepCameraIfInRun set.
    if (GameView.Instance.LastState == GameModel.State.LEVEL_RISE || (GameView.Instance.LastState == GameModel.State.STORY_SCREEN && GameView.Instance.IsInRun)) return;
    if (GameView.Instance.IsInRun && KeepCameraIfInRun) return;

    if (CameraBackground != null)
    {
      // The main camera is turned off only when the background has its own child camera, so a
      // background without one shows over the running main camera.
      Camera cam = CameraBackground.GetComponentInChildren<Camera>();
      CameraBackground.SetActive(true);
      if (cam != null)
        GameView.Instance.MainCamera.SetActive(false);
    }

  }
  void DeactivateBackground()
  {
    // Unlike ActivateBackground, this skips for STORY_SCREEN whether or not a run is active.
    if (GameView.Instance.LastState == GameModel.State.LEVEL_RISE || GameView.Instance.LastState == GameModel.State.STORY_SCREEN) return;
    if (GameView.Instance.IsInRun && KeepCameraIfInRun) return;
    if (CameraBackground != null)
      CameraBackground.SetActive(false);
  }

  public GameObject CameraBackground
  {
    get => cameraBackground;
    set => cameraBackground = value;
  }

  public Selectable FirstSelectedButton
  {
    get => firstSelectedButton;
    set => firstSelectedButton = value;
  }
  public Selectable SecondSelectedButton
  {
    get => secondSelectedButton;
    set => secondSelectedButton = value;
  }

  public bool AutoHide
  {
    get => autoHide;
    set => autoHide = value;
  }

  public float AutoHideAfter
  {
    get => autoHideAfter;
    set => autoHideAfter = value;
  }

  public bool AutoProceedToState
  {
    get => autoProceedToState;
    set => autoProceedToState = value;
  }

  public float AutoProceedMaxTime
  {
    get => autoProceedMaxTime;
    set => autoProceedMaxTime = value;
  }

  public GameModel.State AutoProceedState
  {
    get => autoProceedState;
    set => autoProceedState = value;
  }

  public bool IsInTransition => routine != null;  //true of the UICanvas is transisitoning between two states
  public bool IsVisible => shown;   //true only when in shown state, false when transitionong or hidden
  public bool HasButtons => hasButtons;

  /// <summary>
  /// Captures the original graphic colours before any fade can change them.
  /// </summary>
  public virtual void Start()
  {
    refreshMaskableGraphics();
    checkAndApplySafeArea();

    if (IsInitalState && !initalized)
    {
      initalized = true;
      Show();
    }

  }

  /// <summary>
  /// Priority runs ignore, then block, then activation: a state listed in both BlockStates and
  /// ActivationStates hides the canvas.
  /// </summary>
  void checkState(GameModel.State e)
  {
    if (IgnoreStates.Contains(e) || ignoreAllStates)
      return;

    if (BlockStates.Contains(e))
    {
      Hide();
      myCanvas.enabled = false;
      return;
    }

    if (ActivationStates.Contains(e))
    {
      // Show runs only on the transition from hidden, so consecutive activation states do not
      // restart the show transition, yet sub-canvases still see each one.
      if (shown == false)
      {
        // Set before Show so the canvas is visible during the show transition, unless the GUI has
        // been toggled off.
        myCanvas.enabled = GUIVisible;
        Show();
      }
      //file an event to subcanvases - decision handle by the subCanvases itself
      foreach (var subCanvas in SubCanvases)
        subCanvas.onGameStateChanged(e);
    }
    else if (shown == true)
    {
      Hide();
      myCanvas.enabled = false;
    }
  }

  /// <summary>
  /// All timers advance only while shown, so a hidden canvas never auto-hides, auto-proceeds or
  /// drives the idle reset.
  /// </summary>
  public virtual void Update()
  {
    if (shown)
    {
      timeInState += Time.deltaTime;
      if (AutoProceedToState && Time.time >= showTime + AutoProceedMaxTime)
      {
        autoProceed();
        return;
      }
      if (AutoHide && Time.time >= showTime + AutoHideAfter)
        Hide();

      // Every shown canvas runs this block, so the idle counters belong to each canvas and not to
      // the game.
      if (GameModeSettings.Current.ExhibitionIdleReset)
      {
        if (GameView.Instance.CurrentState == GameModel.State.START)
        {
          //Was on start screen - now check if its ingame 
          idleTimer += Time.deltaTime;
          if (idleTimer > GameModeSettings.Current.IdleTime)
          {
            idleTimer = 0;
            GameView.Instance.SetGameState(GameModel.State.IDLE_SCREEN);
          }
        }
        else
        {
          //user is ingame - do not do anything on idle time - just count until level has been wiped
          progressWipeIdleTimer += Time.deltaTime;

          if (progressWipeIdleTimer >= GameModeSettings.Current.ProgressWipeInactivityTime)
          {
            progressWipeIdleTimer = 0;
            // The fish population is told to quit only during a run, before progress is reset and
            // the game returns to START.
            if (GameView.Instance.IsInRun)
              FishPopulation.Instance.OnQuitGameFromPauseMenu();
            GameView.Instance.ResetGameProgress(false, false);
            GameView.Instance.SetGameState(GameModel.State.START);
          }
        }
      }
    }

  }

  void autoProceed()
  {
    GameView.Instance.SetGameState(AutoProceedState);
  }

  /// <summary>
  /// These overrides are empty; this class does its per-frame work in Unity's Update instead.
  /// </summary>
  public override void OnUpdate()
  {
  }

  public override void OnFixedUpdate()
  {
  }

  public override void OnLateUpdate()
  {
  }

  public override void OnSuperLateUpdate()
  {
  }

  /// <summary>
  /// Removes the two subscriptions that Awake added.
  /// </summary>
  public override void OnDestroy()
  {
    base.OnDestroy();
    OptionsRedeemCodeScreen.OnCheatCodeEntered -= onCheatEntered;
    GameModel.RemoveOnGameStateChanged(onGameStateChanged);
  }

  /// <summary>
  /// GetComponentsInChildren skips inactive objects by default, so this is called again right after
  /// the panel is activated to include its graphics.
  /// </summary>
  void refreshMaskableGraphics()
  {
    maskableGraphics = GetComponentsInChildren<MaskableGraphic>();
    maskableGraphicsOriginalCol = new Color[maskableGraphics.Length];
    for (int i = 0; i < maskableGraphics.Length; i++)
      maskableGraphicsOriginalCol[i] = maskableGraphics[i].color;
  }

  /// <summary>
  /// Builds a 3x3 grid of panel positions one reference resolution apart; at 1920x1080, index 0 is
  /// (-1920, 1080), 4 is (0, 0) and 8 is (1920, -1080). Transitions cast MoveFrom and MoveTo to
  /// indices, so they must map into 0 to 8.
  /// </summary>
  public virtual void setPositions()
  {
    // Falls back to a parent scaler; with none found, reading referenceResolution throws.
    CanvasScaler scaler = GetComponent<CanvasScaler>();
    if (scaler == null)
      scaler = GetComponentInParent<CanvasScaler>();
    // Always true here; because setPositions is virtual, an override can leave the panel active
    // after a hide transition.
    deactivateWHoleGameObject = true;

    positions = new Vector2[9];
    positions[0] = new Vector2(-scaler.referenceResolution.x, scaler.referenceResolution.y);          //top-left
    positions[1] = new Vector2(0, scaler.referenceResolution.y);                                      //top-middle
    positions[2] = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y);           //top-right
    positions[3] = new Vector2(-scaler.referenceResolution.x, 0);                                     //middle-left
    positions[4] = new Vector2(0, 0);                                                                 //middle
    positions[5] = new Vector2(scaler.referenceResolution.x, 0);                                      //middle-right
    positions[6] = new Vector2(-scaler.referenceResolution.x, -scaler.referenceResolution.y);         //bottom-left
    positions[7] = new Vector2(0, -scaler.referenceResolution.y);                                     //bottom-middle
    positions[8] = new Vector2(scaler.referenceResolution.x, -scaler.referenceResolution.y);          //bottom-right
  }

  void onGameStateChanged(object sender, EventArgs<GameModel.State> eArg)
  {

    GameModel.State gameState = eArg.Value;
    checkState(gameState);
  }

  public virtual void Activate()
  {
    if (OnActivate != null)
      OnActivate();
    ActivateBackground();

    //submit to fly in the buttons
    if (flyInButtons != null && flyInButtons.Length > 0)
    {
      // A running fly-in is stopped first, so a quick re-show does not drive the same rects from
      // two coroutines.
      if (flyButtonRoutineCache != null)
        StopCoroutine(flyButtonRoutineCache);
      flyButtonRoutineCache = flyButtonsRoutine(true);
      StartCoroutine(flyButtonRoutineCache);
    }

    //submit to fly in the title
    if (titlePanel != null)
    {
      if (flyTitleRoutineCache != null)
        StopCoroutine(flyTitleRoutineCache);
      flyTitleRoutineCache = flyTitleRoutine(true);
      StartCoroutine(flyTitleRoutineCache);
    }
  }

  void onCheatEntered(OptionsRedeemCodeScreen.CheatEnum cheat)
  {
    // Re-applies the shared GUIVisible flag to this canvas when the GUI toggle cheat is entered.
    if (cheat == OptionsRedeemCodeScreen.CheatEnum.GUITOGGLE)
      myCanvas.enabled = GUIVisible;
  }

  public virtual void Deactivate()
  {
    if (OnDeactivate != null)
      OnDeactivate();

    // Buttons and title are placed offscreen at once, with no fly-out animation.
    DeactivateBackground();

    //takeout the buttons
    putFlyInsOutOfScreen();
  }

  IEnumerator flyButtonRoutineCache, flyTitleRoutineCache;

  void putFlyInsOutOfScreen()
  {
    if (flyInButtons != null && flyInButtons.Length > 0)
    {
      foreach (var rect in flyInButtons)
      {
        Vector2 pos = rect.anchoredPosition;
        // 500 matches the start offset in flySingleButtonRoutine, and the title's y of 500 matches
        // flyTitleRoutine, so the next fly-in starts where these are left.
        pos.x = 500;
        rect.anchoredPosition = pos;
      }
    }

    if (titlePanel != null)
    {
      Vector2 pos = titlePanel.anchoredPosition;
      pos.y = 500;
      titlePanel.anchoredPosition = pos;
    }
  }
  IEnumerator ShowDelayedRoutine(float f)
  {
    yield return new WaitForSeconds(f);
    Show();
  }

  // Forcably enables UI canvas and show.
  public void ForceShow()
  {
    // The panel is activated and the canvas enabled before Show, so both stay on even if Show
    // returns early because Rewired is not ready.
    firstPanel.SetActive(true);
    myCanvas.enabled = GUIVisible;
    Show();
  }

  public virtual void Show()
  {
    // Returning here leaves shown, handlers and panel unchanged.
    if (ReInput.isReady == false)
      return;

    player = ReInput.players.GetPlayer(PlayerID);
    if (subscribeToCancelInput)
      player.AddInputEventDelegate(OnCancel, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
    if (subscribeToAnyInput)
      player.AddInputEventDelegate(OnAnyInput, UpdateLoopType.Update);

    // Resets the fly-ins offscreen before Activate starts animating them in.
    putFlyInsOutOfScreen();
    timeInState = 0;
    Activate();
    // Activate has already run, so OnActivate, the background switch and the fly-ins start even in
    // a blocked state, and the Hide here undoes them.
    if (BlockStates.Contains(GameView.Instance.CurrentState))
    {
      Hide();
      return;
    }
    showTime = Time.time;

    GameModel.State state = GameView.Instance.CurrentState;
    // Reports an analytics screen hit named after the current game state.
    AnalyticsCommon.GUAScreenHit($"{state}");
    GameObject panel = firstPanel;
    CanvasTransition trans = ShowTransition;
    var transitionType = trans.TransitionType;
    switch (transitionType)
    {
      case CanvasTransition.TransitionTypeEnum.SLIDE:
        if (routine != null)
          this.StopCoroutine(routine);
        // With MoveFrom at index 7, MoveTo at 4 and a reference height of 1080, the panel slides
        // from (0, -1080) up to (0, 0).
        Vector2 fromPos = positions[(int)trans.MoveFrom];
        Vector2 toPos = positions[(int)trans.MoveTo];
        routine = moveRoutine(trans.Duration, trans.Easing, fromPos, toPos, true);
        StartCoroutine(routine);
        break;
      case CanvasTransition.TransitionTypeEnum.SLIDE_SCALE:
        //scaling up
        if (routine != null)
          this.StopCoroutine(routine);
        fromPos = positions[(int)trans.MoveFrom];
        toPos = positions[(int)trans.MoveTo];
        routine = slideScaleRoutine(trans.Duration, trans.Easing, fromPos, toPos, true);
        StartCoroutine(routine);
        break;
      case CanvasTransition.TransitionTypeEnum.FADE:
        // FADE is the only type that skips an already shown canvas, since fading in again would
        // restart from alpha 0.
        if (shown == true)
          return;
        if (routine != null)
          this.StopCoroutine(routine);
        routine = fadeRoutine(trans.Duration, ShowTransition.Easing, 1, true);
        StartCoroutine(routine);
        break;
      default:
        //no transition
        panel.SetActive(true);
        //collect fades
        refreshMaskableGraphics();
        if (OnTransitionOver != null)
          OnTransitionOver();
        break;
    }

    #region Set starting select button logic
    // Falls back to the second button when the first is missing or inactive in the hierarchy.
    if (firstSelectedButton != null && firstSelectedButton.gameObject.activeInHierarchy)
      GlobalFirstSelectedButton = firstSelectedButton;
    else if (secondSelectedButton != null && secondSelectedButton.gameObject.activeInHierarchy)
      GlobalFirstSelectedButton = secondSelectedButton;
    else GlobalFirstSelectedButton = null;

    if (GlobalFirstSelectedButton != null)
    {
      if (ReWiredMouseHider.UsingController || forceFirstSelection)
        selectButton(GlobalFirstSelectedButton);
    }
    #endregion

    // Set as soon as the show transition starts, not when it ends; IsInTransition is what tells a
    // running transition apart.
    shown = true;
    OnActivateUIPanel.Invoke();
  }

  public void SelectButton(Selectable b)
  {
    selectButton(b);
  }

  void selectButton(Selectable button)
  {
    StartCoroutine(selectButtonRoutine(button, firstButtonActivationDelay));
  }

  /// <summary>
  /// Clears the current selection at once, then selects the button after the delay or at the end of
  /// the frame.
  /// </summary>
  IEnumerator selectButtonRoutine(Selectable button, float delay = 0)
  {
    EventSystem.current.SetSelectedGameObject(null);
    if (delay > 0)
      yield return new WaitForSeconds(delay);
    else
      yield return new WaitForEndOfFrame();
    EventSystem.current.SetSelectedGameObject(button.gameObject);
  }

  public void DelayedHide(float delay)
  {
    StartCoroutine(DelayedHideRoutine(delay));
  }
  IEnumerator DelayedHideRoutine(float delay)
  {
    yield return new WaitForSeconds(delay);
    Hide();
  }

  // Force instant close of UI canvas.
  public void ForceHide()
  {
    // The panel is turned off before Hide and the canvas disabled after it, so nothing stays
    // visible while the hide transition runs.
    firstPanel.SetActive(false);
    Hide();
    myCanvas.enabled = false;
  }

  /// <summary>
  /// Has no check on shown, so a second call repeats the removal of handlers, Deactivate and the
  /// hide transition.
  /// </summary>
  public virtual void Hide()
  {
    if (player != null)
    {
      if (subscribeToCancelInput)
        player.RemoveInputEventDelegate(OnCancel, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
      if (subscribeToAnyInput)
        player.RemoveInputEventDelegate(OnAnyInput, UpdateLoopType.Update);
    }

    Deactivate();
    Vector2 fromPos, toPos;
    GameObject panel = firstPanel;
    CanvasTransition trans = HideTransition;
    switch (trans.TransitionType)
    {
      case CanvasTransition.TransitionTypeEnum.SLIDE:
        if (routine != null)
          this.StopCoroutine(routine);
        fromPos = positions[(int)trans.MoveFrom];
        toPos = positions[(int)trans.MoveTo];
        routine = moveRoutine(trans.Duration, trans.Easing, fromPos, toPos, false);
        StartCoroutine(routine);
        break;
      case CanvasTransition.TransitionTypeEnum.SLIDE_SCALE:
        if (routine != null)
          this.StopCoroutine(routine);
        fromPos = positions[(int)trans.MoveFrom];
        toPos = positions[(int)trans.MoveTo];
        routine = slideScaleRoutine(trans.Duration, trans.Easing, fromPos, toPos, false);
        StartCoroutine(routine);
        break;
      case CanvasTransition.TransitionTypeEnum.FADE:
        if (routine != null)
          this.StopCoroutine(routine);
        routine = fadeRoutine(trans.Duration, trans.Easing, 0, false);
        StartCoroutine(routine);
        break;
      default:
        //no transition
        if (panel == null)
          panel = firstPanel;
        panel.SetActive(false);
        if (OnTransitionOver != null)
          OnTransitionOver();
        break;
    }
    // Cleared immediately, while the hide transition may still be running.
    shown = false;
  }

  /// <summary>
  /// targetAlpha 1 fades in, anything below 1 fades out; enabledisable true activates the panel and
  /// recaptures graphics first.
  /// </summary>
  IEnumerator fadeRoutine(float duration, AnimationCurve easing, float targetAlpha, bool enabledisable)
  {
    Color fromCol = Color.white;
    var panel = firstPanel;
    if (deactivateWHoleGameObject)
    {
      if (enabledisable)
      {
        panel.SetActive(true);
        refreshMaskableGraphics();
      }
    }

    // toCol copies the first graphic's RGB, so on fade-out every graphic lerps toward that colour;
    // a red text behind a white first graphic turns whitish as it fades.
    if (maskableGraphics != null && maskableGraphics.Length > 0 && maskableGraphics.First() != null)
      fromCol = maskableGraphics.First().color;

    Color toCol = fromCol;
    toCol.a = targetAlpha;
    float timePassed = 0;
    float curEase = 0;
    // With a duration of 0 the loop never runs and the final colours below are applied on the
    // first step.
    for (float t = 0; t < duration; t += Time.deltaTime)
    {
      timePassed = Mathf.InverseLerp(0, duration, t);
      curEase = easing.Evaluate(timePassed);

      // Fade-in lerps each graphic from its original colour at alpha 0 to its original colour.
      if (targetAlpha < 1)
      {
        for (int i = 0; i < maskableGraphics.Length; i++)
        {
          if (maskableGraphics[i] == null)
            continue;
          maskableGraphics[i].color = Color.Lerp(maskableGraphicsOriginalCol[i], toCol, curEase);
        }
      }
      else
      {
        for (int i = 0; i < maskableGraphics.Length; i++)
        {
          if (maskableGraphics[i] == null)
            continue;
          fromCol = maskableGraphicsOriginalCol[i];
          fromCol.a = 0;
          maskableGraphics[i].color = Color.Lerp(fromCol, maskableGraphicsOriginalCol[i], curEase);
        }
      }

      yield return null;
    }
    // Snaps to the exact end colours, because the loop stops before t reaches duration.
    if (targetAlpha < 1)
    {
      for (int i = 0; i < maskableGraphics.Length; i++)
      {
        if (maskableGraphics[i] == null)
          continue;
        maskableGraphics[i].color = toCol;
      }
    }
    else
    {
      for (int i = 0; i < maskableGraphics.Length; i++)
      {
        if (maskableGraphics[i] == null)
          continue;
        maskableGraphics[i].color = maskableGraphicsOriginalCol[i];
      }
    }

    if (deactivateWHoleGameObject && !enabledisable)
    {
      panel.SetActive(false);
      //restore the colors for the next time when the object is set to active
      for (int i = 0; i < maskableGraphics.Length; i++)
      {
        if (maskableGraphics[i] == null)
          continue;
        maskableGraphics[i].color = maskableGraphicsOriginalCol[i];
      }
    }

    if (OnTransitionOver != null)
      OnTransitionOver();
    // Clearing this is what makes IsInTransition false again.
    routine = null;   //end the routine
  }

  /// <summary>
  /// Moves the panel's anchoredPosition along the easing curve; at 0.5 seconds and 60 fps it takes
  /// about 30 frames, then snaps to toPos.
  /// </summary>
  IEnumerator moveRoutine(float duration, AnimationCurve easing, Vector2 fromPos, Vector2 toPos, bool enabledisable)
  {
    var pan = firstPanel;
    if (deactivateWHoleGameObject)
    {
      if (enabledisable)
      {
        pan.SetActive(true);
        refreshMaskableGraphics();
      }
    }

    float timePassed = 0;
    float curEase = 0;
    RectTransform panel = pan.GetComponent<RectTransform>();
    for (float t = 0; t < duration; t += Time.deltaTime)
    {
      timePassed = Mathf.InverseLerp(0, duration, t);
      curEase = easing.Evaluate(timePassed);
      panel.anchoredPosition = Vector2.Lerp(fromPos, toPos, curEase);
      yield return null;
    }

    panel.anchoredPosition = toPos;
    // Only hide transitions deactivate the panel, after it has reached its end position.
    if (deactivateWHoleGameObject && !enabledisable)
      pan.SetActive(false);

    if (OnTransitionOver != null)
      OnTransitionOver();
    routine = null;   //end the routine
  }

  /// <summary>
  /// Slides like moveRoutine while scaling from zero to one on show, or from one to zero on hide.
  /// </summary>
  IEnumerator slideScaleRoutine(float duration, AnimationCurve easing, Vector2 fromPos, Vector2 toPos, bool enabledisable)
  {
    var pan = firstPanel;
    if (deactivateWHoleGameObject)
    {
      if (enabledisable)
      {
        pan.SetActive(true);
        refreshMaskableGraphics();
      }
    }

    Vector3 scaleFrom = Vector3.zero, scaleTo = Vector3.one;
    if (enabledisable == false)
    {
      scaleFrom = Vector3.one;
      scaleTo = Vector3.zero;
    }

    float timePassed = 0;
    float curEase = 0;
    RectTransform panel = pan.GetComponent<RectTransform>();
    for (float t = 0; t < duration; t += Time.deltaTime)
    {
      timePassed = Mathf.InverseLerp(0, duration, t);
      curEase = easing.Evaluate(timePassed);
      panel.anchoredPosition = Vector2.Lerp(fromPos, toPos, curEase);
      panel.localScale = Vector3.Lerp(scaleFrom, scaleTo, curEase);
      yield return null;
    }

    panel.anchoredPosition = toPos;
    panel.localScale = scaleTo;
    if (deactivateWHoleGameObject && !enabledisable)
      pan.SetActive(false);

    if (OnTransitionOver != null)
      OnTransitionOver();
    routine = null;   //end the routine
  }

  /// <summary>
  /// Starts one coroutine per button without waiting for it; three buttons with a 0.01 delay start
  /// about 0, 0.01 and 0.02 seconds apart.
  /// </summary>
  IEnumerator flyButtonsRoutine(bool flyIn)
  {
    foreach (var rect in flyInButtons)
    {
      if (rect == null)
        yield return null;
      StartCoroutine(flySingleButtonRoutine(rect, flyIn));

      yield return new WaitForSeconds(ButtonFlyInDelay);
    }
    // Cleared at the end so Activate knows no fly-in is running.
    flyButtonRoutineCache = null;
  }

  /// <summary>
  /// Only x animates, between 500 and 0; y is kept from the button's current position.
  /// </summary>
  IEnumerator flySingleButtonRoutine(RectTransform button, bool flyIn)
  {
    Vector2 start = new Vector2(500f, 0), end = Vector2.zero;
    if (!flyIn)
    {
      end = start;
      start = Vector2.zero;
    }
    start.y = button.anchoredPosition.y;
    end.y = button.anchoredPosition.y;

    for (float t = 0; t < ButtonFlyInDuration; t += Time.deltaTime)
    {
      float timePassed = Mathf.InverseLerp(0, ButtonFlyInDuration, t);
      float curEase = FlyInEasing.Evaluate(timePassed);
      button.anchoredPosition = Vector2.Lerp(start, end, curEase);
      yield return null;
    }
    button.anchoredPosition = end;
  }

  /// <summary>
  /// Waits TitleFlyInDelay before moving, then animates y between 500 and 0 while x goes to 0.
  /// </summary>
  IEnumerator flyTitleRoutine(bool flyIn)
  {
    yield return new WaitForSeconds(TitleFlyInDelay);
    Vector2 start = new Vector2(0, 500f), end = Vector2.zero;
    if (!flyIn)
    {
      end = start;
      start = Vector2.zero;
    }

    for (float t = 0; t < ButtonFlyInDuration; t += Time.deltaTime)
    {
      float timePassed = Mathf.InverseLerp(0, ButtonFlyInDuration, t);
      float curEase = FlyInEasing.Evaluate(timePassed);
      titlePanel.anchoredPosition = Vector2.Lerp(start, end, curEase);
      yield return null;
    }
    titlePanel.anchoredPosition = end;
    flyTitleRoutineCache = null;
  }
}
