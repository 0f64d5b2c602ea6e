/*
 * Exposes the player status model as read-only properties and passes changes to the controller,
 * which clamps values before the model is touched. A few paths skip the controller: the
 * CurrentSkin setter calls Model.SetSkin, and AddDefeatedBoss edits the model's boss list in
 * place. ResetSelectedPlanePartsAfterCrash reuses the same SetPlanePart route as single-slot
 * changes.
 */
using System.Collections.Generic;

namespace Evdarel
{
    public class GameStatusManagerView : BaseNonMonoView<GameStatusManagerModel, GameStatusManagerController>
    {
        public float CurrentOil
        {
            get
            {
                return Model.CurrentOil;
            }
        }

        public int CurrentMoney
        {
            get
            {
                return Model.CurrentMoney;
            }
        }

        public string CurrentChassis
        {
            get
            {
                return Model.CurrentChassis;
            }
        }

        public string CurrentEngine
        {
            get
            {
                return Model.CurrentEngine;
            }
        }

        public string CurrentWings
        {
            get
            {
                return Model.CurrentWings;
            }
        }

        public string CurrentMainWeapon
        {
            get
            {
                return Model.CurrentMainWeapon;
            }
        }

        public string CurrentAlternateWeapon
        {
            get
            {
                return Model.CurrentAlternateWeapon;
            }
        }

        public string CurrentSecondaryWeapon
        {
            get
            {
                return Model.CurrentSecondaryWeapon;
            }
        }

        public string CurrentSkin
        {
            get
            {
                return Model.CurrentSkin;
            }
            set
            {
                // Goes to the model directly, skipping the controller; the effect is the same as
                // SetSkin.
                Model.SetSkin(value);
            }
        }

        public List<string> DefeatedBosses
        {
            get
            {
                // Returns the model's live list, so adding to it changes saved state without
                // passing through the model's copying setter.
                return Model.DefeatedBossed;
            }
        }

        public void ChangeCurrentOil(float amount)
        {
            Controller.ChangeOil(amount);
        }

        /// <summary>
        /// Restores the six part slots to the GameModeSettings.Current starting values through the
        /// controller, raising OnPlanePartChanged once per slot. Unlike SetDefaultValues, it leaves
        /// skin and money as they are.
        /// </summary>
        public void ResetSelectedPlanePartsAfterCrash()
        {

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.CHASSIS, GameModeSettings.Current.Start_Chassis);

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ENGINE, GameModeSettings.Current.Start_Engine);

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.WINGS, GameModeSettings.Current.Start_Wings);

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON, GameModeSettings.Current.Start_Primary_Weapon);

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON, GameModeSettings.Current.Start_Alternate_Weapon);

            SetPlanePart(GameStatusManagerModel.AirplaneSlotType.SECONDARY_WEAPON, GameModeSettings.Current.Start_Secondary_Weapon);
        }

        /// <summary>
        /// Only the overload based on all current oil is exposed here.
        /// </summary>
        public int GetMoneyForOilValue()
        {
            return Controller.GetMoneyForOilValue();
        }

        public void ExchangeOilToMoney()
        {
            // Converts all oil to money at once; the controller does the rounding down.
            Controller.ExchangeOilToMoney();
        }

        public void ThrowAwayOil()
        {
            Controller.ThrowAwayOil();
        }

        public void ChangeCurrentMoney(int amount)
        {
            // Negative amounts are allowed; the controller stops the total at zero.
            Controller.ChangeMoney(amount);
        }


        public void AddCollectedScrapsToInventory()
        {
            Controller.AddCollectedScrapsToInventory();
        }

        public void AddCollectedItemsToInventory()
        {
            Controller.AddCollectedItemsToInventory();
        }

        public void ThrowAwayScraps()
        {
            // Clears the whole current-run record in the model, items included.
            Controller.ThrowAwayScraps();
        }

        public void ThrowAwayItems()
        {
            Controller.ThrowAwayItems();
        }

        public void SetPlanePart(GameStatusManagerModel.AirplaneSlotType type, string id)
        {
            Controller.SetPlanePart(type, id);
        }

        public void SetSkin(string id)
        {
            Controller.SetSkin(id);
        }

        public void AddDefeatedBoss(string bossname)
        {
            // Uses default string equality, so names that differ only in case count as different
            // bosses; an exact duplicate is ignored.
            if (!Model.DefeatedBossed.Contains(bossname))
            {
                Model.DefeatedBossed.Add(bossname);
            }
        }
    }
}
