/*
 * Registers this screen's option components as the shared option singletons, loads the saved
 * audio, display and gameplay settings on Start, and then waits for any key. A key press counts
 * only after more than minTimeInState seconds in the state (2 by default) and while no modal is
 * visible. timeInState restarts on every enable and disable. Starting goes to START, or first to
 * the controller question.
 */
using System.Collections.Generic;
using CydaNix.UI.Dialogue;
using Rewired;
using UnityEngine;

namespace Evdarel
{
    public class SplashScreen : MonoBehaviour
    {
        float timeInState;

        [SerializeField]
        float minTimeInState = 2f;

        [Header("Option References")]
        public Options.AudioOptions Audio;
        public OptionsDisplayScreen Display;
        public OptionsGameplayScreen Gameplay;

        List<string> anyInputIgnore;

        void Awake()
        {
            anyInputIgnore = new List<string>();
            anyInputIgnore.Add("ScrollVertical");
            anyInputIgnore.Add("MouseLookX");
            anyInputIgnore.Add("MouseLookY");
            // Each option singleton is assigned only when still unset, so an instance registered
            // earlier is kept.
            if (OptionsDisplayScreen.Instance == null)
            {
                OptionsDisplayScreen.Instance = Display;
            }
            if (OptionsGameplayScreen.Instance == null)
            {
                OptionsGameplayScreen.Instance = Gameplay;
            }
            if (Options.AudioOptions.Instance == null)
            {
                Options.AudioOptions.Instance = Audio;
            }
        }

        void OnEnable()
        {
            timeInState = 0;
        }

        void OnDisable()
        {
            timeInState = 0;
        }

        void Update()
        {
            timeInState += Time.deltaTime;
            if (Input.anyKeyDown && timeInState > minTimeInState && gameObject.activeInHierarchy && !Announcer.Instance.ModalVisible)
            {
                ButtonStartGame();
            }
        }

        void Start()
        {
            Audio.SyncSettings();
            Audio.UpdateAll();
            Display.LoadDisplaySettings();
            Gameplay.LoadGameplayOptions();
        }

        /// <summary>
        /// With a pad plugged in, the controller question is asked first, once; its answer goes on to START.
        /// </summary>
        public void ButtonStartGame()
        {
            // The question is asked when at least one joystick is connected and the stored
            // "usecontrollerasked" value is below 1; a missing value reads as 0.
            bool ask = ReInput.controllers.joystickCount > 0 && AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("usecontrollerasked", 0) < 1;
            GameView.Instance.SetGameState(ask ? GameModel.State.USECONTROLLER_MODAL_SCREEN : GameModel.State.START);
        }
    }
}
