/*
 * Item model that exposes its ItemModel.ItemCategory.
 */
using Evdarel.AbstractPlayerPrefs;
using Evdarel.Items.Crafting;
using UnityEngine;

namespace Evdarel.Items
{
    public interface IItemModel
    {
        ItemModel.ItemCategory Category { get; }
    }
}
