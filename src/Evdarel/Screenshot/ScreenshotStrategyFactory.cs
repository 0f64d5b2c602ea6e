/*
 * Returns the Steam strategy when SteamManager reports it is initialized and the data-path file
 * strategy otherwise. Both builders are public and can be called directly, and supersize passes
 * through unchanged.
 */
namespace Evdarel.Screenshot
{
    public static class ScreenshotStrategyFactory
    {
        public static IScreenshotStrategy Create(int supersize)
        {
            if (Steamworks.SteamManager.Initialized)
            {
                return CreateSteamStrategy(supersize);
            }

            return CreateDataPathStrategy(supersize);
        }

        public static IScreenshotStrategy CreateSteamStrategy(int supersize)
        {
            return new SteamScreenshotStrategy(supersize);
        }

        public static IScreenshotStrategy CreateDataPathStrategy(int supersize)
        {
            return new DataPathScreenshotStrategy(supersize);
        }
    }
}
