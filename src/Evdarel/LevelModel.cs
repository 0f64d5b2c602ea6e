/*
 * Holds the current level number and raises the static OnLevelChanged on every SetLevel, even when
 * the value does not change, plus a table of level name keys.
 */
using System;
using UnityEngine;

namespace Evdarel 
{
	public class LevelModel : BaseModel {

		public int CurrentLevel { get; private set; }

		public static event EventHandler<EventArgs<int>> OnLevelChanged;

		public void SetLevel(int level) 
		{
			CurrentLevel = level;

			if (OnLevelChanged != null)
			{
				OnLevelChanged(this, new EventArgs<int>(CurrentLevel));
			}
		}

        /// <summary>
        /// Looked up with CurrentLevel minus 1, so level 1 maps to the first key.
        /// </summary>
        public static string[] LevelName = new string[]
        {
            "LEVEL_TEXT_NAME_01","LEVEL_TEXT_NAME_02","LEVEL_TEXT_NAME_03","LEVEL_TEXT_NAME_04","LEVEL_TEXT_NAME_05","LEVEL_TEXT_NAME_06","LEVEL_TEXT_NAME_07","LEVEL_TEXT_NAME_08","LEVEL_TEXT_NAME_09","LEVEL_TEXT_NAME_10","LEVEL_TEXT_NAME_11","LEVEL_TEXT_NAME_12","LEVEL_TEXT_NAME_13","LEVEL_TEXT_NAME_14"
        };
    }
}
