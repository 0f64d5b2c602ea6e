/*
 * Counts how often a stat was collected, and reports each change with its signed amount to
 * OnChange subscribers.
 */
using System;

namespace Evdarel.StatSystem.Items
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("ID: {ID} Collected: {Collected}")]
    public class BaseStatData : IStatData
    {
        /// <summary>
        /// Marked NonSerialized, so subscriptions are not serialized and must be added again, which
        /// StatInventory.EnsureOnChangeHandlers does.
        /// </summary>
        [NonSerialized]
        private OnStatDataChange _onChange;
        
        public event OnStatDataChange OnChange
            {
            add => _onChange += value;
            remove => _onChange -= value;
            }
            
        public BaseStatData(string id) {
            this.ID = id;
            this.Collected = 0;
            }

        public string ID { get; set; }
        public int Collected { get; set; }

        
        public void Increment(int amount = 1)
        {
            Collected += amount;
            _onChange?.Invoke(this, amount);
        }

        /// <summary>
        /// Reports the negated amount: Decrement(2) lowers Collected by 2 and passes -2. There is
        /// no lower bound, so Collected can go negative.
        /// </summary>
        public void Decrement(int amount = 1)
        {
            Collected -= amount;
            _onChange?.Invoke(this, -amount);
        }
        
    }
}
