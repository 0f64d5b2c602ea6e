/*
 * Tracks, in a static flag, whether input comes from a controller, and switches the cursor and the
 * Rewired UI module's mouse input to match. Awake records the first instance and the EventSystem's
 * input module; the static methods rely on both. Start restores a saved controller choice.
 * Controller events switch back to keyboard when the last joystick disconnects, and in zeppelin
 * co-op they remove the leaving player during a level or pause. Listeners are told through
 * OnControllerUsingChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired.Integration.UnityUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using JetBrains.Annotations;

public class ReWiredMouseHider : MonoBehaviour {

   

	/* Script to hide the mouse cursor when a controller input is used
	 * (last used device are joysticks)
	 */
 
    public static ReWiredMouseHider Instance;


	private Player player;

	private int PlayerID = 0;


	static bool usingController;
    public static bool UsingController => usingController;

	public static Action<bool> OnControllerUsingChanged;

    bool controllerConfigBackup;


    /// <summary>
    /// Ignored until the "usecontrollerasked" preference is at least 1. After that, the choice is
    /// saved as 1 or 0, the cursor is updated, and listeners are notified even if the value did not
    /// change.
    /// </summary>
    public static void SetControllerUsing(bool isUsingController, GameObject source) {


        //Don't change setting if controller was not asked yet
        var controllerAlreadyAsked = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("usecontrollerasked", 0);
        if (controllerAlreadyAsked < 1)
        {
            return;
        }


		usingController = isUsingController;

        int currentController = usingController ? 1 : 0;
        Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("usingcontroller", currentController);


		updateCursorVisibility();

		if (OnControllerUsingChanged != null) {
			OnControllerUsingChanged(usingController);
		}

	}

	public static void ForceController() {
		// Unlike SetControllerUsing, this does not save the choice and returns early when nothing
		// changes, so listeners only hear real switches.
		if (usingController) return;

		usingController = true;

		updateCursorVisibility();

		if (OnControllerUsingChanged != null) {
			OnControllerUsingChanged(usingController);
		}
	}

	public static void ForceKeyboard() {
		if (!usingController) return;

		usingController = false;

		updateCursorVisibility();

		if (OnControllerUsingChanged != null) {
			OnControllerUsingChanged(usingController);
		}
	}


	/// <summary>
	/// Static and shared by all instances; updateCursorVisibility needs it to be set by Awake
	/// first.
	/// </summary>
	static RewiredStandaloneInputModule inputModule;

    void Awake(){

		// The first instance stays the Instance, but every Awake still overwrites inputModule from
		// the current EventSystem.
		if (Instance == null) {
            Instance = this;
		}

		inputModule = EventSystem.current.gameObject.GetComponent<RewiredStandaloneInputModule>();

    }

    void Start() {

		player = ReInput.players.GetPlayer(PlayerID);

		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        int controllerAlreadyAsked = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("usecontrollerasked", 0);
        int controllerSet = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("usingcontroller", 0);


        // Only a saved "controller" choice is applied; a saved keyboard choice leaves the default
        // false flag and the cursor untouched.
        if (controllerAlreadyAsked>0) {

            if (controllerSet>0) {
                SetControllerUsing(true, gameObject);
            }



        }
        
        
    }

    void OnDestroy() {
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;



    }

	/// <summary>
	/// Keyboard mode shows the cursor, enables mouse input and clears the UI selection. Controller
	/// mode hides the cursor and selects the global first button through Instance, so it needs an
	/// instance to exist.
	/// </summary>
	private static void updateCursorVisibility() {
		if (!usingController) {
			Cursor.visible = true;
			inputModule.allowMouseInput = true;



			EventSystem.current.SetSelectedGameObject(null);
		} else {
            Cursor.visible = false;
			inputModule.allowMouseInput = false;
			
			if(UICanvas.GlobalFirstSelectedButton != null && UICanvas.GlobalFirstSelectedButton.gameObject.activeInHierarchy) {
				Instance.LateSelection(UICanvas.GlobalFirstSelectedButton.gameObject);
			}
		}
	}

    public static void UpdateCursorVisibility()
    {
        updateCursorVisibility();
    }

    public void LateSelection(GameObject selectable) {
		StartCoroutine(lateSelectionRoutine(selectable));
	}

	private IEnumerator lateSelectionRoutine(GameObject selectable) {
		// Selection is deferred to the end of the current frame rather than applied at once.
		yield return new WaitForEndOfFrame();
		EventSystem.current.SetSelectedGameObject(selectable);
	}
    
	private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
	}

	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {

        controllerConfigBackup = usingController;

        // Falls back to keyboard only when no joysticks remain; losing one of several keeps
        // controller mode.
        if (ReInput.controllers.joystickCount < 1) {
			ForceKeyboard();
		}
	}   

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
        controllerConfigBackup = usingController;



        // In zeppelin co-op, a controller about to disconnect during a level or pause removes the
        // player tied to that controller id.
        if (Evdarel.GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP) {
            if (Evdarel.GameView.Instance.CurrentState == Evdarel.GameModel.State.LEVEL || Evdarel.GameView.Instance.CurrentState == Evdarel.GameModel.State.PAUSE) {
                ZeppelinCoopPlayerManager.Instance.PlayerLeave(args.controllerId);
			}
		}
    }
}
