/*
 * Builds one ShopItemPanel per item ID, only once, and refreshes the panels each time the category
 * is enabled. A panel is hidden when its item is unknown, or when OnlyShowBlueprintOwnedItems is
 * set and the blueprint is missing. Every other panel is set up with its item and the category
 * discount. Panels and IDs share an index, so itemIDs must not change after the panels are built.
 */
using System.Collections.Generic;
using Evdarel.Items;
using UnityEngine;

namespace Evdarel
{
    // One category of the shop: a ShopItemPanel per item ID, sold at Discount (a price factor).
    public class ShopCategoryPanel : MonoBehaviour
    {
        public string[] itemIDs = new string[0];
        public bool OnlyShowBlueprintOwnedItems;
        public float Discount = 1f;
        public ShopItemPanel itemPanelPrefab;
        public Transform itemContainer;

        private List<ShopItemPanel> panels;

        public virtual void Awake()
        {
            // UpdateStock builds the panels too, so whichever of the two runs first creates them,
            // and only once.
            if (panels == null) BuildPanels();
        }

        public void OnEnable()
        {
            UpdateStock();
        }

        private void BuildPanels()
        {
            panels = new List<ShopItemPanel>();
            for (int i = 0; i < itemIDs.Length; i++)
            {
                Transform panel = Instantiate(itemPanelPrefab.transform);
                // Panels go under itemContainer, or under this object when no container is set.
                panel.SetParent(itemContainer != null ? itemContainer : transform, false);
                var itemPanel = panel.GetComponent<ShopItemPanel>();
                // Every panel sits in row 0, with its column equal to its index.
                itemPanel.SetRowAndColumn(0, i);
                panels.Add(itemPanel);
            }
        }

        // Shows the items that the player may buy now, with their prices and counts.
        public void UpdateStock()
        {
            if (panels == null) BuildPanels();
            for (int i = 0; i < itemIDs.Length; i++)
            {
                RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemIDs[i]);
                // The blueprint check is skipped entirely when OnlyShowBlueprintOwnedItems is off.
                bool show = item != null && (!OnlyShowBlueprintOwnedItems || GameView.Instance.Inventory.HasBlueprint(itemIDs[i]));
                panels[i].gameObject.SetActive(show);
                if (show) panels[i].Setup(item, Discount);
            }
        }

        public void DebugGetAllScrap(int amount)
        {
            foreach (string id in itemIDs)
            {
                // Adds the given amount of the Scrap item type for every ID in the category, then
                // refreshes the panels so the new counts show.
                GameView.Instance.Inventory.AddOwnedItem(id, ItemModel.ItemType.Scrap, amount);
            }
            UpdateStock();
        }
    }
}
