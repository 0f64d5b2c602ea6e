/*
 * Creates an IAchievementManager from a given IAchievementProvider.
 */
using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework.Manager.Factory
{
    public interface IAchievementManagerFactory
    {
        IAchievementManager CreateManager(IAchievementProvider provider);
    }
}
