/*
 * Shows or hides `_target` according to whether a save file exists, as reported by the save system
 * through a callback. The check runs on Start, whenever the component is enabled, and before each
 * switch into the main-menu state. The callback stores the answer in `_exists` and applies it to
 * `_target`. Callers also apply `_exists` straight after starting a check, using whatever value it
 * holds at that moment.
 */
using System;
using Evdarel.SaveSystem;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Selectable = UnityEngine.UI.Selectable;

namespace Evdarel {
    public class SafeGameExistenceChecker : MonoListener 
    {
        [SerializeField]
        private GameObject _target;
        [SerializeField]
        private UICanvas _mainMenuCanvas;
        
        private bool _exists;
        private Selectable _first, _second;

        public override void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e) {
            if (e.Value == GameModel.State.MAIN_MENU) {
                CheckExistence();
                _target.SetActive(_exists);
            }
        }

        [UsedImplicitly]
        private  void Start() {
            // Registering here pairs with the unregistration in OnDestroy, so state changes are
            // only received while this object lives.
            RegisterBeforeGameState();
            if (_mainMenuCanvas != null) {
                _first = _mainMenuCanvas.FirstSelectedButton;
                _second = _mainMenuCanvas.SecondSelectedButton;
            }
            CheckExistence();
        }

        public override void OnDestroy() {
            UnregisterBeforeGameState();
            base.OnDestroy();
        }

        [UsedImplicitly]
        private void OnEnable() {
            CheckExistence();
            _target.SetActive(_exists);
        }

        void CheckExistence() {
            // The lambda both caches the result and applies it, so `_target` gets the latest
            // answer whenever the callback runs.
            SingletonSaveSystem.Instance.SaveFileExists(exists => {
                _exists = exists;
                _target.SetActive(_exists);
            });
        }
    }
}
