/*
 * Unlocks an achievement by ID through any IAchievementManager. It does nothing when
 * GetAchievement returns null for an unknown ID.
 */
namespace Evdarel.Achievements.Framework.Manager.Extensions
{
    public static class AchievementManagerExtensions
    {
        public static void UnlockAchievementIfExists(this IAchievementManager manager, string id)
        {
            IAchievement achievement = manager.GetAchievement(id);
            if (achievement != null)
            {
                achievement.Unlock();
            }
        }
    }
}
