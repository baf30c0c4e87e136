/*
 * Runs forced, blocking, compacting full garbage collections that also compact the large object
 * heap once; ReclaimMemory then asks Windows to trim the process working set, while
 * ReclaimMemoryLight stops after the collections. Both swallow every exception, so callers never
 * see a failure.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Presentation.Helpers
{
    /// <summary>
    /// Forces reclamation of freed memory back to the OS so Task Manager reflects page closures.
    /// </summary>
    public static class MemoryCleanup
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetProcessWorkingSetSize(IntPtr proc, IntPtr min, IntPtr max);

        public static void ReclaimMemory()
        {
            try
            {
                // CompactOnce applies only to the next full blocking collection and then reverts
                // to the default, so it is set just before Collect.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;

                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
                // Objects kept alive only for finalization are freed by the second collection once
                // their finalizers have run.
                GC.WaitForPendingFinalizers();
                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);

                // Passing -1 for both minimum and maximum asks Windows to remove as many pages as
                // possible from the working set.
                SetProcessWorkingSetSize(
                    System.Diagnostics.Process.GetCurrentProcess().Handle,
                    new IntPtr(-1),
                    new IntPtr(-1));
            }
            catch
            {
                // Silently ignore — memory cleanup is best-effort
            }
        }
        public static void ReclaimMemoryLight()
        {
            try
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
                GC.WaitForPendingFinalizers();
                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
                // Intentionally skips SetProcessWorkingSetSize.
            }
            catch { }
        }

    }
}
