using UnityEngine;

namespace CydaNix.Analytics
{
    public class AnalyticsCommon
    {
        static GoogleAnalyticsV4 gua;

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
        }

        public static void GUAEventHit(EvCategory category, EvAction action, EvLabel label, long value = -1)
        {
        }

        public static void GUAEventHit(EvCategory category, EvAction action, string label, long value = -1)
        {
        }


        public static void GUAScreenHit(string screenName)
        {
        }


        public static void GUALogException(string ExceptionDescription, bool isFatal = false)
        {
        }

        public static void GUALogTiming(EvCategory category, long interval, string name, string label)
        {
        }
    }
}
