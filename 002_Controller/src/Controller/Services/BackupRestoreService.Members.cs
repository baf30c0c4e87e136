using System;
using System.Data;
using System.Text.RegularExpressions;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// The SQL Server facts the backup and restore screens check, read through the common
    /// repository's connection to the open company.
    /// </summary>
    public partial class BackupRestoreService
    {
        private ICommonRepository commonRepository;

        public BackupRestoreService()
        {
        }

        public BackupRestoreService(ICommonRepository repository)
        {
            commonRepository = repository;
        }

        private ICommonRepository Repo => commonRepository ?? (commonRepository = ServiceRegistry.Resolve<ICommonRepository>());

        private string serverProperty(string name)
        {
            DataTable table = Repo.getDataTable("SELECT CAST(SERVERPROPERTY(@p0) AS nvarchar(128))", name);
            return table.Rows.Count == 0 || table.Rows[0][0] is DBNull ? string.Empty : Convert.ToString(table.Rows[0][0]);
        }

        /// <summary>Version of the SQL Server holding the company, e.g. "15.0.2000.5".</summary>
        public string GetInstalledSqlVersion() => serverProperty("ProductVersion");

        /// <summary>Name of the machine the SQL Server runs on.</summary>
        public string GetServerMachineName() => serverProperty("MachineName");

        /// <summary>True when this computer is the one the SQL Server runs on.</summary>
        public bool IsWorkingOnServer()
        {
            return string.Equals(GetServerMachineName(), Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The major number of a SQL Server version ("15.0.2000.5" gives 15); 0 when the text has none.
        /// </summary>
        public int GetSqlMajorVersion(string version)
        {
            Match m = Regex.Match(version ?? string.Empty, @"^\s*(\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }
    }
}
