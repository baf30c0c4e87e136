using System;
using System.IO;

namespace Controller.Caching.DashboardRefresher
{
    /// <summary>
    /// Log of the dashboard-refresher client side (login hand-off, dashboard cache reads): one time-stamped line per
    /// entry in BusyLogs\DashboardRefresherClient.log beside the program. A failure to write is ignored, as logging
    /// must never stop the dashboard.
    /// </summary>
    public static class ClientLog
    {
        private static readonly object s_lock = new object();

        public static void Info(string message) => write("INFO", message);
        public static void Warn(string message) => write("WARN", message);
        public static void Error(string message) => write("ERROR", message);

        private static void write(string level, string message)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BusyLogs");
                lock (s_lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "DashboardRefresherClient.log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
                }
            }
            catch (Exception) { }
        }
    }
}
