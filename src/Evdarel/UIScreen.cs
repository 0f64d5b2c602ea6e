/*
 * Shows or hides a UI screen as the game state changes and, while enabled, watches player input so
 * an idle game can drop to an idle screen or wipe progress. Awake registers for state events and
 * applies the current state. Before each change, OnBeforeGameStateChange records LastState;
 * afterwards, OnGameStateChanged runs StateActivator. OnEnable hooks a Rewired input delegate that
 * zeroes the idle timers and registers the per-frame OnUpdate. OnDisable undoes both only if
 * OnEnable got that far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;

namespace Evdarel
{
    public class UIScreen : MonoListener
    {
        /// <summary>
        /// Rewired player fetched in OnEnable for PlayerID. It stays null if Rewired was not ready,
        /// which is why OnDisable checks checkForIdle before touching it.
        /// </summary>
        private Player player;
        private int PlayerID = 0; 

        [Tooltip("Use this if screen should only be active in activeState")]
        public bool useBaseStateActivator;
        /// <summary>
        /// The single state in which StateActivator shows this screen; it is ignored unless
        /// useBaseStateActivator is set.
        /// </summary>
        public GameModel.State activeState;
        [Tooltip("GO that will be selected for controller/keyboard navigation when Screen gets activated")]
        public GameObject startSelectedGO;
        public GameObject background;

        public GameObject MainCamera { get => GameView.Instance.MainCamera;}
        private GameObject _mainCamera;

        /// <summary>
        /// True only after OnEnable has added the input delegate and registered for updates. It
        /// gates OnUpdate and tells OnDisable whether there is anything to remove.
        /// </summary>
        private bool checkForIdle;
        /// <summary>
        /// Two separate counters: idleTimer leads to the idle screen outside play, and
        /// progressWipeIdleTimer leads to a full progress reset during play. Any input zeroes both.
        /// </summary>
        private float idleTimer = 0f;
        private float progressWipeIdleTimer = 0f;
        public override void OnUpdate()
        {
            if (!checkForIdle) { return;  }
            if (GameModeSettings.Current.ExhibitionIdleReset)
            {
                // Because && binds tighter than ||, the IsInRun test applies only to OPTIONS.
                // LEVEL and SCREENSHOT_SCREEN always count as play, and OPTIONS counts only during
                // a run.
                if(GameView.Instance.CurrentState == GameModel.State.LEVEL || 
                    GameView.Instance.CurrentState == GameModel.State.SCREENSHOT_SCREEN || 
                    GameView.Instance.CurrentState == GameModel.State.OPTIONS && GameView.Instance.IsInRun)
                {
                    progressWipeIdleTimer += Time.deltaTime;
                    if (progressWipeIdleTimer >= GameModeSettings.Current.ProgressWipeInactivityTime)
                    {
                        progressWipeIdleTimer = 0f;
                        GameView.Instance.ResetGameProgress(false,false);
                        GameView.Instance.SetGameState(GameModel.State.START);
                    }
                }
                else if((idleTimer += Time.deltaTime) > GameModeSettings.Current.IdleTime )
                {

                    idleTimer = 0f;
                    GameView.Instance.SetGameState(GameModel.State.IDLE_SCREEN);

                }


            }
        }
        public GameModel.State LastState { get; private set; }
        public virtual void Awake()
        {
            // Registration comes first, then StateActivator matches visibility to the state the
            // game is already in.
            RegisterGameState();
            RegisterBeforeGameState();
            StateActivator(GameView.Instance.CurrentState);

        }

        public virtual void OnEnable()
        {

            // If Rewired is not initialised, the whole setup is skipped, including the start
            // selection, and checkForIdle stays false.
            if(ReInput.isReady == false) { return; }
            player = ReInput.players.GetPlayer(PlayerID);
            checkForIdle = true;
            player.AddInputEventDelegate(OnAnyInput, UpdateLoopType.Update);
            RegisterUpdate();
            StartCoroutine(SetSelectedGO());
        }
        public virtual void OnDisable()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(null);

            // Only removes the delegate and update registration when OnEnable actually added them,
            // so player is never used while still null.
            if (checkForIdle)
            {
                checkForIdle = false;
                player.RemoveInputEventDelegate(OnAnyInput);
                UnregisterUpdate();
            }
        }

        /// <summary>
        /// Waits for the end of the frame so objects enabled in the same frame are active in the
        /// hierarchy. It then selects startSelectedGO only if nothing is selected or the current
        /// selection is inactive, so a valid existing selection is kept.
        /// </summary>
        public IEnumerator SetSelectedGO()
        {
            yield return new WaitForEndOfFrame();
            if (startSelectedGO != null)
            {
                if (EventSystem.current.currentSelectedGameObject == null
                    || (EventSystem.current.currentSelectedGameObject != null && !EventSystem.current.currentSelectedGameObject.activeInHierarchy))
                {
                    EventSystem.current.SetSelectedGameObject(startSelectedGO);
                }
            }
        }
        /// <summary>
        /// Same rule as the parameterless version, but for a caller-supplied object.
        /// </summary>
        public IEnumerator SetSelectedGO(GameObject newGO)
        {
            yield return new WaitForEndOfFrame();
            if (newGO != null)
            {
                if (EventSystem.current.currentSelectedGameObject == null
                    || (EventSystem.current.currentSelectedGameObject != null && !EventSystem.current.currentSelectedGameObject.activeInHierarchy))
                {
                    EventSystem.current.SetSelectedGameObject(newGO);
                }
            }
        }

        private void OnAnyInput(InputActionEventData data)
        {
            idleTimer = 0f;
            progressWipeIdleTimer = 0f;
        }

        public override void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e)
        {
            // Runs before the switch, so CurrentState is still the state being left. Only
            // idleTimer is reset here; the wipe timer keeps counting.
            LastState = GameView.Instance.CurrentState;
            idleTimer = 0f;
        }
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            StateActivator(e.Value);

        }
        public void SetState(GameModel.State newState)
        {
            GameView.Instance.SetGameState(newState);
        }

        /// <summary>
        /// Does nothing unless useBaseStateActivator is set. Hiding happens only while the object
        /// is active, so leaving other states repeatedly does not disable it again.
        /// </summary>
        public virtual void StateActivator(GameModel.State newState)
        {
            if (newState == activeState && useBaseStateActivator)
            {
                Activate();
            }
            else if (newState != activeState && useBaseStateActivator && gameObject.activeSelf)
                Deactivate();
        }
        /// <summary>
        /// The main camera is switched on first because ActivateBackground may switch it back off
        /// when the background brings its own camera.
        /// </summary>
        public void Activate()
        {
            gameObject.SetActive(true);
            MainCamera.SetActive(true);
            if (background != null)
                ActivateBackground();
        }

        /// <summary>
        /// Does not restore MainCamera; the next Activate turns it back on.
        /// </summary>
        public void Deactivate()
        {
            gameObject.SetActive(false);
            if (background != null)
                DeactivateBackground();
        }

        private void ActivateBackground()
        {
            Camera isActiveCamera = background.GetComponentInChildren<Camera>();
            background.SetActive(true);
            if (isActiveCamera != null)
                MainCamera.SetActive(false);

        }

        private void DeactivateBackground()
        {
            background.SetActive(false);
        }



    }


}
