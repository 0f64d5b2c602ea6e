/*
 * One cell of an item grid, showing one view of a repository entry (item, scrap or blueprint) as
 * an icon plus an owned-count badge. A repository entry must be set first, through
 * SetRepositoryItem or UpdateRepoItems, because InitWithType reads the model that entry supplies.
 * After that, InitWithType picks the sprite and the badge count. Pressing the cell raises the
 * static OnItemPressed event. The grid later passes fresh entries back in through UpdateRepoItems,
 * which skips entries that are not dirty unless forced.
 */
using Evdarel.Items;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class GridItem : MonoBehaviour, IGridItem
    {
        /// <summary>
        /// Static, so one subscription hears presses from every cell; both the sender and the event
        /// argument are the pressed cell.
        /// </summary>
        public static event EventHandler<EventArgs<GridItem>> OnItemPressed;

        public Image icon;
        public GameObject batchPanel;
        public Text batchCountText;

        //meta data
        public int Row { get; private set; }
        /// <summary>
        /// Row and Column are set only through SetRowAndColumn and are passed to
        /// HelperClass.SnapGrid when the cell is selected.
        /// </summary>
        public int Column { get; private set; }

        //model data
        protected RepositoryItem repoItem;
        /// <summary>
        /// Which view of the entry this cell shows; it decides both the sprite and which count
        /// fills the badge.
        /// </summary>
        protected ItemModel.ItemType _itemType;
        protected ItemModel itemModel;

        public void SetRepositoryItem(RepositoryItem ri)
        {
            UpdateInternalRepoItem(ri);
        }

        /// <summary>
        /// Without forceUpdate, an entry that is not dirty is ignored, so the cell keeps its
        /// current model and badge.
        /// </summary>
        public void UpdateRepoItems(RepositoryItem ri, bool forceUpdate = false)
        {
            if (ri.IsDirty || forceUpdate)
            {
                UpdateInternalRepoItem(ri);
            }
        }

        /// <summary>
        /// Replaces the held entry and its model, then redraws the badge for the current _itemType.
        /// </summary>
        private void UpdateInternalRepoItem(RepositoryItem ri)
        {
            repoItem = ri;
            itemModel = repoItem.model;

            UpdateBatchCount();
        }

        /// <summary>
        /// Each of the three types picks its unknown sprite when the model is notUsable and its
        /// shop sprite otherwise; NONE leaves the sprite unchanged. Example: a Scrap cell for a
        /// usable model gets shopScrapPrefab.
        /// </summary>
        public virtual void InitWithType(ItemModel.ItemType type)
        {
            _itemType = type;

            if (type == ItemModel.ItemType.Item)
            {
                if(GetModel().notUsable)
                {
                    icon.sprite = itemModel.unknownItemPrefab;
                }                
                else
                {
                    icon.sprite = itemModel.shopPrefab;
                }
            }
            if (type == ItemModel.ItemType.Scrap)
            {
                if (GetModel().notUsable)
                {
                    icon.sprite = itemModel.unknownScrapPrefab;
                }
                else
                {
                    icon.sprite = itemModel.shopScrapPrefab;
                }
            }
            if (type == ItemModel.ItemType.Blueprint)
            {
                if (GetModel().notUsable)
                {
                    icon.sprite = itemModel.unknownBlueprintPrefab;
                }
                else
                {
                    icon.sprite = itemModel.shopBlueprintPrefab;
                }
            }

            UpdateBatchCount();
        }

        public void ButtonSelected()
        {
            //emit click event
            if (OnItemPressed != null)
            {
                OnItemPressed(this, new EventArgs<GridItem>(this));
            }
        }

        public bool IsBlueprintable()
        {
            return repoItem.IsBlueprintable;
        }
        public void EventItemSelected()
        {
            HelperClass.SnapGrid(this, Row, Column);
        }

        //metadata
        public void SetRowAndColumn(int row, int column)
        {
            Row = row;
            Column = column;
        }

        //model data
        public string ID { get { return repoItem.ID; } }
        public bool IsOwned { get { return repoItem.IsOwned; } }
        public int NumItemsOwned { get { return repoItem.NumOwned; } }
        public int NumScrapsOwned { get { return repoItem.NumScrapsOwned; } }
        public bool HasBlueprintsOwned { get { return repoItem.HasBlueprintOwned; } }

        public ItemModel.ItemType ItemType { get { return _itemType; } }
        public ItemModel.ItemCategory ItemCategory { get { return itemModel.Category; } }

        public ItemModel GetModel()
        {
            return itemModel;
        }

        /// <summary>
        /// Clears the dirty flag on the held entry; the grid does this after each pass, so later
        /// unforced updates skip it until it changes again.
        /// </summary>
        public void ClearDirtyState()
        {
            repoItem.ClearDirty();
        }

        /// <summary>
        /// Badge count by type: Item uses NumOwned, Scrap uses NumScrapsOwned, and Blueprint uses 1
        /// or 0. Example: a Scrap cell with 3 scraps shows "3".
        /// </summary>
        private void UpdateBatchCount()
        {
            int numTyp = 0;

            switch (_itemType)
            {
                case ItemModel.ItemType.Item:
                    numTyp = repoItem.NumOwned;
                    break;
                case ItemModel.ItemType.Scrap:
                    numTyp = repoItem.NumScrapsOwned;
                    break;
                case ItemModel.ItemType.Blueprint:
                    numTyp = repoItem.HasBlueprintOwned ? 1 : 0;
                    break;
                case ItemModel.ItemType.NONE:
                default:
                    numTyp = 0;
                    break;
            }

            // A count of zero or below hides the panel but leaves the previous text in place.
            if (numTyp > 0)
            {
                batchCountText.text = numTyp.ToString();
                batchPanel.SetActive(true);
            }
            else
            {
                batchPanel.SetActive(false);
            }
        }
    }
}
