/*
 * Tests, adds and clears bits of an enum mask by boxing the value to object and unboxing it as
 * int, so T must be an int-backed enum; values of any other underlying type fail the unbox.
 */
namespace Evdarel
{
    public static class FlagsHelper
    {
        public static bool IsSet<T>(T flags, T flag) where T : struct
        {
            int flagsValue = (int)(object)flags;
            int flagValue = (int)(object)flag;
            // Any shared bit counts, so a multi-bit flag matches on partial overlap.
            return (flagsValue & flagValue) != 0;
        }

        public static void Set<T>(ref T flags, T flag) where T : struct
        {
            int flagsValue = (int)(object)flags;
            int flagValue = (int)(object)flag;
            flags = (T)(object)(flagsValue | flagValue);
        }

        public static void Unset<T>(ref T flags, T flag) where T : struct
        {
            int flagsValue = (int)(object)flags;
            int flagValue = (int)(object)flag;
            flags = (T)(object)(flagsValue & ~flagValue);
        }
    }
}
