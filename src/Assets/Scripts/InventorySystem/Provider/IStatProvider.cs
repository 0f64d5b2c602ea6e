/*
 * Supplies an array of stat system IStat items through GetItems.
 */
using Evdarel.StatSystem.Items;
using UnityEngine;

namespace Assets.Scripts.InventorySystem.Provider
{
    public interface IStatProvider
    {
        IStat[] GetItems();
    }
}
