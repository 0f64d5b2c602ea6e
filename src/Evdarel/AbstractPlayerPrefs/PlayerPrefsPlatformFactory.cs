/*
 * Supplies the Unity-backed IPlayerPrefs; every call returns a new instance.
 */
namespace Evdarel.AbstractPlayerPrefs
{
    public static class PlayerPrefsPlatformFactory
    {
        public static IPlayerPrefs Create()
        {
            return new UnityPlayerPrefs();
        }
    }
}
