/*
 * Formats save-system log lines as "[issuer] [local time] [identifier] Type.Method message" and
 * writes them with Unity's Debug.Log. Both methods are Conditional on DEBUG.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Evdarel.SaveSystem
{
    public static class DebugHelpers
    {
        [Conditional("DEBUG"), MethodImpl(MethodImplOptions.NoInlining)]
        private static void LogMessage(string issuerName, string message, string additionalIdentifier = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            sb.Append(issuerName);
            sb.Append("] ");
            sb.Append("[");
            sb.Append(System.DateTime.Now);
            sb.Append("] ");
            if (additionalIdentifier != null)
            {
                sb.Append("[");
                sb.Append(additionalIdentifier);
                sb.Append("] ");
            }

            // Frame 0 is LogMessage and frame 1 its caller, so frame 2 is the method that called
            // the caller. NoInlining keeps these frames from merging.
            MethodBase invokingMethod = new StackFrame(2).GetMethod();
            sb.Append(invokingMethod.DeclaringType.Name);
            sb.Append(".");
            sb.Append(invokingMethod.Name);
            sb.Append(" ");
            sb.Append(message);

            UnityEngine.Debug.Log(sb);

        }

        [Conditional("DEBUG"), MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogMessageSaveSystem(string message, string additionalIdentifier = null)
        {
        }
    }
}
