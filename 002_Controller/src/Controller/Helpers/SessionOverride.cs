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
    }
}
