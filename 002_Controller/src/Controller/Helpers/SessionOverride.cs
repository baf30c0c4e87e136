using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// Holds a head-office connection that can take the place of the current session's, shared by
    /// the whole process.
    /// </summary>
    public static class SessionOverride
    {
        /// <summary>
        /// Starts false, so the head-office override is off until it is set.
        /// </summary>
        private static bool offlineHOFlag = false;
        private static string hoSQLServer;
        /// <summary>
        /// Session SQL settings held next to the head-office ones, so switching between the two can
        /// go both ways.
        /// </summary>
        private static SqlDTO currentSqlConfig;
        private static string hoLogin;
        private static string hoPassword;
        private static string hoDatabase;
        private static SqlDTO hoSqlConfig;

        /// <summary>
        /// True while session-only settings are in force; the saved settings stay untouched.
        /// </summary>
        public static bool IsActive;
        public static SqlDTO SqlCredentials { get { return currentSqlConfig; } set { currentSqlConfig = value; } }
        public static string Edition;
        public static string AccessDataPath;
        /// <summary>
        /// The saved settings from before the session override started.
        /// </summary>
        public static string OriginalEdition;
        public static SqlDTO OriginalSqlCredentials;
        public static string OriginalAccessDataPath;

        /// <summary>
        /// Ends the session override.
        /// </summary>
        public static void Clear()
        {
            IsActive = false;
            currentSqlConfig = null;
            Edition = null;
            AccessDataPath = null;
            OriginalEdition = null;
            OriginalSqlCredentials = null;
            OriginalAccessDataPath = null;
        }
    }
}
