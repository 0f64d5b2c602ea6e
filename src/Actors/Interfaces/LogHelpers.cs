/*
 * Writes tagged messages to the Unity console. Only the ERROR level prints, as an error with the
 * target in brackets first, such as "[UICircle] text".
 */
using System;
using UnityEngine;

namespace Actors.Interfaces
{
    public enum DebugTargets
    {
        UICircle
    }

    public enum DebugLevels
    {
        ERROR
    }

    public static class LogHelpers
    {
        // The message is built only when it is logged.
        public static void Print(Func<string> message, DebugTargets target, DebugLevels level)
        {
            if (level == DebugLevels.ERROR)
            {
                Debug.LogError("[" + target + "] " + message());
            }
        }
    }
}
