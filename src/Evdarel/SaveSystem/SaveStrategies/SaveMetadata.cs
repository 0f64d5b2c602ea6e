using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities;

namespace Evdarel.SaveSystem.SaveStrategies {
  public class SaveMetadata : ISaveMetadata {
    /// <summary>
    ///   Special Save types are needed for each save, they won't be ignored, when we check if the savegame exists
    /// </summary>
    private static SaveType[] SpecialSaveTypesArray = new[] {SpecialSaveTypes.MetaInformation, SpecialSaveTypes.Options};

    /// <summary>
    ///   The last data from previous LoadCallback.
    /// </summary>
    public IDictionary<string, object> LastData { get; set; }

    /// <summary>
    /// False when LastData is null or empty, otherwise true if any key passes IsNotSpecialSaveType.
    /// </summary>
    public bool ResultDataHasSaveGame {
      get {
        var hasSaveGame = false;
        if (LastData != null) {
          hasSaveGame = LastData.Keys.Any(IsNotSpecialSaveType);
        }

        return hasSaveGame;
      }
    }

    /// <summary>
    ///   Checks if the current savetype is a special one, which we will exclude
    /// </summary>
    /// <param name="saveType"></param>
    /// <returns></returns>
    private bool IsNotSpecialSaveType(string saveType) {
      var specialSaveTypes = SpecialSaveTypesArray;
      // A key matches when it contains a special type's name anywhere, ignoring case, so a key
      // such as "OptionsBackup" also matches.
      return !specialSaveTypes.Select(type => type.ToString()).Any(type => saveType.IndexOf(type, StringComparison.OrdinalIgnoreCase) != -1);
    }
  }
}
