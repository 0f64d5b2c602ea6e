/*
 * Every call builds a new file strategy that stores JSON under Unity's persistent data path.
 */
using Evdarel.SaveSystem.SerializeMethods;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.SaveSystem.SaveStrategies {
  public static class SaveStrategyPlatformFactory {
    [Pure]
    public static ISaveStrategy Create() {
      return new FileStrategy(Application.persistentDataPath, new JsonSerializer());
    }
  }
}
