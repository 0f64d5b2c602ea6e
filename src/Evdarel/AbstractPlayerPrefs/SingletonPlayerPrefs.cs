/*
 * Creates the platform's IPlayerPrefs through PlayerPrefsPlatformFactory on first access and
 * returns that instance afterwards.
 */
namespace Evdarel.AbstractPlayerPrefs
{
    public static class SingletonPlayerPrefs
    {
        static IPlayerPrefs _instance = null;
        public static IPlayerPrefs Instance
        {
            get
            {
                return _instance ??= PlayerPrefsPlatformFactory.Create();
            }
        }
    }
}
