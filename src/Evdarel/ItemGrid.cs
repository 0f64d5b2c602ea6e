/*
 * Builds and filters the GridItem cells for the shop and workbench over the Inventory taken from
 * GameView. Setup creates the cells once through PrefabDelegate: one Item cell per visible
 * repository entry, plus Scrap and Blueprint cells when the game is in WORKBENCH state. Update
 * refreshes each cell's entry and dims unowned icons. It also hides cells that fail the category,
 * type or ownership filter, then raises OnGridUpdated and clears dirty flags. Shop and workbench
 * actions go to the Inventory; buying and selling also re-run Update.
 */
using Evdarel.Items;
using System;
using System.Collections.Generic;

namespace Evdarel
{
    public class ItemGrid
    {
        /// <summary>
        /// Creates one cell from a repository entry; the returned cell must already hold that
        /// entry, since InitWithType is called on it straight away.
        /// </summary>
        public delegate GridItem PrefabCreationDelegate(RepositoryItem ri);

        public ItemModel.ItemCategory category { get; private set; }
        public ItemModel.ItemType type { get; private set; }

        //DATA
        private Inventory inventory;
        private InventoryList allInventoryItems;
        private List<GridItem> gridItems;

        public event Action OnGridUpdated;
        /// <summary>
        /// Must be assigned before Setup or DEBUG_BUY_ALL_YOU_CAN, both of which call it for every
        /// cell they create.
        /// </summary>
        public PrefabCreationDelegate PrefabDelegate;


        //setup
        public ItemGrid()
        {
            // Read in the constructor, so GameView.Instance must exist before an ItemGrid is made;
            // both filters start at NONE, which shows everything.
            inventory = GameView.Instance.Inventory;
            category = ItemModel.ItemCategory.NONE;
            type = ItemModel.ItemType.NONE;
        }


        /// <summary>
        /// Cells are built only while gridItems is null, so repeated calls just refresh, and a call
        /// after Clear rebuilds them. Entries with hideFromPlayer get no cell. Example: two visible
        /// entries give six cells in WORKBENCH state and two cells in any other state.
        /// </summary>
        public void Setup()
        {
            if (gridItems == null)
            {
                gridItems = new List<GridItem>();
                allInventoryItems = inventory.RetrieveAllRepositoryItems();
                RepositoryItem repoItem;
                for (int i = 0; i < allInventoryItems.Count; i++)
                {
                    repoItem = allInventoryItems[i];
                    if (!repoItem.hideFromPlayer)
                    {
                        GridItem i1 = PrefabDelegate(repoItem);
                        i1.InitWithType(ItemModel.ItemType.Item);
                        gridItems.Add(i1);
                        if (GameView.Instance.CurrentState == GameModel.State.WORKBENCH)
                        {
                            GridItem i2 = PrefabDelegate(repoItem);
                            i2.InitWithType(ItemModel.ItemType.Scrap);
                            gridItems.Add(i2);

                            GridItem i3 = PrefabDelegate(repoItem);
                            i3.InitWithType(ItemModel.ItemType.Blueprint);
                            gridItems.Add(i3);
                        }
                    }
                }
            }
            // Forced, so every cell takes its entry even when that entry is not dirty.
            Update(true);
        }

        /// <summary>
        /// Drops the list but does not itself destroy the cell objects; Update must not run again
        /// until Setup has rebuilt the list.
        /// </summary>
        public void Clear()
        {
            if (gridItems != null)
            {
                gridItems.Clear();
                gridItems = null;
            }
        }

        /// <summary>
        /// Each cell re-reads its entry by ID; without forceRepoItemUpdate, only dirty entries are
        /// taken. MarkOwnedSprites runs before filtering, so cells about to be hidden are tinted as
        /// well.
        /// </summary>
        public void Update(bool forceRepoItemUpdate = false)
        {
            //filter
            bool show;
            foreach (GridItem gridItem in gridItems)
            {
                gridItem.UpdateRepoItems(inventory.GetItemByID(gridItem.ID), forceRepoItemUpdate);
                show = true;
                MarkOwnedSprites(gridItem);

                //filter by category
                if (show)
                {
                    // Only the four listed categories narrow the grid; NONE or any other value
                    // lets every category through.
                    switch (category)
                    {
                        case ItemModel.ItemCategory.Weapon:
                        case ItemModel.ItemCategory.AirshipBody:
                        case ItemModel.ItemCategory.AirshipEngine:
                        case ItemModel.ItemCategory.AirshipWings:
                            show = gridItem.ItemCategory == category;
                            break;
                        default:
                            show = true;
                            break;
                    }
                }

                //filter by type
                if (show)
                {
                    // Likewise, only Item, Blueprint and Scrap narrow by type; NONE shows all
                    // three views.
                    switch (type)
                    {
                        case ItemModel.ItemType.Item:
                        case ItemModel.ItemType.Blueprint:
                        case ItemModel.ItemType.Scrap:
                            show = gridItem.ItemType == type;
                            break;
                        default:
                            show = true;
                            break;
                    }
                }
                
                // only show what we own
                if (show)
                {
                    // Final gate: a cell is shown only when its own type is owned; in the shop an
                    // item cell with an owned blueprint is shown too.
                    show = IsOwnedByType(gridItem, gridItem.ItemType)
                        || (GameView.Instance.CurrentState == GameModel.State.SHOP
                            && gridItem.ItemType == ItemModel.ItemType.Item
                            && gridItem.HasBlueprintsOwned);
                }

                gridItem.gameObject.SetActive(show);
            }

            // Dirty flags are cleared only after listeners have run and every cell has been
            // processed.
            if (OnGridUpdated != null)
            {
                OnGridUpdated();
            }
            gridItems.ForEach(i => i.ClearDirtyState());
        }

        /// <summary>
        /// Re-runs Update only when the filter actually changes; the update is not forced, so only
        /// dirty entries are re-read.
        /// </summary>
        public void SetCategoryFilter(ItemModel.ItemCategory category)
        {
            if (this.category != category)
            {
                this.category = category;
                Update();
            }
        }

        /// <summary>
        /// Same rule as the category filter: an unchanged type causes no update.
        /// </summary>
        public void SetTypeFilter(ItemModel.ItemType type)
        {
            if (this.type != type)
            {
                this.type = type;
                Update();
            }
        }

        /// <summary>
        /// Owned cells get full opacity and the rest get alpha 0.25. In SHOP state an item cell
        /// also counts as owned when its blueprint is owned. The color is written only when the
        /// alpha differs, so repeated passes leave it alone.
        /// </summary>
        private void MarkOwnedSprites(GridItem item)
        {
            bool isOwned = false;
            switch (item.ItemType)
            {
                case ItemModel.ItemType.Item:
                    isOwned = item.NumItemsOwned > 0;
                    if (GameView.Instance.CurrentState == GameModel.State.SHOP)
                    {
                        isOwned = isOwned || item.HasBlueprintsOwned;
                    }
                    break;
                case ItemModel.ItemType.Scrap:
                    isOwned = item.NumScrapsOwned > 0;
                    break;
                case ItemModel.ItemType.Blueprint:
                    isOwned = item.HasBlueprintsOwned;
                    break;
                default:
                    break;
            }

            if (isOwned)
            {
                var iconColor = item.icon.color;
                if (iconColor.a != 1)
                {
                    item.icon.color = UnityEngine.Color.white;
                }
            }
            else
            {
                if (item.icon.color.a != 0.25f)
                {   
                    var col = UnityEngine.Color.white;
                    col.a = 0.25f;
                    item.icon.color = col;
                }                
            }            
        }

        private void MarkLockedSprites(GridItem item)
        {
            if (item.GetModel().notUsable)
            {
                item.icon.color = new UnityEngine.Color(255, 255, 255, 0.3f);
            }
        }

        /// <summary>
        /// Item and Scrap count as owned above zero, Blueprint uses its flag, and NONE is never
        /// owned.
        /// </summary>
        private bool IsOwnedByType(GridItem gi, ItemModel.ItemType type)
        {
            switch (type)
            {
                case Items.ItemModel.ItemType.Item:
                    return gi.NumItemsOwned > 0;
                case Items.ItemModel.ItemType.Scrap:
                    return gi.NumScrapsOwned > 0;
                case Items.ItemModel.ItemType.Blueprint:
                    return gi.HasBlueprintsOwned;
                case Items.ItemModel.ItemType.NONE:
                default:
                    return false;
            }
        }

        // =========================================
        // WORKBENCH METHODS
        public bool CanCraft(string id)
        {
            return inventory.CanCraft(id);
        }

        public bool CanBlueprint(string id)
        {
            return inventory.CanBlueprint(id);
        }

        // ========================================
        // SHOP METHODS
        public bool CanSell(string id, ItemModel.ItemType type)
        {
            return inventory.CanSell(id, type);
        }

        public void SellItem(GridItem gridItem, ItemModel.ItemType type)
        {
            // After the sale, an unforced Update re-reads only dirty entries and re-applies the
            // filters.
            inventory.SellItem(gridItem.ID, type);
            Update(false);
        }

        public void BuyItem(GridItem gridItem)
        {
            // Buys through the inventory, passing 1f as the second argument, then refreshes the
            // grid without forcing.
            inventory.BuyItem(gridItem.ID, 1f);
            Update(false);
        }

        // =======================================
        // WORKBENCH METHODS
        public void CraftItem(GridItem gridItem)
        {
            // Unlike buying and selling, crafting leaves the grid as it is; callers that want new
            // counts call Update.
            inventory.CraftItem(gridItem.ID);
        }

        public bool TryBlueprint(GridItem gridItem)
        {
            // Returns the inventory's result and likewise does not refresh the grid.
            var success = inventory.TryBlueprint(gridItem.ID);
            return success;
        }

        // =======================================

        public void DEBUG_BUY_ALL_YOU_CAN()
        {
            // Needs Setup to have run first. Adds cells for every repository entry that has none,
            // including hidden ones, then buys each cell's item whose owned count is zero.
            RepositoryItem rItem;
            for (int i = 0; i < allInventoryItems.Count; i++)
            {
                rItem = allInventoryItems[i];
                bool found = false;
                foreach (GridItem gridItem in gridItems)
                {
                    if (gridItem.ID == rItem.ID)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    GridItem i1 = PrefabDelegate(rItem);
                    i1.InitWithType(ItemModel.ItemType.Item);
                    gridItems.Add(i1);
                    if (GameView.Instance.CurrentState == GameModel.State.WORKBENCH)
                    {
                        GridItem i2 = PrefabDelegate(rItem);
                        i2.InitWithType(ItemModel.ItemType.Scrap);
                        gridItems.Add(i2);

                        GridItem i3 = PrefabDelegate(rItem);
                        i3.InitWithType(ItemModel.ItemType.Blueprint);
                        gridItems.Add(i3);
                    }
                }
            }

            Update();

            // The balance is saved and restored around a temporary 10000, so these purchases leave
            // the player's money as it was.
            int curMoney = GameView.Instance.GameStatusManager.CurrentMoney;
            GameView.Instance.GameStatusManager.Controller.SetCurrentMoney(10000);
            foreach (var item in gridItems)
            {
                if (item.NumItemsOwned == 0)
                {                    
                    inventory.BuyItem(item.ID, 1f);
                }
            }

            GameView.Instance.GameStatusManager.Controller.SetCurrentMoney(curMoney);
            Update();
        }
    }
}
