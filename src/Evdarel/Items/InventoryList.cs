/*
 * A list of RepositoryItem with filters that each return a new InventoryList of the same item
 * objects in source order. Filtering leaves the original list unchanged, while edits to filtered
 * entries reach the inventory.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.Items
{
    public class InventoryList : List<RepositoryItem>
    {
        public InventoryList FilterByCategory(ItemModel.ItemCategory category)
        {
            var filteredResult = this.Where(i => i.model.Category == category);

            var newList = new InventoryList();

            foreach (RepositoryItem repositoryItem in filteredResult)
            {
                newList.Add(repositoryItem);
            }

            return newList;
        }

        /// <summary>
        /// The parameterless form passes NONE, which keeps items owned in any form: a copy, a scrap
        /// or a blueprint.
        /// </summary>
        public InventoryList FilterByOwned()
        {
            return FilterByOwned(ItemModel.ItemType.NONE);
        }

        public InventoryList FilterByOwned(ItemModel.ItemType itemType)
        {
            IEnumerable<RepositoryItem> filteredResult;

            switch (itemType)
            {
                case ItemModel.ItemType.Item:
                    filteredResult = this.Where(i => i.NumOwned > 0);
                    break;

                case ItemModel.ItemType.Scrap:
                    filteredResult = this.Where(i => i.NumScrapsOwned > 0);
                    break;

                case ItemModel.ItemType.Blueprint:
                    filteredResult = this.Where(i => i.HasBlueprintOwned);
                    break;

                // NONE and any unlisted type fall back to RepositoryItem.IsOwned.
                case ItemModel.ItemType.NONE:
                default:
                    filteredResult = this.Where(i => i.IsOwned);
                    break;
            }

            var newList = new InventoryList();

            foreach (RepositoryItem repositoryItem in filteredResult)
            {
                newList.Add(repositoryItem);
            }

            return newList;
        }
    }
}
