/*
 * IStatInventory is the stat store contract. It looks up, enumerates and registers IStat
 * definitions, and fetches per-stat IStatData by id or by stat. Listeners can subscribe to changes
 * on stats whose ids match a Regex.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Evdarel.StatSystem.Items;

namespace Evdarel.StatSystem.Inventory
{
    public delegate void OnStatChangeListener(IStatData data, int valueDifference);

    public interface IStatInventory
    {
        IStat GetStat(string id);
        IEnumerable<IStat> EnumerateStats();
        /// <summary>
        /// The create flag defaults to true. The generic overloads constrain T to a BaseStat type
        /// that has a parameterless constructor.
        /// </summary>
        IStatData GetStatData<T>(string id, bool create = true) where T : BaseStat, new();
        IStatData GetStatData<T>(IStat stat, bool create = true) where T : BaseStat, new();
        IStatData GetStatData(string id, bool create = true);
        IStatData GetStatData(IStat stat, bool create = true);
        void RegisterStat(IStat stat);
        void RegisterOnStatChange(Regex id, OnStatChangeListener listener);
        void UnregisterOnStatChange(Regex id, OnStatChangeListener listener);
    }
}
