// Stand-in for Unity's Profiler (engine stand-in): memory figures of this process.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => System.GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => System.GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetTotalUnusedReservedMemoryLong() => System.Math.Max(0L, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
    }
}
