/*
 * Appends diagnostic text to log files in a fixed folder, but only while Enabled is set. Write
 * time-stamps each message into the form-load log, and VchWriteRaw appends text unchanged to the
 * voucher listing log, whose path VchLogPath exposes. Each log has its own lock, so writers of one
 * log never wait on the other. Every write creates the folder first and swallows any failure, so a
 * logging call does not throw.
 */
using System;
using System.IO;

namespace Controller.Registry
{
    public static class DeepLog
    {
        public static bool Enabled;
        private const string LOG_FOLDER = "C:\\SyteRia";
        private const string FORM_LOAD_LOG_FILE = "FormLoadTiming.log";
        private static readonly object logLock = new object();
        private static readonly string formLoadLogPath = Path.Combine(LOG_FOLDER, FORM_LOAD_LOG_FILE);
        private const string CONNECTION_STATE_LOG_FILE = "ConnectionState.log";
        private static readonly string connectionStateLogPath = Path.Combine(LOG_FOLDER, CONNECTION_STATE_LOG_FILE);
        private const string VCH_LISTING_LOG_FILE = "VchListingTiming.log";
        private static readonly string vchListingLogPath = Path.Combine(LOG_FOLDER, VCH_LISTING_LOG_FILE);
        private static readonly object vchListingLock = new object();

        public static string VchLogPath { get { return vchListingLogPath; } }

        /// <summary>
        /// Appends one time-stamped line to the form-load log when logging is enabled.
        /// </summary>
        public static void Write(string message)
        {
            if (!Enabled) return;
            lock (logLock)
            {
                try
                {
                    Directory.CreateDirectory(LOG_FOLDER);
                    // Two spaces separate the millisecond time stamp from the message, and a
                    // newline ends each entry.
                    File.AppendAllText(formLoadLogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + message + Environment.NewLine);
                }
                catch { }
            }
        }

        /// <summary>
        /// Appends the text as given to the voucher listing log when logging is enabled.
        /// </summary>
        public static void VchWriteRaw(string text)
        {
            if (!Enabled) return;
            lock (vchListingLock)
            {
                try
                {
                    Directory.CreateDirectory(LOG_FOLDER);
                    // No time stamp or newline is added; the caller supplies its own line breaks.
                    File.AppendAllText(vchListingLogPath, text);
                }
                catch { }
            }
        }
    }
}
