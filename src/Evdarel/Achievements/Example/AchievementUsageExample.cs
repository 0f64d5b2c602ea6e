using Evdarel.Achievements.Framework;
using Evdarel.Achievements.Framework.Events;
using Evdarel.Achievements.Framework.Manager;
using Evdarel.Achievements.Framework.Manager.Factory;
using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Example
{
    public class AchievementUsageExample : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Order matters. Lock, Unlock and SetStat change only local state, and SyncWithTarget must
        /// come last to push them to the platform. The sync-complete handler is registered first so
        /// it is already in place when the sync finishes.
        /// </summary>
        public void Start()
        {
            // Create the right manager for the current platform
            IAchievementManagerFactory factory = PlatformAchievementManagerFactory.CreateManagerFactoryForCurrentPlatform();
            // Create the manager based on a CSVAchievementProvider
            IAchievementManager manager = factory.CreateManager(new CSVAchievementProvider());
            // Register Sync event
            manager.RegisterSyncComplete((sender, args) =>
            {
                // do something after your sync has completed
            });

            // get specific achievement defined in provider
            IAchievement firstAchievement = manager.GetAchievement("EXAMPLE_01");

            // if you want to simulate lock mechanism, but please be aware that there is no difference between ResetState and Lock, a "Lock" affects the whole runtime and thus acts like a reset in respect to the PlayerPrefs.
            firstAchievement.Lock();

            // unlock the achievement (gets synced after manager.SyncWithTarget() has been called)
            firstAchievement.Unlock();

            // set a stat on the achievement (updated after manager.SyncWithTarget() has been called)
            firstAchievement.SetStat(10);

            // synchronise all unsynced achievements with the platform
            manager.SyncWithTarget();
        }
    }
}
