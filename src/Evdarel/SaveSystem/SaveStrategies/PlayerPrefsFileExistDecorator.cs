using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities;

namespace Evdarel.SaveSystem.SaveStrategies {
  /// <summary>
  ///   Saves the save game file status to PlayerPrefs to retrieve the existing status form there.
  ///   Normally this information is saved in memory, but when the app get's closed, it disappears.
  ///   This is a fix for this problem because it saves the information in memory and PlayerPrefs,
  ///   and it does only check via PlayerPrefs once per app-run.
  /// </summary>
  public class PlayerPrefsFileExistDecorator : ISingleSaveFileAwareStrategy {
    /// <summary>
    ///   True while the first request to the actual strategy is still running
    /// </summary>
    private bool _isDoingFirstRequest;

    /// <summary>
    ///   We need to check at this strategy whether it is the first time, so that we can use the
    ///   cached player pref value.
    ///   At first we need it so that we can start the action now (loading from PlayerPref is a fast operation, even in web gl)
    ///   and for following requests we need this flag.
    /// </summary>
    private bool _firstRequest = true;

    /// <summary>
    ///   Actual strategy for doing some operations
    /// </summary>
    private readonly ISaveStrategy _strategy;

    /// <summary>
    ///   Callbacks waiting for the result of the first request
    /// </summary>
    private readonly IList<Action<CallbackData<bool>>> _firstRequestCallbacks = new List<Action<CallbackData<bool>>>();

    /// <summary>
    /// Every call is forwarded to this wrapped strategy, and Dispose passes through to it, so the
    /// decorator owns it.
    /// </summary>
    public PlayerPrefsFileExistDecorator(ISaveStrategy strategy) {
      _strategy = strategy;
    }

    protected virtual void Dispose(bool disposing) {
      if (!disposing)
        return;

      _strategy.Dispose();
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public bool IsSingleSaveFile {
      set {
        // The setter does nothing when the wrapped strategy is not single-save-file aware.
        if (_strategy is ISingleSaveFileAwareStrategy singleSaveFileAwareStrategy) {
          singleSaveFileAwareStrategy.IsSingleSaveFile = value;
        }
      }
    }

    /// <summary>
    ///   Check if we did play the game before - this is just as a secure check, usually the save game
    ///   will be loaded at the main menu.
    ///   It is automatically is cached, if it did run once.
    /// </summary>
    /// <param name="callback"></param>
    public void SaveFileExists(Action<CallbackData<bool>> callback) {
      // Until the first answer arrives, callers are queued so only one request reaches the wrapped
      // strategy; any later call is answered from PlayerPrefHelper without touching storage until
      // a save or delete completes, which makes the next call ask the wrapped strategy again.
      if (_firstRequest) {
        _firstRequestCallbacks.Add(callback);
        if (!_isDoingFirstRequest) {
          _isDoingFirstRequest = true;
          // The callback resets both flags before running the queued callbacks, so a callback that
          // calls SaveFileExists again gets the cached answer and is not added to a list being
          // iterated.
          _strategy.SaveFileExists(data => {
            _firstRequest         = false;
            _isDoingFirstRequest  = false;
            // The result is stored even when the request failed, and every caller still receives
            // that data with its state.
            PlayerPrefHelper.HasSaveGame = data.Data;
            _firstRequestCallbacks.ForEach(action => {
              action(data);
            });

            // Clearing drops the references to the callbacks that have already run.
            _firstRequestCallbacks.Clear();
          });
        }
      } else
        callback(new CallbackData<bool>(ResultState.Successful, PlayerPrefHelper.HasSaveGame));
    }

    public void Save(SaveType saveType, IDictionary<string, object> map, Action<CallbackData<object>> callback) {
      _strategy.Save(saveType, map, data => {
        _firstRequest = true;
        callback(data);
      });
    }

    public void Load(SaveType saveType, IDictionary<string, Type> typeMap, Action<CallbackData<IDictionary<string, object>>> callback) {
      _strategy.Load(saveType, typeMap, callback);
    }

    public void Delete(SaveType saveType, Action<CallbackData<object>> callback) {
      // After the delete completes, the next existence check asks the wrapped strategy again,
      // because save files of other types may remain.
      _strategy.Delete(saveType, data => {
        _firstRequest = true;
        callback(data);
      });
    }
  }
}
