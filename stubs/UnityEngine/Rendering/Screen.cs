// Stand-in for Unity's Screen, Resolution, QualitySettings and SystemInfo (engine stand-in).
// The host sets the screen size through Screen.SetResolution (default 1920x1080).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Screen
    {
        static readonly Resolution[] s_Modes =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static Resolution[] resolutions => (Resolution[])s_Modes.Clone();
        public static Resolution currentResolution => s_Modes[s_Modes.Length - 1];

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once here; Unity applies the switch only when the current frame
            // ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        /// <summary>
        /// Does nothing here; Unity replaces the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        static int s_Level = 5;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount = 1;

        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static int graphicsShaderLevel => 0;
    }
}
