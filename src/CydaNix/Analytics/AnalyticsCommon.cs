/*
 * Wraps one GoogleAnalyticsV4 component found in the scene with static helpers for sessions,
 * events, screens, exceptions and timings. Each helper turns its enum arguments into their names
 * and forwards them to the component. When no component exists, every call quietly does nothing.
 */
using UnityEngine;

namespace CydaNix.Analytics
{
    public class AnalyticsCommon
    {
        static GoogleAnalyticsV4 gua;
        /// <summary>
        /// The cached reference is reused while it is alive; while it is null or destroyed, each
        /// access searches the scene again, and a real null result makes every ?. call below skip.
        /// </summary>
        static GoogleAnalyticsV4 Gua => gua != null ? gua : (gua = Object.FindObjectOfType<GoogleAnalyticsV4>());

        public enum EvCategory
        {
            NONE,
            StartRunInteraction,
            GameInteraction,
            InventoryInteraction, 
            PlayerDeathInteraction,
            Timings
        }
        public enum EvAction
        {
            NONE,
            Chassis,
            Engine,
            Wings, 
            Weapon,
            AlternateWeapon,
            ReturnHome,
            CrashHome,
            GameOver,
            WhaleSighting,
            SellItem,
            SellScrap,
            SellBlueprint,
            CraftItem,
            BuyItem,
            BlueprintSuccess,
            BlueprintFail,
            GoldenShotActorType,
            GoldenShotStats
        }
        public enum EvLabel
        {
            NONE,
            Level,
            Money,
            WhaleCollected,
            ItemID,
            Damage, 
            GameTime,
            RunTime,
            LevelTime
        }

        public static void startSession()
        {
            Gua?.StartSession();
        }

        /// <summary>
        /// Forwards the label as its enum name, so EvLabel.Money is sent as "Money"; value defaults
        /// to -1 and is passed through unchanged.
        /// </summary>
        public static void GUAEventHit(EvCategory category, EvAction action, EvLabel label, long value = -1)
        {
            GUAEventHit(category, action, label.ToString(), value);
        }

        /// <summary>
        /// Category and action are sent by name too, e.g. EvCategory.Timings becomes "Timings".
        /// </summary>
        public static void GUAEventHit(EvCategory category, EvAction action, string label, long value = -1)
        {
            Gua?.LogEvent(category.ToString(), action.ToString(), label, value);
        }


        public static void GUAScreenHit(string screenName)
        {
            Gua?.LogScreen(screenName);
        }


        public static void GUALogException(string ExceptionDescription, bool isFatal = false)
        {
            Gua?.LogException(ExceptionDescription, isFatal);
        }

        /// <summary>
        /// The interval is forwarded as given, with the category sent by its enum name.
        /// </summary>
        public static void GUALogTiming(EvCategory category, long interval, string name, string label)
        {
            Gua?.LogTiming(category.ToString(), interval, name, label);
        }
    }
}
