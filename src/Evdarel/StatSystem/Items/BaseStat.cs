/*
 * Plain serializable stat definition. Its public parameterless constructor satisfies the new()
 * constraint that GetStatData<T> uses to create stats.
 */
using System;

namespace Evdarel.StatSystem.Items
    {
    [Serializable]
    public class BaseStat : IStat
        {
        public BaseStat() { }
        public string ID { get; set; }

        /// <inheritdoc />
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
