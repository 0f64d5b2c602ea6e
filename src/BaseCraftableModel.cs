/*
 * Wraps a craftable item's ID and name as an ItemModel in the Craftable category, giving
 * encyclopedia lookups its name, ID, full-item loot type and big-catch sprite.
 */
using Evdarel.Data;
using Evdarel.Items;
using static Evdarel.Items.Loot;
using UnityEngine;

public class BaseCraftableModel : ItemModel, IEncyclopediaPickupEntry
{
    public BaseCraftableModel(string id, string _name)
    {
        ID = id;
        name = _name;
        Category = ItemCategory.Craftable;
    }

	public string GetName()
	{
		return name;
	}

	public string GetID()
	{
		return ID;
	}

    public LootType GetLootType()
    {
        return LootType.ITEM_FULLITEM;
    }

    public Sprite GetBigCatchSprite()
    {
        return this.BigCatchSprite;
    }
}
