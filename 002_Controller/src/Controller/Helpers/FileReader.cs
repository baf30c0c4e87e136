using System.IO;
using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// Reads and writes the SQL server settings file, one line of ';'-separated values:
    /// a leading tag, server, login, password, mode and security-file path.
    /// </summary>
    public static class FileReader
    {
        public const string SERVER_FILE = @"C:\SyteRia\System\Server.txt";
        private const string SERVER_FILE_TAG = "SQL";

        /// <summary>
        /// The settings in force: the session override when one is active, else the saved file.
        /// </summary>
        public static SqlDTO getSqlCredentials()
        {
            if (SessionOverride.IsActive && SessionOverride.SqlCredentials != null)
                return SessionOverride.SqlCredentials;
            return getSqlCredentialsDirect();
        }

        /// <summary>
        /// The settings saved in the file, or null when there is no file.
        /// </summary>
        public static SqlDTO getSqlCredentialsDirect()
        {
            if (!File.Exists(SERVER_FILE)) return null;
            string[] parts = File.ReadAllText(SERVER_FILE).Trim().Split(';');
            return new SqlDTO
            {
                serverName = part(parts, 1),
                sqlUserName = part(parts, 2),
                sqlPassword = part(parts, 3),
                mode = CommonFnc.Text2Int(part(parts, 4)),
                securityFilePath = part(parts, 5)
            };
        }

        public static void setSqlCredentials(SqlDTO sql)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SERVER_FILE));
            File.WriteAllText(SERVER_FILE, string.Join(";", SERVER_FILE_TAG, sql.serverName ?? "", sql.sqlUserName ?? "",
                sql.sqlPassword ?? "", sql.mode.ToString(), sql.securityFilePath ?? ""));
        }

        internal static string part(string[] parts, int index)
        {
            return index < parts.Length ? parts[index] : string.Empty;
        }
    }
}
