using System;
using System.Collections.Generic;
using System.Text;

namespace Presentation.Views {
    /// <summary>
    /// Thin presentation-layer shim over <see cref="Controller.Registry.DeepLog"/>'s VchDeep* writers.
    /// </summary>
    internal static class VchListingTimingLog {
        public static string LogPath { get { return Controller.Registry.DeepLog.VchLogPath; } }

        private static readonly object _gate = new object();
        private static int _openCount = 0;                           // which Open reload this is
        private static readonly List<long> _openTimings = new List<long>(); // every completed open's TOTAL ms, for the history line

        /// <summary>
        /// Bumps the reload counter and writes a banner marking the start of a new
        /// VoucherListing.Open().
        /// </summary>
        public static int BeginOpen(string contextLabel) {
            int openNum;
            // Numbered under the lock so concurrent opens never share a number, and before the try
            // so the number is returned even when the banner write fails.
            lock (_gate) { openNum = ++_openCount; }
            try {
                var sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine("================================================================");
                sb.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + "  ====  RELOAD #" + openNum + "  " + contextLabel + "  ====");
                sb.AppendLine("================================================================");
                Controller.Registry.DeepLog.VchWriteRaw(sb.ToString());
            } catch { /* a broken log path must never break the actual voucher listing page */ }
            return openNum;
        }

        /// <summary>
        /// Adds this open's TOTAL ms to the running history and closes the banner, printing
        /// the whole history of totals up to this point.
        /// </summary>
        public static void EndOpen(int openNum, long totalMs) {
            string historySnapshot;
            // The history is snapshotted under the lock, and the log write happens outside it.
            lock (_gate) {
                _openTimings.Add(totalMs);
                var entries = new List<string>(_openTimings.Count);
                // Entries are numbered by completion order, so "#n" matches RELOAD #n only when
                // every open ends, in the order it began.
                for (int i = 0; i < _openTimings.Count; i++) entries.Add("#" + (i + 1) + "=" + _openTimings[i] + "ms");
                historySnapshot = string.Join("  |  ", entries.ToArray());
            }
            try {
                var sb = new StringBuilder();
                sb.AppendLine("----------------------------------------------------------------");
                // PadLeft(5) keeps totals up to 99999 ms aligned; longer totals widen the line
                // instead of being cut.
                sb.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + "  ====  RELOAD #" + openNum + " TOTAL = " + totalMs.ToString().PadLeft(5) + " ms  ====");
                sb.AppendLine("           history:  " + historySnapshot);
                sb.AppendLine("================================================================");
                sb.AppendLine();
                Controller.Registry.DeepLog.VchWriteRaw(sb.ToString());
            } catch { }
        }

        public static void Write(string label, long elapsedMs) {
            try {
                Controller.Registry.DeepLog.VchWriteRaw(
                    DateTime.Now.ToString("HH:mm:ss.fff") + "  " + (label ?? "").PadRight(48) + "  " + elapsedMs.ToString().PadLeft(7) + " ms" + Environment.NewLine);
            } catch { /* a broken log path must never break the actual voucher listing page */ }
        }

        /// <summary>Raw timestamped line, no duration column — for marking when an action happened rather than timing it.</summary>
        public static void WriteMarker(string label) {
            try {
                Controller.Registry.DeepLog.VchWriteRaw(DateTime.Now.ToString("HH:mm:ss.fff") + "  " + label + Environment.NewLine);
            } catch { }
        }
    }
}
