using System.Collections.Generic;
using System.Linq;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.DBContext
{
    /// <summary>
    /// SQL run by the repositories on their company context, with parameters. Parameters are written with Param(i), which
    /// gives "?" on Access (positional) and "@p{i}" on SQL Server.
    /// </summary>
    public static class DBGateway
    {
        /// <summary>
        /// Placeholder of the i-th (0-based) parameter in this store's SQL.
        /// </summary>
        public static string Param(int i) => ContextFactory.isSqlDb ? "@p" + i : "?";

        public static List<T> SqlList<T>(IMasterDbContext db, string sql, params object[] args)
            => db.Database.SqlQuery<T>(sql, args).ToList();

        public static T SqlScalar<T>(IMasterDbContext db, string sql, params object[] args)
            => db.Database.SqlQuery<T>(sql, args).FirstOrDefault();

        public static int SqlExec(IMasterDbContext db, string sql, params object[] args)
            => db.Database.ExecuteSqlCommand(sql, args);
    }
}
