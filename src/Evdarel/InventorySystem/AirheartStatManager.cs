/*
 * Turns game events and stored counters into achievement unlocks. The constructor builds an
 * AirheartStatInventory as its stat store and subscribes OnGameStateChanged to GameModel's state
 * changes, and Dispose or the finalizer removes that subscription once. The handler increments
 * return-home, sky-layer, starter-part and mixed-part counters. CheckAchievements later reads
 * those and other counters, the fish population factors and the game item inventory. It unlocks
 * achievements, or reports progress on them, through GameView.Instance.AchievementManager. The
 * counters in the inventory are the only link between the event half and the checking half.
 */
namespace Evdarel.InventorySystem
{
    using System.Linq;
    using Evdarel.Achievements.Framework;
    using Evdarel.Achievements.Framework.Manager.Extensions;
    using Evdarel.Fishes;
    using Evdarel.Items;
    using Evdarel.StatSystem.Inventory;
    using Evdarel.StatSystem.Items;
    using Evdarel.StatSystem.Manager;

    using UnityEngine;

    /// <summary>
    /// Used to manage the unlocking of achievements.
    /// </summary>
    /// <seealso cref="Evdarel.StatSystem.Manager.BaseStatManager" />
    /// <seealso cref="System.IDisposable" />
    public class AirheartStatManager : BaseStatManager, System.IDisposable
    {
        /// <summary>
        /// Guards Dispose so the handler is removed from GameModel only once, whether Dispose runs
        /// from user code, from the finalizer, or from both.
        /// </summary>
        private bool _isDisposed;

        public AirheartStatManager()
            : base(new AirheartStatInventory())
        {
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
        }

        /// <summary>
        /// Falls back to Dispose when the object is collected without an explicit call, so the
        /// GameModel subscription is still removed.
        /// </summary>
        ~AirheartStatManager()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);

            _isDisposed = true;
        }

        /// <summary>
        /// Increments the given counter only when the last layer reached before the dive is inside
        /// the inclusive range from..to. For example, layer 7 counts for the 5–8 range and layer 3
        /// counts for no range.
        /// </summary>
        private void AddStatSpecificSkylayer(int from, int to, string id)
        {
            if (GameView.Instance.LastLevelReachedBeforeDive >= from && GameView.Instance.LastLevelReachedBeforeDive <= to)
            {
                var stat = Inventory.GetStatData(id, true);
                // The null-conditional call skips the increment if no stat data comes back for the
                // ID.
                stat?.Increment(1);
            }
        }

        /// <summary>
        /// Called when [game state changed].
        /// Updates the stats that depend on the new game state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public virtual void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            var gameState = e.Value;
            switch (gameState)
            {
                case GameModel.State.RETURN_HOME:
                    // The return is needed because the calls below all read Inventory.
                    if (Inventory == null)
                    {
                        return;
                    }

                    // Every return home counts once in the general counter, and at most once more
                    // in a layer counter, since the two ranges below do not overlap.
                    var stat = Inventory.GetStatData("SUCCESSFUL_RETURN_HOME", true);
                    stat?.Increment(1);

                    AddStatSpecificSkylayer(5, 8, "SUCCESSFUL_RETURN_AUTUMNFOREST");
                    AddStatSpecificSkylayer(9, 12, "SUCCESSFUL_RETURN_SNOWCREST");

                    break;
                // Entering a level records plane-part facts, but only for the default
                // single-player style. Other styles record nothing here.
                case GameModel.State.LEVEL:
                    if (GameView.Instance.LevelView == null)
                    {
                        Debug.LogWarning("LevelView is null...");
                        return;
                    }
                    var style = GameView.Instance.Style.CurrentPlayerStyle;
                    if (style == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
                    {
                        var wingPsrts = GameView.Instance.LevelView.Player0.PlaneParts.CurrentWingsID;
                        var enginPsrts = GameView.Instance.LevelView.Player0.PlaneParts.CurrentEngineID;
                        var chassisPsrts = GameView.Instance.LevelView.Player0.PlaneParts.CurrentChassisID;

                        // Part IDs are compared only by their last three characters, for example
                        // "_01" from an ID ending in "_01". Each ID must therefore be at least
                        // three characters long, or Substring throws.
                        var wingSuffix = wingPsrts.Substring(wingPsrts.Length - 3);
                        var engineSuffix = enginPsrts.Substring(enginPsrts.Length - 3);
                        var chassisSuffix = chassisPsrts.Substring(chassisPsrts.Length - 3);

                        // isStarter needs all three suffixes to be "_01". isDifferent needs all
                        // three to differ pairwise: "_02", "_03", "_04" counts, while "_02",
                        // "_02", "_03" does not.
                        var isStarter = wingSuffix == "_01" && engineSuffix == "_01" && chassisSuffix == "_01";
                        var isDifferent = wingSuffix != engineSuffix && wingSuffix != chassisSuffix && engineSuffix != chassisSuffix;

                        if (isStarter)
                        {
                            var lvlIndex = GameView.Instance.LevelView.CurrentLayer;
                            // Layers 9 and up count as Snowcrest and layers 5–8 as Autumn. Below
                            // 5, a starter build records nothing.
                            if (lvlIndex >= 9)
                            {
                                Inventory.GetStatData("REACH_SNOWCREST_W_STARTER", true).Increment(1);
                            }
                            else if (lvlIndex >= 5)
                            {
                                Inventory.GetStatData("REACH_AUTUMN_W_STARTER", true).Increment(1);
                            }
                        }
                        if (isDifferent)
                        {
                            Inventory.GetStatData("USE_DIFFERENT_PLANE_PARTS", true).Increment(1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns whether the chassis, wings and engine of one set have each been collected at
        /// least once. For name "03" it checks PlayerChassis_03, PlayerWings_03 and
        /// PlayerEngine_03, and it unlocks the set's achievement as a side effect.
        /// </summary>
        private bool UnlockIfAllPiecesOf(string name, string achievementName)
        {
            bool Is(string id)
            {
                var stat = Inventory.GetStatData(id, false);
                // A missing stat counts as not collected.
                return stat != null && stat.Collected > 0;
            }
            var suc = (Is($"PlayerChassis_{name}") && Is($"PlayerWings_{name}") && Is($"PlayerEngine_{name}"));
            if (suc)
            {
                GameView.Instance.AchievementManager.UnlockAchievementIfExists(achievementName);
            }
            return suc;
        }

        /// <summary>
        /// A weapon counts only if its ID starts with "WE_" and does not start with "WE_ENE_" or
        /// "WE_S". It also must not be any of the three start weapons in the current game mode
        /// settings, so "WE_ENE_X" and any current start weapon are left out.
        /// </summary>
        private bool IsWeaponIDUsableForAchievement(string id)
        {
            return id.StartsWith("WE_") && !id.StartsWith("WE_ENE_") && !id.StartsWith("WE_S")
                && !id.Equals(GameModeSettings.Current.Start_Primary_Weapon)
                && !id.Equals(GameModeSettings.Current.Start_Alternate_Weapon)
                && !id.Equals(GameModeSettings.Current.Start_Secondary_Weapon);
        }

        /// <summary>
        /// Unlocks the weapon crafting achievements.
        /// </summary>
        public void UnlockCraftedWeapons()
        {
            int collectedWeapons = 0;
            // The target count comes from the game's item inventory, while the crafted count below
            // comes from the stat inventory. Both are filtered by the same ID rule. If no item
            // qualifies, the target is 0 and the ALL check passes at once.
            int possibleWeapons = GameView.Instance.Inventory.Items.Count(x => IsWeaponIDUsableForAchievement(x.ID));
            foreach (var stat in Inventory.EnumerateStats())
            {
                if (!IsWeaponIDUsableForAchievement(stat.Name))
                {
                    continue;
                }
                var statData = Inventory.GetStatData(stat, true);

                var collected = statData.Collected;
                // A weapon adds one to the count however many times it was made.
                if (collected > 0)
                {
                    collectedWeapons++;
                }
            }

            if (collectedWeapons >= possibleWeapons)
            {
                GameView.Instance.AchievementManager.GetAchievement("CRAFT_WEAPON_ALL").Unlock();
            }

            var sdataCtrW = Inventory.GetStatData("WEAPON_CRAFTED", false);

            // Without a WEAPON_CRAFTED counter, none of the count-based crafting achievements are
            // evaluated.
            if (sdataCtrW == null)
            {
                return;
            }
            // Unlock Crafted Weapon Achievements with WEAPON_CRAFTED (no matter what weapon it is):
            if (sdataCtrW.Collected >= 20)
            {
                GameView.Instance.AchievementManager.GetAchievement("CRAFT_WEAPON_TWENTY").Unlock();
            }
            // The thresholds are checked on their own, so 12 crafted weapons unlock TEN and ONE in
            // the same pass, and 25 unlock all three.
            if (sdataCtrW.Collected >= 10)
            {
                GameView.Instance.AchievementManager.GetAchievement("CRAFT_WEAPON_TEN").Unlock();
            }
            if (sdataCtrW.Collected >= 1)
            {
                GameView.Instance.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").Unlock();
            }
        }

        /// <summary>
        /// Unlocks an achievement once a counter reaches amount. It does nothing if either the stat
        /// or the achievement is missing.
        /// </summary>
        private void UnlockIfGenericCollected(string id, string achievementName, int amount = 1)
        {
            var stat = Inventory.GetStatData(id, false);
            if (stat == null)
            {
                return;
            }
            var ach = GameView.Instance.AchievementManager.GetAchievement(achievementName);
            if (ach == null)
            {
                return;
            }
            // Progress is pushed only for multi-step goals. With MONEY at 2500, MONEY_1000 gets
            // stat 2500 and unlocks, while MONEY_3000 gets stat 2500 and stays locked.
            if (amount > 1)
            {
                ach.SetStat(stat.Collected);
            }
            if (stat.Collected >= amount)
            {
                ach.Unlock();
            }
        }

        /// <summary>
        /// Unlocks only if every level from from to to, inclusive, has a population entry with a
        /// factor of at most 0.3.
        /// </summary>
        private void UnlockIfFishPopLow(int from, int to, string achievementName)
        {
            for (int i = from; i <= to; i++)
            {
                // A missing level or a factor above 0.3, such as 0.31, stops the check without
                // unlocking.
                if (!FishPopulation.Instance.LevelPopulationList.ContainsKey(i) ||
                    FishPopulation.Instance.LevelPopulationList[i].LevelPopulationFactor > 0.3f)
                {
                    return;
                }
            }
            var ach = GameView.Instance.AchievementManager.GetAchievement(achievementName);
            if (ach == null)
            {
                return;
            }
            ach.Unlock();
        }

        /// <summary>
        /// Unlocks as soon as any present level in the range has a factor of at most 0.3. Missing
        /// levels are skipped rather than blocking.
        /// </summary>
        private void UnlockIfAnyFishPopLow(int from, int to, string achievementName)
        {
            bool hasTrue = false;
            for (int i = from; i <= to; i++)
            {
                if (FishPopulation.Instance.LevelPopulationList.ContainsKey(i) &&
                    FishPopulation.Instance.LevelPopulationList[i].LevelPopulationFactor <= 0.3f)
                {
                    hasTrue = true;
                    break;
                }
            }
            if (hasTrue)
            {
                var ach = GameView.Instance.AchievementManager.GetAchievement(achievementName);
                if (ach == null)
                {
                    return;
                }
                // This warning is logged on every pass where the condition holds, not only the
                // first.
                Debug.LogWarning("Dead See unlocked");
                ach.Unlock();
            }
        }

        /// <summary>
        /// Works like UnlockIfGenericCollected but defaults to the general return-home counter.
        /// With count 3 and 2 returns, progress is set to 2 and the achievement stays locked.
        /// </summary>
        private void UnlockIfSuccessfulHome(int count, string achievementName, string id = "SUCCESSFUL_RETURN_HOME")
        {
            var stat = Inventory.GetStatData(id, false);
            if (stat == null)
            {
                return;
            }
            var ach = GameView.Instance.AchievementManager.GetAchievement(achievementName);
            if (ach == null)
            {
                return;
            }
            if (count > 1)
            {
                ach.SetStat(stat.Collected);
            }
            if (stat.Collected >= count)
            {
                ach.Unlock();
            }
        }

        /// <summary>
        /// Keeps no record of earlier passes. Each call re-checks every condition against the
        /// stored counters and calls Unlock again for goals already met.
        /// </summary>
        public override void CheckAchievements()
        {
            // Unlock Crafted Weapon Achievements:
            UnlockCraftedWeapons();

            // Every set is checked and unlocked on its own in each pass; the airplane achievement
            // needs all of them.
            if (
                UnlockIfAllPiecesOf("03", "OWN_EVERY_PIECE_HUNTER")
                & UnlockIfAllPiecesOf("05", "OWN_EVERY_PIECE_RAMMER")
                & UnlockIfAllPiecesOf("04", "OWN_EVERY_PIECE_TURRET")
                & UnlockIfAllPiecesOf("06", "OWN_EVERY_PIECE_WEALTHY")
                & UnlockIfAllPiecesOf("02", "OWN_EVERY_PIECE_FISHER")
                & UnlockIfAllPiecesOf("07", "OWN_EVERY_PIECE_DAREDEVIL")
            )
            {
                GameView.Instance.AchievementManager.UnlockAchievementIfExists("OWN_EVERY_PIECE_AIRPLANE");
            }
            //money
            UnlockIfGenericCollected("MONEY", "MONEY_1000", 1000);
            UnlockIfGenericCollected("MONEY", "MONEY_3000", 3000);
            UnlockIfGenericCollected("MONEY", "MONEY_10000", 10000);
            UnlockIfGenericCollected("MONEY", "MONEY_20000", 20000);
            //actors
            UnlockIfGenericCollected(ActorType.GranariaPolice + SkyActorModel.AdditionalActorInformation.NONE.ToString(), "KILL_POLICE");
            UnlockIfGenericCollected(ActorType.LargeFish + SkyActorModel.AdditionalActorInformation.WHALE.ToString(), "KILL_SMALL_WHALE");
            UnlockIfGenericCollected(ActorType.Fisher + SkyActorModel.AdditionalActorInformation.TRADER.ToString(), "KILL_TRADING_ZEPPELIN");
            UnlockIfGenericCollected(ActorType.Pirate + SkyActorModel.AdditionalActorInformation.BLACK.ToString(), "KILL_BLACK_PIRATE");
            UnlockIfGenericCollected(ActorType.Pirate + SkyActorModel.AdditionalActorInformation.RED.ToString(), "KILL_RED_PIRATE");
            // Regular pirates and war machines of a colour feed the same achievement, so a kill of
            // either kind unlocks it.
            UnlockIfGenericCollected(ActorType.PirateWarmachine + SkyActorModel.AdditionalActorInformation.BLACK.ToString(), "KILL_BLACK_PIRATE");
            UnlockIfGenericCollected(ActorType.PirateWarmachine + SkyActorModel.AdditionalActorInformation.RED.ToString(), "KILL_RED_PIRATE");
            UnlockIfGenericCollected(ActorType.SecurityDrone + SkyActorModel.AdditionalActorInformation.GOLD.ToString(), "KILL_GOLD_DRONE");
            UnlockIfGenericCollected(ActorType.SecurityDrone + SkyActorModel.AdditionalActorInformation.SILVER.ToString(), "KILL_SILVER_DRONE");
            UnlockIfGenericCollected(ActorType.Pirate + SkyActorModel.AdditionalActorInformation.BOSS1.ToString(), "DEFEAT_BOSS_1");
            UnlockIfGenericCollected(ActorType.Pirate + SkyActorModel.AdditionalActorInformation.BOSS2.ToString(), "DEFEAT_BOSS_2");
            UnlockIfGenericCollected(ActorType.SecurityDrone + SkyActorModel.AdditionalActorInformation.BOSS3.ToString(), "DEFEAT_BOSS_3");
            UnlockIfGenericCollected(ActorType.SecurityDrone + SkyActorModel.AdditionalActorInformation.BOSSFINAL.ToString(), "DEFEAT_BOSS_FINAL");
            //fish population
            UnlockIfAnyFishPopLow(1, 12, "FISHPOP_ANYLVL_UNDER_3");
            // The three level groups use the same ranges as the layer counters in
            // OnGameStateChanged, 1–4, 5–8 and 9–12.
            UnlockIfFishPopLow(1, 4, "FISHPOP_CHERRYBLOSSOM_UNDER_3");
            UnlockIfFishPopLow(5, 8, "FISHPOP_AUTUMN_UNDER_3");
            UnlockIfFishPopLow(9, 12, "FISHPOP_SNOWCREST_UNDER_3");
            //go to level then return home
            UnlockIfSuccessfulHome(1, "RETURN_SUCCESSFUL_HOME_ONE");
            UnlockIfSuccessfulHome(3, "RETURN_SUCCESSFUL_HOME_THREE");
            UnlockIfSuccessfulHome(1, "RETURN_SUCCESSFUL_HOME_FROM_AUTUMFOREST", "SUCCESSFUL_RETURN_AUTUMNFOREST");
            UnlockIfSuccessfulHome(1, "RETURN_SUCCESSFUL_HOME_FROM_SNOWCREST", "SUCCESSFUL_RETURN_SNOWCREST");
            //plane parts
            UnlockIfGenericCollected("REACH_AUTUMN_W_STARTER", "REACH_AUTUMN_WITH_STARTER");
            UnlockIfGenericCollected("REACH_SNOWCREST_W_STARTER", "REACH_SNOWCREST_WITH_STARTER");
            UnlockIfGenericCollected("USE_DIFFERENT_PLANE_PARTS", "USE_AIRPLANE_WITH_THREE_DIFFERENT_PARTS");

            UnlockIfGenericCollected("CATCH_SMALL_WHALE", "CATCH_SMALL_WHALE");
            UnlockIfGenericCollected("HARPOON_COLLECT_SMALL_FISH", "HARPOON_COLLECT_FISH");
            UnlockIfGenericCollected("HARPOON_SMASH_PIRATE", "HARPOON_SMASH_PIRATE");
            UnlockIfGenericCollected("HARPOON_UNROOT_TURRET", "HARPOON_UNROOT_TURRET");
            UnlockIfGenericCollected("HARPOON_UNROOT_SHIELD", "HARPOON_UNROOT_SHIELD");
        }
    }
}
