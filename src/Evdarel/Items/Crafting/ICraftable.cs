/*
 * Craftable item: ID, display name, icon, integer rarity, MaterialGroup category and lowest sky
 * layer, plus a call that loads its data.
 */
using Evdarel.AbstractPlayerPrefs;
using UnityEngine;
using Evdarel.Localization;

namespace Evdarel.Items.Crafting
{
    public interface ICraftable
    {
        string ItemID { get; }
        string DisplayName { get; }
        Sprite ItemIcon { get; }
        int Rarity { get; }
        MaterialGroup Category { get; }
        int LowestSkyLayer { get; }
		void SetUpDataFromGoogle();
    }
}
