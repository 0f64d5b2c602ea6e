/*
 * Achievement contract with lock and unlock controls, registration of stat-change and lock-change
 * handlers, ID, name and description strings, a maximum value and an untyped stat, plus
 * StatDataType with fixed values.
 */
using System;

using Evdarel.Achievements.Framework.Provider;
using Evdarel.Achievements.Framework.Events;

namespace Evdarel.Achievements.Framework
{
    public interface IAchievement
    {
        // Methoden
        void SetStat(int value);
        void SetStat(float value);
        void Unlock();
        void Lock();

        // Events
        void RegisterStat(EventHandler<StatChangeArgs> handler);
        void RegisterLockStateChange(EventHandler<LockStateChangeArgs> handler);

        // Propertys
        string ID { get; }
        string Name { get; }
        string Description { get; }

        StatDataType DataType { get; }
        int MaxValue { get; }

        bool IsLocked { get; set; }
        /// <summary>
        /// Stat is untyped; DataType names int or float, matching the two SetStat overloads.
        /// </summary>
        object Stat { get; set; }
    }

    public enum StatDataType
    {
        None = 0,
        Int = 1,
        Float = 2,
    }

}
