/*
 * Keeps the player's stat definitions and stat data and takes part in the save system. The
 * constructor registers it as a Player saveable, and disposing unregisters it. Before a load or
 * after a delete, the change handlers are torn down and both dictionaries are cleared. After a
 * load, the handlers are set up again. The two Save properties convert the interface-typed
 * dictionaries to and from concrete base types for storage.
 */
using JetBrains.Annotations;

namespace Evdarel.StatSystem.Inventory
{
    using System.Collections.Generic;
    using System.Linq;
    using Evdarel.SaveSystem;
    using Evdarel.SaveSystem.Attributes;
    using Evdarel.StatSystem.Items;

    public class AirheartStatInventory : StatInventory, ISaveable
    {
        public AirheartStatInventory()
        {
            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SaveTypes.Player, this);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                SingletonSaveSystem.Instance.Registrar.UnregisterSaveable(SaveTypes.Player, this); 
            }
        }

        public string UniqueIdentifier
        {
            // The identifier is always the class name, so assignments through the setter are
            // ignored.
            get { return GetType().Name; }
            set { }
        }

        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            // Migration passes data through unchanged for every version.
            return data;
        }

        [AfterDelete]
        [BeforeLoad]
        private void ResetStats()
        {
            TearDownOnChangeHandlers();

            Items.Clear();
            Data.Clear();
        }

        [AfterLoad]
        private void AfterLoad()
        {
            EnsureOnChangeHandlers();
        }

        [Save]
        [UsedImplicitly]
        private Dictionary<string, BaseStat> SaveSystem_Items
        {
            get { return Items.ToDictionary(kvp => kvp.Key, kvp => kvp.Value as BaseStat); }
            // The conversion uses "as", so an entry whose value is not of the target type is kept
            // with a null value.
            set { Items = value.ToDictionary(kvp => kvp.Key, kvp => kvp.Value as IStat); }
        }

        [Save]
        [UsedImplicitly]
        private Dictionary<string, BaseStatData> SaveSystem_Data
        {
            get { return Data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value as BaseStatData); }
            set { Data = value.ToDictionary(kvp => kvp.Key, kvp => kvp.Value as IStatData); }
        }
    }
}
