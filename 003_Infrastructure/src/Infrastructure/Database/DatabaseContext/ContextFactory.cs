using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Security.Policy;
using System.Data.Common;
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

        // ConnectionKeeper owns the connection
        private sealed class ConnectionKeeper : IDisposable
        {
            private readonly DbConnection connection;
            private readonly bool ownsConnection;
            private bool disposed;
        }
    }
}
