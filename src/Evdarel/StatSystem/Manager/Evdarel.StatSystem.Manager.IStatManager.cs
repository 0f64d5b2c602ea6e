/*
 * IStatManager exposes an IStatInventory and a parameterless achievement-check call.
 */
using Evdarel.StatSystem.Inventory;

namespace Evdarel.StatSystem.Manager
{
    public interface IStatManager
    {
        IStatInventory Inventory { get; }
        void CheckAchievements ();
    }
}
