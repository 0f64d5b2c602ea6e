/*
 * Event payloads that the achievement code hands to its listeners: how many values a sync wrote,
 * the achievement whose lock or stat was written, the old and new stat value, and a new lock
 * state. Every field is readonly and is set once in its constructor.
 */
using System;

namespace Evdarel.Achievements.Framework.Events
{
    public class SyncCompleteArgs : EventArgs
    {
        public readonly int SyncedCount;
        public SyncCompleteArgs(int syncedCount) { SyncedCount = syncedCount; }
    }

    public class SetAchievementDoneArgs : EventArgs
    {
        public readonly IAchievement Achievement;
        public SetAchievementDoneArgs(IAchievement achievement) { Achievement = achievement; }
    }

    public class SetStatDoneArgs : EventArgs
    {
        public readonly IAchievement Achievement;
        public SetStatDoneArgs(IAchievement achievement) { Achievement = achievement; }
    }

    public class StatChangeArgs : EventArgs
    {
        /// <summary>
        /// Stats are boxed objects, so listeners must cast them to int or float to match the
        /// achievement's data type.
        /// </summary>
        public readonly object OldValue;
        public readonly object NewValue;
        public StatChangeArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
    }

    public class LockStateChangeArgs : EventArgs
    {
        public readonly LockState State;
        public LockStateChangeArgs(LockState state) { State = state; }
    }
}
