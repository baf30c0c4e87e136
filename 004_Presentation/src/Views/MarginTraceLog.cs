using System;
using System.IO;

namespace Presentation.Views
{
    /// <summary>
    /// Append-only diagnostic log, written to C:\SyteRia\MarginTrace.log.
    /// Write failures are swallowed.
    /// </summary>
    internal static class MarginTraceLog
    {
        private const string LOG_DIR = @"C:\SyteRia";
        private const string LOG_FILE = "MarginTrace.log";

        private static readonly object _gate = new object();
        /// <summary>
        /// Fixed absolute path, shared by every caller in the process.
        /// </summary>
        private static readonly string _path = Path.Combine(LOG_DIR, LOG_FILE);

        static MarginTraceLog()
        {
            try
            {
                // An existing directory is a no-op. If creation fails, every later write fails and
                // is swallowed.
                Directory.CreateDirectory(LOG_DIR);
            }
            catch
            {
                // logging stays best-effort
            }
        }

        public static string LogPath { get { return _path; } }

        /// <summary>Append a one-line entry.  Safe to call from any thread / handler.</summary>
        public static void Write(string message)
        {
            try
            {
                // Time of day only, no date, e.g. "14:03:07.125  Measure start", so entries from
                // different days can't be told apart.
                string line = DateTime.Now.ToString("HH:mm:ss.fff") + "  " + message + Environment.NewLine;
                // Serialises appends between threads of this process; each call opens and closes
                // the file.
                lock (_gate)
                { File.AppendAllText(_path, line); }
            }
            catch
            {
                // never let the diagnostics themselves break the caller
            }
        }

        /// <summary>Convenience for entering a section.</summary>
        public static void Banner(string what)
        {
            // Banner("Arrange") writes "================ Arrange ================".
            Write("================ " + what + " ================");
        }
    }
    /// <summary>
    /// Append-only diagnostic log of form-open timings, written to
    /// C:\SyteRia\FormLoadTiming.log.  Each open is bracketed by BeginOpen /
    /// EndOpen; EndOpen adds a history line with the total of every open this
    /// session.  Write failures are swallowed.
    /// </summary>
    internal static class FormLoadTimingLog
    {
        private const string LOG_DIR = @"C:\SyteRia";
        private const string LOG_FILE = "FormLoadTiming.log";

        private static readonly object _gate = new object();
        private static readonly string _path = Path.Combine(LOG_DIR, LOG_FILE);

        // Persists across forms, cleared only when the app restarts.
        private static int _openCount = 0;
        /// <summary>
        /// Gains one entry per EndOpen and is never trimmed, so each history line grows through the
        /// session.
        /// </summary>
        private static readonly System.Collections.Generic.List<long> _openTimings
            = new System.Collections.Generic.List<long>();

        static FormLoadTimingLog()
        {
            try
            {
                Directory.CreateDirectory(LOG_DIR);
            }
            catch
            {
                // logging stays best-effort
            }
        }

        public static string LogPath { get { return _path; } }

        // ---- form-open bracket ------------------------------------------------

        /// <summary>
        /// Logs the opening banner, bumps the session open counter and returns
        /// the open number.
        /// </summary>
        public static int BeginOpen(string contextLabel)
        {
            int n;
            lock (_gate)
            {
                // Incremented under the lock so concurrent opens get distinct numbers.
                n = ++_openCount;
            }

            try
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine();
                sb.AppendLine("================================================================");
                sb.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + "  ====  OPEN #" + n + "  "
                              + contextLabel + "  ====");
                sb.AppendLine("================================================================");
                lock (_gate)
                {
                    File.AppendAllText(_path, sb.ToString());
                }
            }
            catch { }

            // Returned even when the banner write fails, so the caller can still pair it with
            // EndOpen.
            return n;
        }

        /// <summary>
        /// Logs the per-open total plus a history line covering every open this
        /// session — #1=..., #2=..., and so on.
        /// </summary>
        public static void EndOpen(int openNum, long totalMs)
        {
            string history;
            lock (_gate)
            {
                // History numbers follow the order of EndOpen calls, not openNum. An open that
                // ends out of order, or never ends, shifts the #k labels away from OPEN #k.
                _openTimings.Add(totalMs);
                var parts = new System.Collections.Generic.List<string>(_openTimings.Count);
                for (int i = 0; i < _openTimings.Count; i++)
                {
                    parts.Add("#" + (i + 1) + "=" + _openTimings[i] + "ms");
                }
                // Two opens of 842 and 310 ms give "#1=842ms  |  #2=310ms".
                history = string.Join("  |  ", parts);
            }

            try
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("----------------------------------------------------------------");
                sb.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + "  ====  OPEN #" + openNum
                              + " TOTAL = " + totalMs.ToString().PadLeft(5) + " ms  ====");
                sb.AppendLine("           history:  " + history);
                sb.AppendLine("================================================================");
                sb.AppendLine();
                lock (_gate)
                {
                    File.AppendAllText(_path, sb.ToString());
                }
            }
            catch { }
        }

        // ---- step lines -------------------------------------------------------

        /// <summary>Append one labelled per-step timing line.</summary>
        public static void Write(string label, long elapsedMs)
        {
            try
            {
                // A null label prints as empty. Labels over 42 characters are not cut and push the
                // ms column right.
                string line = DateTime.Now.ToString("HH:mm:ss.fff") + "  "
                            + (label ?? "").PadRight(42) + "  "
                            + elapsedMs.ToString().PadLeft(7) + " ms" + Environment.NewLine;
                lock (_gate)
                {
                    File.AppendAllText(_path, line);
                }
            }
            catch { }
        }

        /// <summary>Free-form marker line.</summary>
        public static void WriteMarker(string label)
        {
            try
            {
                string line = DateTime.Now.ToString("HH:mm:ss.fff") + "  " + label + Environment.NewLine;
                lock (_gate)
                {
                    File.AppendAllText(_path, line);
                }
            }
            catch { }
        }
    }
}
