using System;
using System.IO;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Minimal file logger used to diagnose the Bar Code Designer print flow.
    /// Entries are appended to a plain text file in the temp folder.
    /// </summary>
    public static class BCDesignerDebug
    {
        /// <summary>
        /// The log lives in the per-user temp folder and is never rotated or truncated, so it grows
        /// until something outside this class deletes it.
        /// </summary>
        private static readonly string LogPath = Path.Combine(Path.GetTempPath(), "bc_designer_debug.log");
        private static readonly object Lock = new object();

        public static void log(string message)
        {
            try
            {
                lock (Lock)
                {
                    // The lock serialises appends from concurrent callers in this process;
                    // AppendAllText opens, writes and closes the file on each call.
                    File.AppendAllText(LogPath, $"[{DateTime.Now:HH:mm:ss.fff}] {message}{Environment.NewLine}");
                }
            }
            catch
            {
                // logging must never interfere with printing
            }
        }

        /// <summary>
        /// Exposes the path so callers can show or open the log without rebuilding it.
        /// </summary>
        public static string LogFile => LogPath;
    }
}
