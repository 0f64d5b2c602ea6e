/*
 * Wraps another save system and forwards load, delete, memento and event calls to it unchanged,
 * adding three behaviours on top. First, save requests made before the initial load completes are
 * queued and replayed once it does. The initial load counts as complete after a successful load
 * when the wrapped system is a SingleSaveFileSaveSystem or the loaded save types equal the
 * registered ones, or after any load that reports Corrupt or NonExistent. Second, OnNextSave
 * handlers are consulted on every save request and dropped once they return true. Third, begin and
 * finish events drive a save/load indicator, and a Corrupt result shows a modal dialogue through a
 * coroutine on MonoParent, one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CydaNix.UI.Dialogue;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;
using Evdarel.Utilities;
using UnityEngine;

namespace Evdarel.SaveSystem
{
    public class SaveSystemDecorator : IInitialLoadAwareSaveSystem
    {
        /// <summary>
        /// Backing multicast delegate for OnInitialLoadPerformed; null until the first
        /// subscription, and replaced wholesale by ApplyLoadAwareMemento.
        /// </summary>
        private Action _onInitialLoadPerformed;
        private readonly ISaveSystem _saveSystem;
        /// <summary>
        /// Non-null while a corruption announcement runs, which blocks a second modal from being
        /// started by another finish event.
        /// </summary>
        private Coroutine _announcerCoroutine;
        /// <summary>
        /// Save calls requested before the initial load; replayed in request order and then cleared
        /// in OnFinishLoadCallback.
        /// </summary>
        private readonly IList<Action> _saveCalls;
        /// <summary>
        /// Grows with each finished load's processed types until it matches the registrar's
        /// registered types.
        /// </summary>
        private HashSet<SType.SaveType> _loadedSaveTypes;

        public SaveSystemDecorator(ISaveSystem saveSystem)
        {
            _saveSystem = saveSystem;
            _saveCalls = new List<Action>();
            _loadedSaveTypes = new HashSet<SType.SaveType>();

            // Each subscription here has a matching Unsubscribe in Dispose; delete events are not
            // observed.
            _saveSystem.OnBeginSave.Subscribe(OnBeginSaveCallback);
            _saveSystem.OnBeginLoad.Subscribe(OnBeginLoadCallback);
            _saveSystem.OnFinishSave.Subscribe(OnFinishSaveCallback);
            _saveSystem.OnFinishLoad.Subscribe(OnFinishLoadCallback);
        }

        #region ISaveSystem

        public ISaveableRegistrar Registrar => _saveSystem.Registrar;

        public SaveSystemEvent OnBeginSave => _saveSystem.OnBeginSave;
        public SaveSystemEvent OnFinishSave => _saveSystem.OnFinishSave;

        public SaveSystemEvent OnBeginLoad => _saveSystem.OnBeginLoad;
        public SaveSystemEvent OnFinishLoad => _saveSystem.OnFinishLoad;

        public SaveSystemEvent OnBeginDelete => _saveSystem.OnBeginDelete;
        public SaveSystemEvent OnFinishDelete => _saveSystem.OnFinishDelete;

        /// <summary>
        /// Custom accessors keep handlers in a list so that ProcessOnNextSaveEvent can remove each
        /// one individually after it returns true.
        /// </summary>
        public event Func<SType.SaveType[], bool> OnNextSave
        {
            add { _OnNextSaveHandlers.Add(value); }
            remove { _OnNextSaveHandlers.Remove(value); }
        }

        private IList<Func<SType.SaveType[], bool>> _OnNextSaveHandlers = new List<Func<SType.SaveType[], bool>>();


        public void SaveFileExists(Action<bool> callback)
        {
            Action<bool> action = callback;
            _saveSystem.SaveFileExists(action);
        }

        public void Save(params SType.SaveType[] saveTypes)
        {
            // OnNextSave handlers run right away, even when the save itself is queued below.
            ProcessOnNextSaveEvent(saveTypes);
            CacheOrInvokeSaveAction(
                () => _saveSystem.Save(saveTypes)
            );
        }

        public void SaveExcept(SType.SaveType saveType)
        {
            // Handlers receive a one-element array holding the excluded type, which is the same
            // shape as Save with one type.
            ProcessOnNextSaveEvent(saveType);
            CacheOrInvokeSaveAction(
                () => _saveSystem.SaveExcept(saveType)
            );
        }

        public void SaveAll()
        {
            // Handlers receive an empty array for a full save.
            ProcessOnNextSaveEvent();
            CacheOrInvokeSaveAction(
                () => _saveSystem.SaveAll()
            );
        }

        /// <summary>
        /// Loads are never queued, because a finished load is what ends the save queuing.
        /// </summary>
        public void Load(params SType.SaveType[] saveTypes)
        {
            _saveSystem.Load(saveTypes);
        }

        public void LoadExcept(SType.SaveType saveType)
        {
            _saveSystem.LoadExcept(saveType);
        }

        public void LoadAll()
        {
            _saveSystem.LoadAll();
        }

        public void Delete(params SType.SaveType[] saveTypes)
        {
            _saveSystem.Delete(saveTypes);
        }

        public void DeleteExcept(SType.SaveType saveType)
        {
            _saveSystem.DeleteExcept(saveType);
        }

        public void DeleteAll()
        {
            _saveSystem.DeleteAll();
        }


        /// <summary>
        /// Captures only the wrapped system's state; initial-load subscribers travel separately
        /// through CreateLoadAwareMemento.
        /// </summary>
        public SaveSystemMemento CreateMemento()
        {
            return _saveSystem.CreateMemento();
        }

        public void ApplyMemento(SaveSystemMemento memento)
        {
            _saveSystem.ApplyMemento(memento);
        }

        #endregion ISaveSystem

        #region Disposable

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Callbacks are removed before the wrapped system is disposed, so it no longer calls
            // into this decorator.
            _saveSystem.OnBeginSave.Unsubscribe(OnBeginSaveCallback);
            _saveSystem.OnBeginLoad.Unsubscribe(OnBeginLoadCallback);
            _saveSystem.OnFinishSave.Unsubscribe(OnFinishSaveCallback);
            _saveSystem.OnFinishLoad.Unsubscribe(OnFinishLoadCallback);
            _saveSystem.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Disposable

        #region IInitialLoadAware

        /// <summary>
        /// Set once and never reset on this instance; a replacement decorator starts at false
        /// again.
        /// </summary>
        public bool InitalLoadPerformed { get; private set; }

        public event Action OnInitialLoadPerformed
        {
            add
            {
                // A late subscriber runs immediately and is still stored, so a load-aware memento
                // carries it to a replacement instance.
                if (InitalLoadPerformed)
                {
                    value.Invoke();
                }

                if (_onInitialLoadPerformed != null)
                {
                    _onInitialLoadPerformed += value;
                }
                else
                {
                    _onInitialLoadPerformed = value;
                }
            }
            remove
            {
                if (_onInitialLoadPerformed != null)
                {
                    _onInitialLoadPerformed -= value;
                }
            }
        }

        public InitialLoadAwareSaveSystemMemento CreateLoadAwareMemento()
        {
            // Delegates are immutable, so subscriptions made after this call do not change the
            // memento.
            return new InitialLoadAwareSaveSystemMemento(_onInitialLoadPerformed);
        }

        public void ApplyLoadAwareMemento(InitialLoadAwareSaveSystemMemento memento)
        {
            if (memento == null)
            {
                return;
            }

            // Replaces existing subscribers rather than merging with them; a null memento leaves
            // them in place.
            _onInitialLoadPerformed = memento.OnInitialLoadActions;
        }

        #endregion IInitialLoadAware

        #region Utility

        private void ProcessOnNextSaveEvent(params SType.SaveType[] saveTypes)
        {
            // Removal is deferred to a second pass because removing from the list inside the
            // foreach would throw an InvalidOperationException.
            var remove = new List<Func<SType.SaveType[], bool>>();
            foreach (var handler in _OnNextSaveHandlers)
            {
                if (handler.Invoke(saveTypes))
                {
                    remove.Add(handler);
                }
            }

            remove.ForEach(func => _OnNextSaveHandlers.Remove(func));
        }


        private IEnumerator CheckErrorAndAnnounce(SaveSystemEventArgs args)
        {
            // Callers only start this for Corrupt results, so this guard only returns early when
            // the method is used another way.
            if (args.State != ResultState.Corrupt)
            {
                yield break;
            }

            if (Announcer.Instance == null)
            {
                // Waits frame by frame until the Announcer singleton exists, for example when
                // corruption is reported during startup.
                yield return new WaitUntil(() => Announcer.Instance != null);
            }

            var message = new ModalDialogueDetails
            {
                isRaw = true,
                question = GameView.Instance.LanguageManager.Get("MODAL_TEXT_ANNOUNCEMENT_SAVEFILECORRUPT")
            };

            var okButton = new EventButtonDetails
            {
                buttonTitle = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_YES")
            };

            // The dialogue gets only its second button, labelled with the SNIPPET_TEXT_YES text.
            message.button2Details = okButton;

            Announcer.Instance.ShowModal(message);
            // Clearing the handle one frame after showing the modal lets a later Corrupt result
            // announce again.
            yield return null;
            _announcerCoroutine = null;
        }

        #endregion

        #region Event Handling


        private void OnBeginSaveCallback(object sender, SaveSystemEventArgs args)
        {
            if (SaveLoadIndicator.Instance != null)
            {
                SaveLoadIndicator.Instance.StartSavingIndicator();
            }
        }

        private void OnBeginLoadCallback(object sender, SaveSystemEventArgs args)
        {
            if (SaveLoadIndicator.Instance != null)
            {
                SaveLoadIndicator.Instance.StartLoadingIndicator();
            }
        }

        private void OnFinishSaveCallback(object sender, SaveSystemEventArgs args)
        {
            if (SaveLoadIndicator.Instance != null)
            {
                SaveLoadIndicator.Instance.StopSavingIndicator();
            }

            // Corruption reported by a save is announced just as it is for a load.
            if (_announcerCoroutine == null && args.State == ResultState.Corrupt)
            {
                _announcerCoroutine = MonoParent.Instance.StartCoroutine(CheckErrorAndAnnounce(args));
            }
        }

        private void OnFinishLoadCallback(object sender, SaveSystemEventArgs args)
        {
            if (SaveLoadIndicator.Instance != null)
            {
                SaveLoadIndicator.Instance.StopLoadingIndicator();
            }

            if (_announcerCoroutine == null && args.State == ResultState.Corrupt)
            {
                _announcerCoroutine = MonoParent.Instance.StartCoroutine(CheckErrorAndAnnounce(args));
            }

            // After the initial load, finish events only update the indicator and the
            // announcement.
            if (InitalLoadPerformed)
            {
                return;
            }

            // Coverage accumulates across separate loads: for example, loading Player and then
            // Fish gives {Player} and then {Player, Fish}, which completes the check if exactly
            // those two are registered.
            _loadedSaveTypes.UnionWith(args.ProcessedSaveType);

            // A SingleSaveFileSaveSystem counts as fully covered after any single load.
            var unityPerferencesSaveSystemState = _saveSystem is SingleSaveFileSaveSystem;

            // unity preferences save system always saves all registered saveTypes.
            // so there is no chance that _loadedSaveTypes gets to be the inititally registration!
            if (!unityPerferencesSaveSystemState)
            {
                var registeredSaveTypes = new HashSet<SType.SaveType>(_saveSystem.Registrar.RegisteredSaveTypes);
                // SetEquals needs exact equality, so types registered later, or loaded types that
                // are not registered, keep the check failing.
                unityPerferencesSaveSystemState = _loadedSaveTypes.SetEquals(registeredSaveTypes);
            }

            // any error with the save system is assumed that it exists!
            var didOccurAnyError = args.State == ResultState.Corrupt || args.State == ResultState.NonExistent;

            // InitialLoad is not performed as not "all" saveables are registered!
            if (!unityPerferencesSaveSystemState && !didOccurAnyError)
            {
                return;
            }

            // When coverage is met but the state is none of Successful, Corrupt or NonExistent,
            // nothing happens and queuing continues.
            if (args.State == ResultState.Successful || didOccurAnyError)
            {
                // The flag is set before subscribers run, so a save requested from a subscriber
                // runs at once instead of being queued.
                InitalLoadPerformed = true;
                if (_onInitialLoadPerformed != null)
                {
                    _onInitialLoadPerformed.Invoke();
                }

                // Replays call the wrapped system directly, in the order the saves were requested.
                _saveCalls.ForEach(action => action.Invoke());
                _saveCalls.Clear();
            }
        }

        #endregion Event Handling


        /// <summary>
        /// This gate determines whether a save runs now or waits for the initial load.
        /// </summary>
        private void CacheOrInvokeSaveAction(Action action)
        {
            if (!InitalLoadPerformed)
            {
                _saveCalls.Add(action);
                return;
            }

            action();
        }
    }
}
