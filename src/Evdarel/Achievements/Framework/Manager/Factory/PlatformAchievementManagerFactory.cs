using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework.Manager.Factory
{
    // No platform service is signed in here, so every platform keeps its achievements on this machine.
    public class PlatformAchievementManagerFactory : IAchievementManagerFactory
    {
        public static IAchievementManagerFactory CreateManagerFactoryForCurrentPlatform()
        {
            return new PlatformAchievementManagerFactory();
        }

        public IAchievementManager CreateManager(IAchievementProvider provider)
        {
            return new LocalAchievementManager(provider);
        }
    }
}
