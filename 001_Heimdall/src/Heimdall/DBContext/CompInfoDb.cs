using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using Heimdall.Licensing;

namespace Heimdall.DBContext
{
    /// <summary>
    /// Opens the CompInfo database on either backend and builds parameterised commands for it.
    /// SQL is written with "?" placeholders; for SQL Server they become @p0, @p1, ...
    /// </summary>
    public static class CompInfoDb
    {
        public static DbConnection Open(CompInfoBackend backend, string connectionString)
        {
            DbConnection connection = backend == CompInfoBackend.SqlServer
                ? (DbConnection)new SqlConnection(connectionString)
                : new OleDbConnection(connectionString);
            try
            {
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public static DbCommand Command(DbConnection connection, CompInfoBackend backend, string sql, params object[] values)
        {
            DbCommand command = connection.CreateCommand();
            var text = new StringBuilder();
            int index = 0;
            foreach (char c in sql)
            {
                if (c == '?' && backend == CompInfoBackend.SqlServer)
                    text.Append("@p").Append(index++);
                else
                    text.Append(c);
            }
            command.CommandText = text.ToString();
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = backend == CompInfoBackend.SqlServer ? "@p" + i : "p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
