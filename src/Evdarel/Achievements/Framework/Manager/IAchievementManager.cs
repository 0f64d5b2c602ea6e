/*
 * Manages the achievement set: it finds one by string ID, syncs with a target, and reports sync
 * completion, achievement writes and stat writes to handlers added and removed through paired
 * register and unregister calls.
 */
using System;

using Evdarel.Achievements.Framework.Events;
using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework.Manager
{
    public interface IAchievementManager
    {
        IAchievement[] Achievements { get; }

        IAchievement GetAchievement(string id);
        void SyncWithTarget();
        void RegisterSyncComplete(EventHandler<SyncCompleteArgs> handler);
        void UnregisterSyncComplete(EventHandler<SyncCompleteArgs> handler);
        void RegisterSetAchievementDone(EventHandler<SetAchievementDoneArgs> handler);
        void UnregisterSetAchievementDone(EventHandler<SetAchievementDoneArgs> handler);
        void RegisterSetStatDone(EventHandler<SetStatDoneArgs> handler);
        void UnregisterSetStatDone(EventHandler<SetStatDoneArgs> handler);
    }
}
