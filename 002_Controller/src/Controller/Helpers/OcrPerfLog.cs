/*
 * Timing sessions, each holding a stopwatch, start ticks, labelled stage durations in milliseconds
 * and an optional label, beside a shared lock, log folder and threshold.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Controller.Helpers
{
    public static class OcrPerfLog
    {
        private static readonly object syncLock = new object();
        private const string LogFolder = "C:\\BusyMagic\\BusyTimeLogs\\BusyMagicLogs";
        private const long LogThreshold = 2L;

        public sealed class Session
        {
            internal readonly Stopwatch Timer;
            internal long StartTicks;
            internal readonly List<(string Label, long Ms)> Stages;
            internal string? Label;
        }
    }
}
