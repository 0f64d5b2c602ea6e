// Stand-in for Unity's Time: advanced by the host's frame loop with a fixed step, so runs are deterministic.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_TimeScale = 1f;
        public static float time { get; internal set; }
        public static double timeAsDouble => time;
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Unity smooths deltaTime over recent frames. Here it is simply the current frame's
        /// deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeSinceLevelLoad => time - EngineHost.LevelLoadTime;
        public static float realtimeSinceStartup { get; internal set; }
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount => frameCount;
        public static bool inFixedTimeStep { get; internal set; }
        public static int captureFramerate { get; set; }
        public static float captureDeltaTime { get; set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f) Debug.LogError("Time.timeScale is out of range."); else s_TimeScale = value; }
        }
    }
}
