using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Controller.Helpers
{
    /// <summary>
    /// Tracks temporary image files to delete, with paths compared without regard to case.
    /// </summary>
    public static class TempImageFileTracker
    {
        /// <summary>
        /// Concurrent dictionary used as a set; the byte value is unused.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte> pending =
            new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// A plain HashSet is not thread safe, so access to it needs outside locking.
        /// </summary>
        private static readonly HashSet<string> startupRemoved =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Deletes every tracked file that still exists; a file that cannot be deleted (still
        /// open) stays tracked for the next call.
        /// </summary>
        public static void deleteAll()
        {
            foreach (string path in pending.Keys)
            {
                try
                {
                    if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                    pending.TryRemove(path, out byte unused);
                    lock (startupRemoved)
                    {
                        startupRemoved.Add(path);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
