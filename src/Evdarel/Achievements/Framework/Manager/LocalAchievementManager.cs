/*
 * Loads every achievement the provider lists, restores its lock state and stat from PlayerPrefs,
 * and indexes it by ID. Game code changes achievements in memory. SyncWithTarget then writes back
 * only the dirty values, raising a done event for each value written and one completion event with
 * the count. Each achievement uses the prefix plus its ID as the key for its lock flag, and that
 * key plus "_STAT" for its stat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.Achievements.Framework.Events;
using Evdarel.Achievements.Framework.Provider;
using UnityEngine;

namespace Evdarel.Achievements.Framework.Manager
{
    // Keeps the achievements on this machine; the target SyncWithTarget writes to is the PlayerPrefs.
    public class LocalAchievementManager : IAchievementManager
    {
        private const string KeyPrefix = "ACHIEVEMENT_";
        private readonly Dictionary<string, LocalAchievement> byId = new Dictionary<string, LocalAchievement>();
        private event EventHandler<SyncCompleteArgs> syncComplete;
        private event EventHandler<SetAchievementDoneArgs> setAchievementDone;
        private event EventHandler<SetStatDoneArgs> setStatDone;

        public IAchievement[] Achievements { get; private set; }

        public LocalAchievementManager(IAchievementProvider provider)
        {
            foreach (AchievementDataModel data in provider.GetAchievements())
            {
                string key = KeyPrefix + data.ID;
                // A stored 1 means unlocked. A missing key reads as 0, so an achievement never
                // saved starts locked.
                bool locked = PlayerPrefs.GetInt(key, 0) == 0;
                object stat = null;
                // An achievement whose data type is neither Int nor Float gets a null stat.
                if (data.DataType == StatDataType.Int) stat = PlayerPrefs.GetInt(key + "_STAT", 0);
                else if (data.DataType == StatDataType.Float) stat = PlayerPrefs.GetFloat(key + "_STAT", 0f);
                // A duplicate ID in the provider's list replaces the earlier entry, so only the
                // last one is kept.
                byId[data.ID] = new LocalAchievement(data, locked, stat);
            }
            // The array is a snapshot taken once, with one entry per ID.
            Achievements = byId.Values.ToArray<IAchievement>();
        }

        public IAchievement GetAchievement(string id)
        {
            LocalAchievement achievement;
            // A null ID returns null here, where TryGetValue would throw.
            return id != null && byId.TryGetValue(id, out achievement) ? achievement : null;
        }

        public void SyncWithTarget()
        {
            int synced = 0;
            foreach (LocalAchievement achievement in byId.Values)
            {
                string key = KeyPrefix + achievement.ID;
                if (achievement.LockDirty)
                {
                    // The flag is cleared before the event, so a handler that changes the lock
                    // again marks the achievement dirty for the next sync.
                    achievement.LockDirty = false;
                    PlayerPrefs.SetInt(key, achievement.IsLocked ? 0 : 1);
                    synced++;
                    if (setAchievementDone != null) setAchievementDone(this, new SetAchievementDoneArgs(achievement));
                }
                if (achievement.StatDirty)
                {
                    achievement.StatDirty = false;
                    // A float stat is stored with SetFloat and any other stat with SetInt, which
                    // matches how the constructor reads each data type back.
                    if (achievement.Stat is float) PlayerPrefs.SetFloat(key + "_STAT", (float)achievement.Stat);
                    else PlayerPrefs.SetInt(key + "_STAT", Convert.ToInt32(achievement.Stat));
                    synced++;
                    if (setStatDone != null) setStatDone(this, new SetStatDoneArgs(achievement));
                }
            }
            // PlayerPrefs.Save runs only when something was written, but the completion event
            // fires even when the count is zero.
            if (synced > 0) PlayerPrefs.Save();
            if (syncComplete != null) syncComplete(this, new SyncCompleteArgs(synced));
        }

        public void RegisterSyncComplete(EventHandler<SyncCompleteArgs> handler) { syncComplete += handler; }
        public void UnregisterSyncComplete(EventHandler<SyncCompleteArgs> handler) { syncComplete -= handler; }
        public void RegisterSetAchievementDone(EventHandler<SetAchievementDoneArgs> handler) { setAchievementDone += handler; }
        public void UnregisterSetAchievementDone(EventHandler<SetAchievementDoneArgs> handler) { setAchievementDone -= handler; }
        public void RegisterSetStatDone(EventHandler<SetStatDoneArgs> handler) { setStatDone += handler; }
        public void UnregisterSetStatDone(EventHandler<SetStatDoneArgs> handler) { setStatDone -= handler; }
    }
}
