/*
 * Abstract base for stat managers that owns an inventory, creating a new StatInventory when none
 * is passed. Subclasses decide how CheckAchievements uses it.
 */
using Evdarel.StatSystem.Inventory;

namespace Evdarel.StatSystem.Manager
    {
    public abstract class BaseStatManager : IStatManager
        {
          
        protected BaseStatManager(IStatInventory inventory = null)
        {
            Inventory = inventory ?? new StatInventory();
        }
          
        public abstract void CheckAchievements();
          
        public IStatInventory Inventory { get; private set; }
    }
}
