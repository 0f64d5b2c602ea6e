/*
 * Pairs an item ID with a Checked flag that stays false until it is set.
 */
using System;

namespace Evdarel.Items.Crafting
{
    public class CraftCompareHelper
    {
        public string ItemID;
        public bool  Checked;
        public CraftCompareHelper(String id)
        {
            this.ItemID = id;
        }
    }
}
