/*
 * Hands out the achievement manager factory for the platform the game runs on by passing the call
 * straight to PlatformAchievementManagerFactory.CreateManagerFactoryForCurrentPlatform.
 */
using Evdarel.Achievements.Framework.Manager.Factory;

namespace Evdarel.Achievements.Framework
{
    public static class AirheartPlatformAchievementManagerFactory
    {
        /// <summary>
        /// Creates the Manager Factory.
        /// </summary>
        /// <returns>The Manager Factory.</returns>
        public static IAchievementManagerFactory CreateManagerFactoryForCurrentPlatform()
        {
            return PlatformAchievementManagerFactory.CreateManagerFactoryForCurrentPlatform();
        }
    }
}
