// Stand-in for the JetEntityFrameworkProvider package, which is not served on NuGet.
// It gives the Access (Jet) context of 003_Infrastructure its connection: a DbConnection that
// opens the .mdb/.bds file through the Jet OLE DB provider of System.Data.OleDb and runs
// commands and transactions on it. It holds no Entity Framework SQL generator.
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace JetEntityFrameworkProvider
{
    /// <summary>
    /// Connection to an Access database file through the Jet OLE DB provider.
    /// </summary>
    public class JetConnection : DbConnection
    {
        public const string DefaultProvider = "Microsoft.Jet.OLEDB.4.0";

        private readonly OleDbConnection inner;

        public JetConnection() : this(string.Empty) { }

        public JetConnection(string connectionString)
        {
            inner = new OleDbConnection(connectionString ?? string.Empty);
        }

        /// <summary>
        /// Builds the OLE DB connection string for an Access file, with its database password when given.
        /// </summary>
        public static string BuildConnectionString(string dataSource, string password = null, string provider = DefaultProvider)
        {
            var builder = new OleDbConnectionStringBuilder { Provider = provider, DataSource = dataSource };
            if (!string.IsNullOrEmpty(password))
                builder["Jet OLEDB:Database Password"] = password;
            return builder.ConnectionString;
        }

        public OleDbConnection InnerConnection => inner;

        public override string ConnectionString
        {
            get => inner.ConnectionString;
            set => inner.ConnectionString = value;
        }

        public override string Database => inner.Database;
        public override string DataSource => inner.DataSource;
        public override string ServerVersion => inner.ServerVersion;
        public override ConnectionState State => inner.State;

        public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
        public override void Open() => inner.Open();
        public override void Close() => inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => inner.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => inner.CreateCommand();

        protected override DbProviderFactory DbProviderFactory => JetProviderFactory.Instance;

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Provider factory under the Jet provider's invariant name; connections it makes are JetConnections.
    /// </summary>
    public sealed class JetProviderFactory : DbProviderFactory
    {
        public const string InvariantName = "JetEntityFrameworkProvider";
        public static readonly JetProviderFactory Instance = new JetProviderFactory();

        public override DbConnection CreateConnection() => new JetConnection();
        public override DbCommand CreateCommand() => new OleDbCommand();
        public override DbParameter CreateParameter() => new OleDbParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new OleDbConnectionStringBuilder();
        public override DbDataAdapter CreateDataAdapter() => new OleDbDataAdapter();
        public override DbCommandBuilder CreateCommandBuilder() => new OleDbCommandBuilder();
    }
}
