/*
 * A serializable snapshot of one inventory entry for the save system, holding the counts and flags
 * that Inventory copies to and from RepositoryItem.
 */
using System;

namespace Evdarel.Items
{
    [Serializable]
    public class InventorySaveItem
    {
        /// <summary>
        /// Setters are private, so values are fixed at construction; everowned comes before
        /// seenInInventory in the parameter list.
        /// </summary>
        public InventorySaveItem(string id, int numOwned, int scrapsOwned, bool blueprintOwned, bool invented,
            bool everowned, bool seenInInventory)
        {
            ID                 = id;
            NumOwned           = numOwned;
            ScrapsOwned        = scrapsOwned;
            BlueprintOwned     = blueprintOwned;
            Invented           = invented;
            SeenInInventory    = seenInInventory;
            EverOwned = everowned;
        }

        public string ID { get; private set; }

        public int NumOwned { get; private set; }
        public int ScrapsOwned { get; private set; }
        public bool BlueprintOwned { get; private set; }

        public bool Invented { get; private set; }

        public bool EverOwned { get; private set; }

        public bool SeenInInventory { get; private set; }
    }
}
