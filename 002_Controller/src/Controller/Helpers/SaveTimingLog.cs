using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Controller.Helpers
{
    public static partial class SaveTimingLog
    {
        private static readonly object syncLock = new object();
        /// <summary>
        /// Each thread keeps its own stage list, label and stopwatch, so parallel saves never mix
        /// timings.
        /// </summary>
        [ThreadStatic]
        private static List<KeyValuePair<string, double>> stages;
        [ThreadStatic]
        private static string currentLabel;
        [ThreadStatic]
        private static Stopwatch currentWatch;
        /// <summary>
        /// Nested stages are kept apart from the top-level stages of the same thread.
        /// </summary>
        [ThreadStatic]
        private static List<KeyValuePair<string, double>> nestedStages;
        [ThreadStatic]
        private static double elapsedMs;

        private sealed partial class TimingScope : IDisposable
        {
            private readonly string label;
            private readonly Stopwatch sw;
            private readonly bool nested;

            public TimingScope(string label, bool nested)
            {
                this.label = label;
                this.nested = nested;
                sw = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                sw.Stop();
                var entry = new KeyValuePair<string, double>(label, sw.Elapsed.TotalMilliseconds);
                if (nested)
                    (nestedStages ?? (nestedStages = new List<KeyValuePair<string, double>>())).Add(entry);
                else
                    (stages ?? (stages = new List<KeyValuePair<string, double>>())).Add(entry);
            }
        }

        /// <summary>
        /// The phases of the last save this process flushed, with its total time in ms.
        /// </summary>
        private static List<KeyValuePair<string, double>> lastFlushed = new List<KeyValuePair<string, double>>();
        private static double lastFlushedMs;

        /// <summary>
        /// Starts timing a save on this thread.
        /// </summary>
        public static void Begin(string label)
        {
            currentLabel = label;
            stages = new List<KeyValuePair<string, double>>();
            nestedStages = new List<KeyValuePair<string, double>>();
            currentWatch = Stopwatch.StartNew();
            elapsedMs = 0;
        }

        /// <summary>
        /// Times one phase of the save until the returned scope is disposed; nested phases are kept
        /// apart from the top-level ones.
        /// </summary>
        public static IDisposable Stage(string label, bool nested = false)
        {
            return new TimingScope(label, nested);
        }

        /// <summary>
        /// Ends the save on this thread and keeps its top-level phases as the last flushed ones.
        /// </summary>
        public static void Flush()
        {
            elapsedMs = currentWatch?.Elapsed.TotalMilliseconds ?? 0;
            lock (syncLock)
            {
                lastFlushed = new List<KeyValuePair<string, double>>(stages ?? new List<KeyValuePair<string, double>>());
                lastFlushedMs = elapsedMs;
            }
            stages = null;
            nestedStages = null;
            currentWatch = null;
        }

        public static List<KeyValuePair<string, double>> GetLastFlushedPhases(out double totalMs)
        {
            lock (syncLock)
            {
                totalMs = lastFlushedMs;
                return new List<KeyValuePair<string, double>>(lastFlushed);
            }
        }
    }
}
