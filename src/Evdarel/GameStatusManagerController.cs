/*
 * Forwards status changes to the model, clamping oil and money so neither is passed on below zero,
 * and converts oil to money at PlayerSettings.Oil_Money_Exchange_Rate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class GameStatusManagerController : BaseController<GameStatusManagerModel>
    {

        public void SetPlanePart(GameStatusManagerModel.AirplaneSlotType type, string id)
        {
            Model.SetPlanePart(type, id);
        }

        public void SetSkin(string id)
        {
            Model.SetSkin(id);
        }

        public void ChangeOil(float amount)
        {
            // Example: with 5 oil, an amount of -8 gives Max(0, -3), so oil becomes 0 rather than
            // negative.
            Model.SetCurrentOil(Mathf.Max(0, Model.CurrentOil + amount));
        }

        public void SetCurrentOil(float newValue)
        {
            Model.SetCurrentOil(Mathf.Max(0, newValue));
        }

        public int GetMoneyForOilValue()
        {
            // Rounds down: 3.3 oil at a rate of 2 gives floor(6.6) = 6.
            return (int)Mathf.Floor(Model.CurrentOil * PlayerSettings.Oil_Money_Exchange_Rate);
        }

        public int GetMoneyForOilValue(float oilToChange)
        {
            return (int)Mathf.Floor(oilToChange * PlayerSettings.Oil_Money_Exchange_Rate);
        }

        public void ExchangeOilToMoney()
        {
            // Money must be computed before oil is zeroed, since GetMoneyForOilValue reads the
            // current oil.
            int newMoney = GetMoneyForOilValue();
            SetCurrentOil(0);
            ChangeMoney(newMoney);
        }

        public void ThrowAwayOil()
        {
            SetCurrentOil(0);
        }

        public void ThrowAwayScraps()
        {
            Model.ThrowAwayScraps();
        }

        public void ThrowAwayItems()
        {
            Model.ThrowAwayItems();
        }

        public void ChangeMoney(int amount)
        {
            Model.SetCurrentMoney(Mathf.Max(0, Model.CurrentMoney + amount));
        }

        public void SetCurrentMoney(int newValue)
        {
            Model.SetCurrentMoney(Mathf.Max(0, newValue));
        }

        public void SetDefeatedBosses(List<string> bosses)
        {
            // The model setter copies the list, so later changes to bosses do not reach the model.
            Model.DefeatedBossed = bosses;
        }

        public void AddCollectedScrapsToInventory()
        {
            Model.AddCollectedScrapsToInventory();
        }

        public void AddCollectedItemsToInventory()
        {
            Model.AddCollectedItemToInventory();
        }
    }
}
