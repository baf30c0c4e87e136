using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Security.Policy;
using System.Data.Common;
using System.Linq;
using Domain;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// Hands out database contexts for either Access or SQL Server, chosen by isSqlDb, for the
    /// company in compCode and the year in fy.
    /// </summary>
    public static class ContextFactory
    {
        // Store separate database contexts
        private static IMasterDbContext accessDbContext;
        private static IMasterDbContext sqlServerDbContext;
        // Initialization flag — determines whether initialization was already done or not
        private static bool initialized = false;

        /// <summary>
        /// ThreadStatic gives each thread its own context; a field initializer would run only on
        /// the first thread, so other threads start with null.
        /// </summary>
        [ThreadStatic]
        private static IMasterDbContext dbContext;

        private static readonly IDisposable CreateConnKeeper = null;
        /// <summary>
        /// ThreadStatic, so the initializer false applies only to the first thread; other threads
        /// get the default, which is also false.
        /// </summary>
        [ThreadStatic]
        private static bool isProcessingRuleEngine = false;

        /// <summary>
        /// Public mutable switch that picks the SQL Server context over the Access one; changing it
        /// after initialization does not rebuild contexts already created.
        /// </summary>
        public static bool isSqlDb = false;

        public static string compCode = null;
        public static string accessDbPath = null;
        public static int fy = 0;

        /// <summary>
        /// SQL Server connection string of a company database; {0} is the company code, {1} the financial year.
        /// Taken from the "BusySql" connection string of the application configuration when present; the
        /// server and login of the SQL settings file (Server.txt) replace its own (GetSqlConnectionString).
        /// </summary>
        public static string sqlConnectionTemplate =
            System.Configuration.ConfigurationManager.ConnectionStrings["BusySql"]?.ConnectionString
            ?? "Data Source=(local);Initial Catalog={0}_{1};Integrated Security=True";

        /// <summary>
        /// Sets the store, company and year that contexts are handed out for. A changed
        /// setting drops the contexts built for the old one.
        /// </summary>
        public static void Configure(bool isSql, string company, int year, string accessPath)
        {
            lock (typeof(ContextFactory))
            {
                bool changed = !initialized || isSql != isSqlDb || company != compCode || year != fy || accessPath != accessDbPath;
                isSqlDb = isSql;
                compCode = company;
                fy = year;
                accessDbPath = accessPath;
                if (changed)
                {
                    if (accessDbContext != null || sqlServerDbContext != null)
                        Controller.Registry.DbContextLifecycle.OnContextDisposing?.Invoke();
                    accessDbContext?.Dispose();
                    sqlServerDbContext?.Dispose();
                    accessDbContext = null;
                    sqlServerDbContext = null;
                    dbContext = null;
                }
                initialized = true;
                Controller.Registry.DbContextLifecycle.OpenFormLoadScopeFactory = KeepConnectionOpen;
                Controller.Registry.DbContextLifecycle.OpenFinancialYearScopeFactory = OpenFinancialYearScope;
                Controller.Registry.DbContextLifecycle.FinancialYearAvailableCheck = FinancialYearAvailable;
                if (changed) Controller.Registry.DbContextLifecycle.OnContextInitialized?.Invoke();
            }
        }

        /// <summary>
        /// Makes the calling thread work on the database of another financial year until the scope
        /// is disposed.
        /// </summary>
        public static IDisposable OpenFinancialYearScope(int year)
        {
            IMasterDbContext previous = dbContext;
            IMasterDbContext yearContext = null;
            if (year != fy)
            {
                yearContext = CreateContext(compCode, year);
                dbContext = yearContext;
            }
            return new FinancialYearScope(previous, yearContext);
        }

        private sealed class FinancialYearScope : IDisposable
        {
            private readonly IMasterDbContext previous;
            private readonly IMasterDbContext yearContext;
            private bool disposed;

            public FinancialYearScope(IMasterDbContext previous, IMasterDbContext yearContext)
            {
                this.previous = previous;
                this.yearContext = yearContext;
            }

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                if (yearContext == null) return;
                dbContext = previous;
                yearContext.Dispose();
            }
        }

        /// <summary>
        /// True when the company has a database for the year: on SQL Server its database exists,
        /// on Access the year's file exists.
        /// </summary>
        public static bool FinancialYearAvailable(int year)
        {
            if (!isSqlDb)
                return !string.IsNullOrEmpty(accessDbPath) && System.IO.File.Exists(GetAccessFilePath(compCode, year));
            string database = new SqlConnectionStringBuilder(GetSqlConnectionString(year)).InitialCatalog;
            try
            {
                return GetDbContext().Database.SqlQuery<int>("SELECT COUNT(*) FROM sys.databases WHERE name = @p0", database).FirstOrDefault() > 0;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// The context of the current store: this thread's own when one was set, else the shared one
        /// for Access or SQL Server, made on first use.
        /// </summary>
        public static IMasterDbContext GetDbContext()
        {
            if (dbContext != null) return dbContext;
            lock (typeof(ContextFactory))
            {
                if (isSqlDb)
                    return sqlServerDbContext ?? (sqlServerDbContext = new SqlServerDbContext(GetSqlConnectionString(fy)));
                return accessDbContext ?? (accessDbContext = openAccessFile(GetAccessFilePath(compCode, fy)));
            }
        }

        /// <summary>
        /// A new context (owned by the caller) on the database of a company and year in the current store.
        /// </summary>
        public static IMasterDbContext CreateContext(string company, int year)
        {
            return isSqlDb ? (IMasterDbContext)new SqlServerDbContext(GetSqlConnectionString(company, year))
                           : openAccessFile(GetAccessFilePath(company, year));
        }

        /// <summary>
        /// Opens the context of an Access company file (the tests hand in their in-memory store here).
        /// </summary>
        public static Func<string, IMasterDbContext> openAccessFile = path => new AccessDbContext(path);

        /// <summary>
        /// Makes an empty Access company file through the Jet provider's ADOX catalog (the tests hand in
        /// a plain file here).
        /// </summary>
        public static Action<string> createAccessFile = path =>
        {
            Type catalogType = Type.GetTypeFromProgID("ADOX.Catalog")
                ?? throw new InvalidOperationException("The Jet provider (ADOX.Catalog) is not installed.");
            dynamic catalog = Activator.CreateInstance(catalogType);
            try
            {
                catalog.Create(JetEntityFrameworkProvider.JetConnection.BuildConnectionString(path));
                catalog.ActiveConnection.Close();
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(catalog);
            }
        };

        /// <summary>
        /// Drops the shared contexts; the next GetDbContext builds them again.
        /// </summary>
        public static void DisposeContexts()
        {
            lock (typeof(ContextFactory))
            {
                if (accessDbContext != null || sqlServerDbContext != null)
                    Controller.Registry.DbContextLifecycle.OnContextDisposing?.Invoke();
                accessDbContext?.Dispose();
                sqlServerDbContext?.Dispose();
                accessDbContext = null;
                sqlServerDbContext = null;
            }
        }

        /// <summary>
        /// An Access company keeps one file per financial year in its folder, the folder named by the
        /// company code under the data path. {0} is the year.
        /// </summary>
        public const string AccessYearFileFormat = "DB{0}.bds";

        /// <summary>
        /// The Access file of a company and year. accessDbPath is the data path (a folder); when it
        /// names a file instead, that file is the company database.
        /// </summary>
        public static string GetAccessFilePath(string company, int year)
        {
            if (!string.IsNullOrEmpty(accessDbPath) && System.IO.File.Exists(accessDbPath))
                return accessDbPath;
            return System.IO.Path.Combine(GetAccessCompanyFolder(accessDbPath, company), string.Format(AccessYearFileFormat, year));
        }

        public static string GetAccessCompanyFolder(string dataPath, string company) => System.IO.Path.Combine(dataPath ?? "", company ?? "");

        /// <summary>
        /// Gives the calling thread its own context (null returns it to the shared one).
        /// </summary>
        public static void SetThreadDbContext(IMasterDbContext context) => dbContext = context;

        /// <summary>
        /// The calling thread's own context (null when it uses the shared one).
        /// </summary>
        public static IMasterDbContext ThreadDbContext => dbContext;

        /// <summary>
        /// Connection string of the company database for the given financial year.
        /// </summary>
        public static string GetSqlConnectionString(int year) => GetSqlConnectionString(compCode, year);

        public static string GetSqlConnectionString(string company, int year)
        {
            var builder = new SqlConnectionStringBuilder(string.Format(sqlConnectionTemplate, company, year));
            Controller.DTOs.SqlDTO server = Controller.Helpers.FileReader.getSqlCredentials();
            if (!string.IsNullOrWhiteSpace(server?.serverName)) builder.DataSource = server.serverName;
            if (!string.IsNullOrWhiteSpace(server?.sqlUserName))
            {
                builder.IntegratedSecurity = false;
                builder.UserID = server.sqlUserName;
                builder.Password = server.sqlPassword ?? "";
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Name of the SQL Server database of a company and year.
        /// </summary>
        public static string GetSqlDatabaseName(string company, int year)
            => new SqlConnectionStringBuilder(GetSqlConnectionString(company, year)).InitialCatalog;

        /// <summary>
        /// Connection string to the server's master database: the server of the company databases,
        /// or serverName when given (SQL login and password when login is given, else Windows login).
        /// </summary>
        public static string GetSqlMasterConnectionString(string serverName = "", string login = "", string password = "")
        {
            var builder = new SqlConnectionStringBuilder(GetSqlConnectionString("", 0)) { InitialCatalog = "master" };
            if (!string.IsNullOrEmpty(serverName)) builder.DataSource = serverName;
            if (!string.IsNullOrEmpty(login))
            {
                builder.IntegratedSecurity = false;
                builder.UserID = login;
                builder.Password = password ?? "";
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Keeps the current context's connection open until the returned object is disposed.
        /// </summary>
        public static IDisposable KeepConnectionOpen() => new ConnectionKeeper(GetDbContext().Database.Connection, false);

        // ConnectionKeeper owns the connection
        private sealed class ConnectionKeeper : IDisposable
        {
            private readonly DbConnection connection;
            private readonly bool ownsConnection;
            private bool disposed;
            private readonly bool opened;

            public ConnectionKeeper(DbConnection connection, bool ownsConnection)
            {
                this.connection = connection;
                this.ownsConnection = ownsConnection;
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                    opened = true;
                }
            }

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                if (opened) connection.Close();
                if (ownsConnection) connection.Dispose();
            }
        }
    }
}
