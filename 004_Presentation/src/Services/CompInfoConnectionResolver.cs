// Where the CompInfo licence record is kept (its callers: the activation
// screens, the licence page, MainWindow and DataManagementViewModel). Provider 1 (the Access file
// database) keeps it in CompInfo.mdb in the data folder; a SQL Server installation keeps it in the
// CompInfo database of the server named in the SQL credentials file.
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using Controller.Constants;
using Controller.Helpers;
using Heimdall.Licensing;

namespace Presentation.Services
{
    public static class CompInfoConnectionResolver
    {
        private const string CompInfoFileName = "CompInfo.mdb";
        private const string CompInfoDatabaseName = "CompInfo";

        public static (CompInfoBackend backend, string connectionString) Resolve()
        {
            if (GlobalVars.provider == 1)
                return (CompInfoBackend.Access, BuildJetConnectionStringFor(GlobalVars.dataPath ?? string.Empty));

            var sql = FileReader.getSqlCredentials();
            return (CompInfoBackend.SqlServer,
                BuildSqlConnectionStringFor(sql?.serverName ?? "", sql?.sqlUserName ?? "", sql?.sqlPassword ?? ""));
        }

        public static string BuildJetConnectionStringFor(string dataPath)
        {
            var builder = new OleDbConnectionStringBuilder
            {
                Provider = "Microsoft.Jet.OLEDB.4.0",
                DataSource = Path.Combine(dataPath ?? string.Empty, CompInfoFileName)
            };
            return builder.ConnectionString;
        }

        public static string BuildSqlConnectionStringFor(string serverName, string userName, string password)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = serverName,
                InitialCatalog = CompInfoDatabaseName
            };
            if (string.IsNullOrEmpty(userName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userName;
                builder.Password = password ?? "";
            }
            return builder.ConnectionString;
        }
    }
}
