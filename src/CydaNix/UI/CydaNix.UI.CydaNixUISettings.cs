/*
 * The announcer's default time, 2.5, is held as a float constant.
 */
namespace CydaNix.UI
{
    public static class CydaNixUISettings
    {
        public const float ANNOUNCER_DEFAULT_TIME = 2.5f;
    }
}
