/*
 * Holds the display options as a serializable record and builds the default set.
 */
namespace Evdarel.Display
{
    using System;

    using UnityEngine;

    [Serializable]
    public class DisplayOptionsSaveSet
    {
        public int qualityLevel;
        public int screenResolutionWidth;
        public int screenResolutionHeight;
        public bool bloomEnabeld;
        public bool fogEnabled;

        /// <summary>
        /// Creates a save set with the default display options.
        /// </summary>
        /// <returns>The default save set.</returns>
        public static DisplayOptionsSaveSet CreateFromScratch()
        {
            var saveSet = new DisplayOptionsSaveSet();
            // This picks the second-highest quality index: with six quality levels, Length is 6
            // and the default becomes 4.
            saveSet.qualityLevel = QualitySettings.names.Length - 2;
            // The defaults are a 1280 by 960 resolution with bloom and fog both on.
            saveSet.screenResolutionWidth = 1280;
            saveSet.screenResolutionHeight = 960;
            saveSet.bloomEnabeld = true;
            saveSet.fogEnabled = true;
            return saveSet;
        }
    }
}
