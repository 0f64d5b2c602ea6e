/*
 * Shows the player's money and only those shop category panels that have something to offer. Awake
 * collects the panels and runs a first refresh. Each enable writes the money text, subscribes to
 * the shared money-changed event, and refreshes stock and visibility again; OnDisable
 * unsubscribes, so money updates reach the screen only while it is enabled. A panel limited to
 * blueprint-owned items stays hidden until at least one of its item IDs has a blueprint in the
 * inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class ShopScreen : UISubCanvas
    {
        [Header("Money")]
        public Text moneyText;

        public Transform UnusedShops;

        List<ShopCategoryPanel> categoryPanels;

        public void Awake()
        {
            SetupPanels();
        }

        public void OnEnable()
        {
            moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();

            GameStatusManagerModel.OnMoneyChanged += OnMoneyChanged;
            UpdatePanels();
        }

        /// <summary>
        /// Returns true only for a panel limited to blueprint-owned items when none of its item IDs
        /// has a blueprint in the inventory. An unlimited panel is never empty, and a limited panel
        /// with no item IDs counts as empty.
        /// </summary>
        bool isShopPanelEmpty(ShopCategoryPanel panel)
        {
            var empty = true;
            if (panel.OnlyShowBlueprintOwnedItems)
            {
                for (var i = 0; i < panel.itemIDs.Length; i++)
                {
                    if (GameView.Instance.Inventory.HasBlueprint(panel.itemIDs[i]))
                    {
                        empty = false;
                        return empty;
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

        void UpdatePanels()
        {
            // Passing true includes inactive panels, so panels hidden by an earlier refresh are
            // found again and can be shown once a blueprint is owned.
            var panels = GetComponentsInChildren<ShopCategoryPanel>(true);
            categoryPanels.Clear();
            foreach (var p in panels)
            {
                p.UpdateStock();
                if (isShopPanelEmpty(p))
                {
                    if (categoryPanels.Contains(p))
                    {
                        categoryPanels.Remove(p);
                        categoryPanels.TrimExcess();
                    }
                    p.gameObject.SetActive(false);
                }
                else
                {
                    if (!categoryPanels.Contains(p))
                        categoryPanels.Add(p);
                    p.gameObject.SetActive(true);
                }
            }
        }

        private void SetupPanels()
        {
            categoryPanels = new List<ShopCategoryPanel>();
            // Only active panels are collected here, but UpdatePanels clears and refills the list
            // from all panels, including inactive ones, so the final list holds every non-empty
            // panel either way.
            var panels = GetComponentsInChildren<ShopCategoryPanel>();
            foreach (var p in panels)
            {
                categoryPanels.Add(p);
            }
            UpdatePanels();
        }

        public void OnMoneyChanged()
        {
            // The label is reassigned only when the shown amount differs from the current one.
            var newMoneyText = "" + GameView.Instance.GameStatusManager.CurrentMoney;
            if (moneyText.text != newMoneyText)
            {
                moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            }
        }

        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
        }
        void DebugShopAlotOfBlueprints()
        {
            // Money is read before the panel calls and written back afterwards, so the balance
            // after this method equals the balance before it.
            var money = GameView.Instance.GameStatusManager.CurrentMoney;
            foreach (var p in categoryPanels)
            {
                p.DebugGetAllScrap(40);
            }
            GameView.Instance.GameStatusManager.Controller.SetCurrentMoney(money);
        }

        public void DebugShopAllYouCan()
        {
            foreach (var i in Evdarel.Items.ItemManagerView.Instance.ItemPrefabs)
            {
                var originalBP = GameView.Instance.Inventory.GetItemByID(i.GetComponent<Evdarel.Items.IItemView>().InsecureModelAccess.ID);
                // Prefabs with no matching inventory entry, and IDs containing "_ENE_", are
                // skipped. The rest are added, and everything is saved once at the end.
                if (originalBP != null && !originalBP.ID.Contains("_ENE_"))
                {
                    GameView.Instance.Inventory.AddItem(originalBP.ID, true);
                }
            }
            SaveSystem.SingletonSaveSystem.Instance.SaveAll();
        }
    }
}
