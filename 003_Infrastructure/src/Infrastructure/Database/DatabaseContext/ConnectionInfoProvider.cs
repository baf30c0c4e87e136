using Controller.Interfaces;
using JetEntityFrameworkProvider;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// Connection strings of the company databases that ContextFactory is set to.
    /// An Access company keeps one file per year (ContextFactory.GetAccessFilePath).
    /// </summary>
    public class ConnectionInfoProvider : IConnectionInfoProvider
    {
        public bool IsAccess => !ContextFactory.isSqlDb;

        public string GetCurrentFyConnectionString() => connectionStringFor(ContextFactory.fy);

        public string GetPreviousFyConnectionString() => connectionStringFor(ContextFactory.fy - 1);

        private static string connectionStringFor(int year)
            => ContextFactory.isSqlDb ? ContextFactory.GetSqlConnectionString(year) : JetConnection.BuildConnectionString(ContextFactory.GetAccessFilePath(ContextFactory.compCode, year));
    }
}
