// Stand-in for Steamworks.NET (Steam client API), answering as an offline, signed-out user: Steam is not running.
using System;

namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized
        {
            get { return false; }
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }
    }

    public struct ScreenshotHandle
    {
        public uint m_ScreenshotHandle;

        public ScreenshotHandle(uint handle)
        {
            m_ScreenshotHandle = handle;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        // Offline no Steam event ever arrives, so the delegate is only held.
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }

    public static class SteamScreenshots
    {
        /// <summary>
        /// Returns a fixed handle and stores no screenshot, and SetLocation and TagUser always
        /// report false, while Steamworks.NET passes these calls to the Steam client.
        /// </summary>
        public static ScreenshotHandle AddScreenshotToLibrary(string filename, string thumbnailFilename, int width, int height)
        {
            return new ScreenshotHandle(0);
        }

        public static bool SetLocation(ScreenshotHandle handle, string location)
        {
            return false;
        }

        public static bool TagUser(ScreenshotHandle handle, CSteamID steamID)
        {
            return false;
        }
    }
}
