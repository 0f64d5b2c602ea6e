/*
 * Gunsmith shop screen: while enabled, it shows the player's current money and keeps it current
 * through the static GameStatusManagerModel.OnMoneyChanged event. Its back button returns to the
 * LEVEL state. The handler is added in OnEnable and removed in OnDisable, so a disabled screen
 * stops receiving money updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class GunsmithShopScreen : MonoBehaviour
    {
        [Header("Money")]
        public Text moneyText;

        [Header("Controller Input")]
        public float inputInterval = 0.2f;

        private List<ShopCategoryPanel> categoryPanels;
        private float lastInput;

        public void OnEnable()
        {
            moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            GameStatusManagerModel.OnMoneyChanged += OnMoneyChanged;
        }

        /// <summary>
        /// A panel is empty only when it shows just blueprint-owned items and the inventory has a
        /// blueprint for none of its itemIDs. A panel without that filter is never empty.
        /// </summary>
        private bool isShopPanelEmpty(ShopCategoryPanel panel)
        {
            bool empty = true;
            if (panel.OnlyShowBlueprintOwnedItems)
            {
                for (int i = 0; i < panel.itemIDs.Length; ++i)
                {
                    if (GameView.Instance.Inventory.HasBlueprint(panel.itemIDs[i]))
                    {
                        empty = false;
                        break;
                    }
                }
            }
            else
            {
                empty = false;
            }
            return empty;
        }
        
        public void OnDisable()
        {
            GameStatusManagerModel.OnMoneyChanged -= OnMoneyChanged;
        }

        public void OnMoneyChanged()
        {
            string curMoney = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            if (moneyText.text != curMoney)
            {
                moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            }
        }

        private void DeactivateButton(GameObject buttonToDeactivate)
        {
            buttonToDeactivate.SetActive(false);
        }

        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.LEVEL);
        }
    }
}
