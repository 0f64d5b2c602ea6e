/*
 * Encyclopedia entries: the base entry gives a name, a big-catch sprite and a harpooned flag that
 * is read as a property but set through SetHarpooned. Fish and whale entries add value, rarity and
 * fish name, and pickup entries add an ID and a LootType.
 */
using Evdarel.Items;
using static Evdarel.Items.Loot;
using UnityEngine;

namespace Evdarel.Data
{
	public interface IEncyclopediaEntry
    {
        string GetName();
        Sprite GetBigCatchSprite();
		bool Harpooned {get;}
        void SetHarpooned (bool harpooned);
    }

    public interface IEncyclopediaFishEntry : IEncyclopediaEntry
    {
        float GetValue();
        FishAIModel.FishRarity GetRarity();
        string GetFishName();
    }
	/// <summary>
	/// Same members as the fish entry but a separate type, so a whale entry is not an
	/// IEncyclopediaFishEntry.
	/// </summary>
	public interface IEncyclopediaWhaleEntry : IEncyclopediaEntry
    {
        float GetValue();
        FishAIModel.FishRarity GetRarity();
        string GetFishName();
    }
	public interface IEncyclopediaPickupEntry : IEncyclopediaEntry
	{
		string GetID();
		LootType GetLootType();
	}
}
