using System;
using System.Data;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>The backup screen's SQL Server backup of the company and year it chose.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class SqlServerBackupTests
    {
        [Fact]
        public void BackupOfAnotherCompany_BacksUpThatCompanysDatabaseOfTheYear()
        {
            string root = Path.Combine(Path.GetTempPath(), "sqlbkp" + Guid.NewGuid().ToString("N"));
            var repo = new RepoDouble<ICommonRepository>().On("getSqlDatabaseName", a => a[0] + "_" + a[1]).On("getDataTable", a => new DataTable());
            int oldProvider = GlobalVars.provider;
            string oldCode = GlobalVars.compCode;
            try
            {
                GlobalVars.provider = Provider.mssql;
                GlobalVars.compCode = "0001";
                new BackupRestoreService(repo.Instance).BackupDatabase(root, "0007", "F.Y. : 2024-25", null, "Acme", null);
                Assert.StartsWith("getDataTable(BACKUP DATABASE [0007_2024] TO DISK", repo.Calls.Single(c => c.Contains("BACKUP")));
            }
            finally
            {
                GlobalVars.provider = oldProvider;
                GlobalVars.compCode = oldCode;
                Directory.Delete(root, true);
            }
        }
    }
}
