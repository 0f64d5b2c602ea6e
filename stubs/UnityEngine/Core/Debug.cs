// Stand-in for Unity's Debug and logging: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every log call ends in Write. Write drops the message if the shared logger is disabled,
    /// prints it to the console with its type prefix and stack, then raises Application's log
    /// event.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void LogError(string tag, object message);
        void LogWarning(string tag, object message);
        void LogException(Exception exception);
    }

    public sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        /// <summary>
        /// filterLogType is never read, so every type is written, unlike Unity, whose Logger drops
        /// types past the filter.
        /// </summary>
        public void Log(LogType logType, object message) { if (logEnabled) Debug.Write(logType, message?.ToString() ?? "Null", null); }
        public void Log(object message) => Log(LogType.Log, message);
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + message);
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + message);
        public void LogException(Exception exception) => Debug.LogException(exception);
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static ILogger logger => unityLogger;
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        internal static void Write(LogType type, string message, string stack)
        {
            if (!unityLogger.logEnabled) return;
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + message + (string.IsNullOrEmpty(stack) ? "" : "\n" + stack));
            Application.RaiseLog(message, stack ?? "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.GetType().Name + ": " + exception?.Message, exception?.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message?.ToString(), null);
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) LogAssertion(string.Format(format, args)); }
        /// <summary>
        /// These do nothing in this stub, while the Unity editor draws, pauses or clears the
        /// console.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
