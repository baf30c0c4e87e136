namespace Controller.Registry
{
    /// <summary>
    /// File-based timing and connection-state logging, switched on and off through Enabled.
    /// </summary>
    public static class DeepLog
    {
        public static bool Enabled;
        private const string LOG_FOLDER = "C:\\SyteRia";
        private const string FORM_LOAD_LOG_FILE = "FormLoadTiming.log";
        /// <summary>
        /// Writes to the form-load and connection-state logs serialise on logLock.
        /// </summary>
        private static readonly object logLock;
        private static readonly string formLoadLogPath;
        private const string CONNECTION_STATE_LOG_FILE = "ConnectionState.log";
        private static readonly string connectionStateLogPath;
        private const string VCH_LISTING_LOG_FILE = "VchListingTiming.log";
        private static readonly string vchListingLogPath;
        /// <summary>
        /// The voucher listing log has a lock of its own, so writing to it does not block the other
        /// logs.
        /// </summary>
        private static readonly object vchListingLock;
    }
}
