/*
 * Holds one achievement's lock state and stat in memory, and reads its fixed data from an
 * AchievementDataModel. Setting IsLocked or Stat to a new value sets the matching dirty flag and
 * raises the matching change event. Setting the same value again does nothing. The manager reads
 * and clears the dirty flags when it writes to its target, so changes made between syncs live only
 * in memory.
 */
using System;
using Evdarel.Achievements.Framework.Events;
using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework
{
    // An achievement kept on this machine; changes wait for the manager's SyncWithTarget.
    public class LocalAchievement : IAchievement
    {
        private readonly AchievementDataModel data;
        private event EventHandler<StatChangeArgs> statChanged;
        private event EventHandler<LockStateChangeArgs> lockStateChanged;
        private bool isLocked;
        private object stat;

        /// <summary>
        /// Set here whenever the lock state really changes, and cleared by the manager once it has
        /// written the lock state out.
        /// </summary>
        public bool LockDirty { get; set; }
        public bool StatDirty { get; set; }

        public LocalAchievement(AchievementDataModel data, bool isLocked, object stat)
        {
            this.data = data;
            this.isLocked = isLocked;
            this.stat = stat;
        }

        public string ID { get { return data.ID; } }
        public string Name { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public StatDataType DataType { get { return data.DataType; } }
        public int MaxValue { get { return data.MaxValue; } }

        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                if (isLocked == value) return;
                isLocked = value;
                LockDirty = true;
                // Listeners run after the field and the dirty flag are already updated, so they
                // see the new state.
                if (lockStateChanged != null) lockStateChanged(this, new LockStateChangeArgs(value ? LockState.Locked : LockState.Unlocked));
            }
        }

        public object Stat
        {
            get { return stat; }
            set
            {
                // Equals compares boxed values, so an int 3 and a float 3 count as different and
                // would mark the stat dirty.
                if (Equals(stat, value)) return;
                object old = stat;
                stat = value;
                // The flag is set before the event fires, so a handler that triggers a sync will
                // find this change.
                StatDirty = true;
                if (statChanged != null) statChanged(this, new StatChangeArgs(old, value));
            }
        }

        // The stat is kept in the type the table gives; an achievement without a stat ignores it.
        public void SetStat(int value)
        {
            if (DataType == StatDataType.Int) Stat = value;
            else if (DataType == StatDataType.Float) Stat = (float)value;
        }

        public void SetStat(float value)
        {
            // The cast to int truncates toward zero, so 2.9f is stored as 2 in an Int stat.
            if (DataType == StatDataType.Float) Stat = value;
            else if (DataType == StatDataType.Int) Stat = (int)value;
        }

        public void Unlock()
        {
            IsLocked = false;
        }

        public void Lock()
        {
            IsLocked = true;
        }

        public void RegisterStat(EventHandler<StatChangeArgs> handler)
        {
            statChanged += handler;
        }

        public void RegisterLockStateChange(EventHandler<LockStateChangeArgs> handler)
        {
            lockStateChanged += handler;
        }
    }
}
