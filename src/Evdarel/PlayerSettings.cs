/*
 * Holds the game's tuning values, cheat and redeem codes, community links, and PlayerPrefs key
 * names with their defaults, all as members of one static class. Most members are plain constants
 * or mutable static fields with no logic. The two first-time forcer counters are the exception:
 * they are read from SingletonPlayerPrefs during type initialization, before the first use of the
 * class's static fields. Const members are copied into calling code at compile time, while static
 * fields can be changed at runtime and are shared by every caller.
 */
using UnityEngine;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using System;

namespace Evdarel
{
    public static class PlayerSettings
    {
        #region Cheats
        /// <summary>
        /// These are mutable statics rather than consts, so they can be switched at runtime and
        /// every reader sees the new value.
        /// </summary>
        public static bool ENABLE_SHOP_CHEAT = true;
        public static bool ENABLE_RESET_CHEAT_OPTION = true;

        public static string MASTER_CHEAT = "DevMasterCode";

        /// <summary>
        /// Each redeem code is declared next to the item ID string that shares its name plus
        /// _ITEMID.
        /// </summary>
        public static string CODEREDEEM_SPECIAL_SKIN_GDC = "gdcskin";
        public static string CODEREDEEM_SPECIAL_SKIN_GDC_ITEMID = "SKIN_PAP01_99";

        public static string CODEREDEEM_SPECIAL_SKIN_GAMESCOM = "gamescomskin";
        public static string CODEREDEEM_SPECIAL_SKIN_GAMESCOM_ITEMID = "SKIN_PAP05_99";

        public static string CODEREDEEM_SPECIAL_SKIN_GDC2017 = "gdcskin2017";
        public static string CODEREDEEM_SPECIAL_SKIN_GDC2017_ITEMID = "SKIN_PAP06_99";
        #endregion

        #region Stack Version
        public const string PPKEY_STACK_VERSION = "PP_STACK_VERSION";
        /// <summary>
        /// The version number is a mutable static, while the key it is stored under stays const.
        /// </summary>
        public static int STACK_VERSION = 6;
        #endregion

        #region Gameplay
        /// <summary>
        /// This is a const, so the value 2 is compiled into every caller, and changing it needs
        /// those callers rebuilt.
        /// </summary>
        public const float COMBO_GAP_TIME = 2f;
        #endregion

        #region Level
        public static float Level_Radius = 250f;
        public static float Level_Radius_Increase = 50f;
        public static float Level_Radius_Rotation = 45f;
        public static float Level_Y_Interval = 300f;

        /// <summary>
        /// The array has fifteen radii at indexes 0 to 14, and an index past 14 throws
        /// IndexOutOfRangeException. Both the array reference and its elements are writable by any
        /// caller.
        /// </summary>
        public static float[] LEVEL_SETRADIUS = {200, 250, 280, 310, 340, 370, 400, 420, 440, 460, 480, 500, 500, 400, 220};
        #endregion

        #region Heavy_Items
        public static string Player_Base_Harpoon = "WE_Harpoon";
        #endregion

        #region Pickups
        public static float Health_Pickup_Worth = 5;
        public static int Money_Pickup_Worth = 10;

        public static float Blueprint_Fail_Scrap_Return_Factor = 0.25f;
        public static float Blueprint_Item_Discount = 0.5f;
        
        public static float Crash_Scrap_Return_Factor = 0.5f;

        //Radar
        public const float RADAR_TUTORIAL_ENEMY_RADIUS = 500; 
        public const float RADAR_DEFAULT_ENEMY_RADIUS = 250; 
        public const float RADAR_DEFAULT_PORTAL_RADIUS = 350;
        #endregion

        //Announcer
        public static float Announcer_Default_Time = 2.5f;

        #region Explosion
        public static float Tank_Explosion_Damage = 15f;
        public static float Tank_Explosion_Radius = 20f;
        public static float Tank_Explosion_Force = 120f;
        #endregion

        #region Other
        public static int Oil_Money_Exchange_Rate = 1;
        #endregion

        #region Fauna
        public const float FISH_REPOPULATION_FACTOR = 0.25f;
        public const float FISH_MIN_POPULATION_FACTOR = 0.05f;
        #endregion

        #region Community
        public const string STEAM_FORUM_URL = "http://steamcommunity.com/app/531180/discussions/";
        public const string TWITCH_URL = "https://www.twitch.tv/examplestudio";
        public const string FEEDBACK_EMAIL = "feedback@studio.example";
        #endregion

        #region Manual
        public const string MANUAL_URL = "http://store.steampowered.com/manual/531180";
        #endregion

        #region Settings
        /// <summary>
        /// Each settings key is paired with an int default of the same name plus _DEFAULT.
        /// </summary>
        public const string SOUND_ENVIRONMENT = "soundenvironment";
        public const int SOUND_ENVIRONMENT_DEFAULT = 0;

        public const string VSYNC = "vsync";
        public const int VSYNC_DEFAULT = 0;

        public const string FULLSCREEN = "fullscreen";
        public const int FULLSCREEN_DEFAULT = 1;

        #endregion

        #region EnvironmentLevelStatus
        public const float START_DIVE_TIME = 1f;

        public const float PLANAR_DEACTIVATION_DISTANCE = 180f;
        /// <summary>
        /// This is the square of the distance above (180 × 180 = 32400), so checks can compare
        /// squared magnitudes without a square root. Both values must change together.
        /// </summary>
        public const float PLANAR_DEACTIVATION_DISTANCE_SQR = 32400f;
        #endregion

        #region Playerprefs
        /// <summary>
        /// Each key below is followed by a _DEFAULT constant of its own type: int, float, or a
        /// string such as "on" or "off". A reader has to use the getter matching that type.
        /// </summary>
        public const string PPKEY_USESCONTROLLER_ASKED = "usecontrollerasked";
        public const int PPKEY_USESCONTROLLER_ASKED_DEFAULT = 0;

        public const string PPKEY_USESCONTROLLER = "usingcontroller";
        public const int PPKEY_USESCONTROLLER_DEFAULT = 0;

        public const string PPKEY_AUTOHIDEMOUSE = "autohidemouse";
        public const string PPKEY_AUTOHIDEMOUSE_DEFAULT = "on";

        public const string PPKEY_STEERING = "steering";
        public const string PPKEY_STEERING_DEFAULT = "absolute";

        public const string PPKEY_AUTORETURN = "autoreturn";
        public const string PPKEY_AUTORETURN_DEFAULT = "on";

        public const string PPKEY_VIBRATION = "vibration";
        public const string PPKEY_VIBRATION_DEFAULT = "on";

        public const string PPKEY_CAMERASHAKE = "camerashake";
        public const string PPKEY_CAMERASHAKE_DEFAULT = "on";

        public const string PPKEY_FPSLIMIT = "fpslimit";
        public const int PPKEY_FPSLIMIT_DEFAULT = 60;

        public const string PPKEY_DAMAGEINFO = "damageinfo";
        public const string PPKEY_DAMAGEINFO_DEFAULT = "on";

        public const string PPKEY_HUDCOLOR = "hudcolor";
        public const string PPKEY_HUDCOLOR_DEFAULT = "WHITE";

        public const string PPKEY_SHOWFPS = "showfps";
        public const string PPKEY_SHOWFPS_DEFAULT = "off";

        public const string PPKEY_KEYBOARDSET = "KeyboardActionSet";
        public const string PPKEY_CONTROLLERSET = "ControllerActionSet";

        public const string PPKEY_CURRENT_LANGUAGE = "OptionsCurrentLanguage";

        public const string PPKEY_MOUSESENSITIVITY = "mousesensitivity";
        public const float PPKEY_MOUSESENSITIVITY_DEFAULT = 0.5f;

        public const string PPKEY_BUTTONGRAVITY = "buttongravity";
        public const float PPKEY_BUTTONGRAVITY_DEFAULT = 0.5f;

        public const string PPKEY_INGAME_TUTORIAL_COMPLETED = "ingametutorial";
        public const int PPKEY_INGAME_TUTORIAL_DEFAULT = 0;

        public const string PPKEY_CRAFTING_TUTORIAL_COMPLETED = "craftingtutorial";
        public const int PPKEY_CRAFTING_TUTORIAL_DEFAULT = 0;

        /// <summary>
        /// Members get the implicit values 0 to 6 in declaration order, so inserting or reordering
        /// them shifts those numbers.
        /// </summary>
        public enum PPKEY_STORY_SCREENS
        {
            PPKEY_TITLE_STORY,
            PPKEY_TUTORIAL_STORY,
            PPKEY_CHERRYBLOSSOM_STORY,
            PPKEY_AUTUMNFOREST_STORY,
            PPKEY_SNOWCREST_STORY,
            PPKEY_STRATOSPHERE_STORY,
            PPKEY_ENDGAMESTORY
        }

        public const string PPKEY_FIRST_TIME_WHALE_FORCER = "PP_FTWF";
        /// <summary>
        /// During type initialization, the stored count is read and falls back to the maximum of 5
        /// when the key is absent. Mathf.Min then caps it at that maximum, so a stored 8 becomes 5
        /// and a stored 2 stays 2. The maximum is a const, so using it before its declaration still
        /// yields 5.
        /// </summary>
        public static int FIRST_TIME_WHALE_FORCER = Mathf.Min(SingletonPlayerPrefs.Instance.GetInt(PPKEY_FIRST_TIME_WHALE_FORCER, FIRST_TIME_WHALE_FORCER_MAX_VALUE), FIRST_TIME_WHALE_FORCER_MAX_VALUE);
        public const int FIRST_TIME_WHALE_FORCER_MAX_VALUE = 5;

        // The gunmetal trader's spawner forces its layer by a count of its own, read the same way.
        public const string PPKEY_FIRST_TIME_GUNMETAL_FORCER = "PP_FTGF";
        /// <summary>
        /// This uses the same read-and-cap as the whale counter, with its own key and a maximum of
        /// 5. A missing key or a stored 9 both give 5.
        /// </summary>
        public static int FIRST_TIME_GUNMETAL_FORCER = Mathf.Min(SingletonPlayerPrefs.Instance.GetInt(PPKEY_FIRST_TIME_GUNMETAL_FORCER, FIRST_TIME_GUNMETAL_FORCER_MAX_VALUE), FIRST_TIME_GUNMETAL_FORCER_MAX_VALUE);
        public const int FIRST_TIME_GUNMETAL_FORCER_MAX_VALUE = 5;

        #endregion
    }
}
