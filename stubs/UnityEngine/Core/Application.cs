// Stand-in for Unity's Application: platform, paths, version, quit and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, PS5 = 44, GameCoreXboxSeries = 36, GameCoreXboxOne = 37 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hugarian = Hungarian }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        internal static void RaiseLog(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// isEditor and isPlaying are fixed at false and true. In Unity they follow whether the
        /// code runs in the editor and in play mode.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => platform == RuntimePlatform.PS4 || platform == RuntimePlatform.PS5 || platform == RuntimePlatform.XboxOne || platform == RuntimePlatform.Switch;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2019.4";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier => "com." + companyName + "." + productName;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// This is always NotReachable, while Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static bool isQuitting { get; private set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static void Quit() => Quit(0);
        /// <summary>
        /// Quit only raises the quit events, saves the player prefs and logs, and the exit code
        /// reaches nothing but the log. Unity ends the player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null && !wantsToQuit()) return;
            isQuitting = true;
            EngineHost.SendToAll("OnApplicationQuit");
            quitting?.Invoke();
            // The engine writes the player prefs to disk when the application quits.
            PlayerPrefs.Save();
            Debug.Log("Application.Quit(" + exitCode + ")");
        }
        /// <summary>
        /// This only logs the address, while Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        internal static void SetFocus(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
