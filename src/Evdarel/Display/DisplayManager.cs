/*
 * Holds the display options for the running scene. Awake makes this the static Instance and loads
 * the saved set from player prefs, creating and storing a default set the first time. SaveSettings
 * swaps in a new set and writes it back, and OnDestroy clears Instance.
 */
using Evdarel.AbstractPlayerPrefs;
using CydaNix.Util;
using UnityEngine;


namespace Evdarel.Display {

  public class DisplayManager : MonoListener {
    private static DisplayManager _instance;
    private DisplayOptionsSaveSet _currentDisplayOptionsSaveSet;
    private string PP_KEY_DISPLAY_SAVE_SET = "PPKEY_DisplayOptionsSaveSet";

    public DisplayManager() {
    }

    public void Awake() {
      _instance = this;
      LoadSettings();
    }

    public override void OnDestroy() {
      _instance = null;
      base.OnDestroy();
    }

    private void LoadSettings() {
      if (SingletonPlayerPrefs.Instance.HasKey(PP_KEY_DISPLAY_SAVE_SET)) {
        // The as-cast gives null when the stored object is not a DisplayOptionsSaveSet.
        _currentDisplayOptionsSaveSet = PlayerPrefsSerializer.Load(PP_KEY_DISPLAY_SAVE_SET) as DisplayOptionsSaveSet;
      } else {
        _currentDisplayOptionsSaveSet = DisplayOptionsSaveSet.CreateFromScratch();
        PlayerPrefsSerializer.Save(PP_KEY_DISPLAY_SAVE_SET, _currentDisplayOptionsSaveSet);
      }
    }

    public void SaveSettings(DisplayOptionsSaveSet newSaveSet) {
      _currentDisplayOptionsSaveSet = newSaveSet;
      PlayerPrefsSerializer.Save(PP_KEY_DISPLAY_SAVE_SET, _currentDisplayOptionsSaveSet);
    }

    public static DisplayManager Instance {
      get { return _instance; }
    }

    public DisplayOptionsSaveSet SaveSet {
      get { return _currentDisplayOptionsSaveSet; }
    }
  }
}
