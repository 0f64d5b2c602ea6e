/*
 * Calls are dropped unless DEBUG is defined where they are made, and the body is empty, so it logs
 * nothing.
 */
using Evdarel.SaveSystem;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Evdarel.Achievements
{
    public static class DebugHelpers
    {
        [Conditional("DEBUG"), MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogMessageAchievements(string message, string additionalIdentifier = null)
        {
        }
    }
}
