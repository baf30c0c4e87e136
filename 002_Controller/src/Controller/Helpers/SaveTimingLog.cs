using System;
using System.Collections.Generic;
using System.Diagnostics;
using Domain.Helpers;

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
        }
    }
}
