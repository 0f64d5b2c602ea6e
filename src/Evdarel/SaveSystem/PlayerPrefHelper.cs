using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using UnityEngine;

namespace Evdarel.SaveSystem
{
    /// <summary>
    /// Keeps a flag in the player prefs that tells whether a savegame exists.
    /// </summary>
    public static class PlayerPrefHelper
    {
        // CAREFUL: This value should not be changed, because we might have issues with finding a savegame on the system!!!
        private const string HAS_SAVEGAME_FLAG_KEY = "HAS_SAVEGAME_FLAG";

        public static bool HasSaveGame
        {
            get
            {
                // A missing key reads as 0, so no stored flag means no savegame.
                var flag = SingletonPlayerPrefs.Instance.GetInt(HAS_SAVEGAME_FLAG_KEY, 0);
                Debug.Log("PlayerPrefHelper: GET: " + flag);
                return HasSaveFile(flag);
            }
            set
            {
                var flag = HasSaveFile(value);
                Debug.Log("PlayerPrefHelper: SET: " + value + " HasSaveFile: " + flag);
                SingletonPlayerPrefs.Instance.SetInt(HAS_SAVEGAME_FLAG_KEY, flag);

                // Only a UnityPlayerPrefs instance gets an explicit Save() call; any other
                // implementation only receives SetInt.
                var playerPrefs = SingletonPlayerPrefs.Instance as UnityPlayerPrefs;
                if (playerPrefs != null)
                {
                    Debug.Log("PlayerPrefHelper: SAVE");
                    playerPrefs.Save();
                }
            }
        }

        #region Mapping

        /// <summary>
        /// Any non-zero stored value counts as true, e.g. 1 or 2; only 0 means no savegame.
        /// </summary>
        private static bool HasSaveFile(int i)
        {
            return i != 0;
        }

        private static int HasSaveFile(bool value)
        {
            return value ? 1 : 0;
        }

        #endregion Mapping
    }
}
