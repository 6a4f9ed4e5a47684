// Stand-in for UnityEngine.QualitySettings (values kept) and UnityEngine.Profiling.Profiler (the memory figures are
// the process's own, as .NET gives them; there is no graphics driver).
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetAllocatedMemoryForGraphicsDriver() => 0L;
        public static long GetMonoHeapSizeLong() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetTotalAllocatedMemoryLong() => Environment.WorkingSet;

        /// <summary>A texture's pixel bytes (4 a pixel); other objects hold no engine memory here.</summary>
        public static long GetRuntimeMemorySizeLong(Object o) => o is Texture t ? 4L * t.width * t.height : 0L;
    }
}
