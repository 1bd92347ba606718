namespace ZenleRix
{
    using System;

    /// <summary>
    /// Free memory of the device as the runtime sees it.
    /// </summary>
    public static class CheckDriveSpace
    {
        /// <summary>
        /// Megabytes of memory still available: what the runtime may use minus what the system
        /// has in use.
        /// </summary>
        public static float GetFreeRam()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long freeBytes = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
            if (freeBytes < 0)
            {
                freeBytes = 0;
            }
            return freeBytes / 1024f / 1024f;
        }
    }
}
