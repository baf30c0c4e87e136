using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// Company database kept on SQL Server, one database per company and financial year.
    /// </summary>
    public class SqlServerDbContext : MasterDbContext
    {
        public SqlServerDbContext(string connectionString) : base(new SqlConnection(connectionString), true)
        {
        }

        protected override string ColumnTypeOf(Type clrType, PropertyInfo property)
        {
            clrType = Nullable.GetUnderlyingType(clrType) ?? clrType;
            if (clrType.IsEnum) clrType = Enum.GetUnderlyingType(clrType);
            if (clrType == typeof(string))
            {
                int len = property?.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength ?? 0;
                return len > 0 && len <= 4000 ? "NVARCHAR(" + len + ")" : "NVARCHAR(MAX)";
            }
            if (clrType == typeof(bool)) return "BIT";
            if (clrType == typeof(byte)) return "TINYINT";
            if (clrType == typeof(short)) return "SMALLINT";
            if (clrType == typeof(int)) return "INT";
            if (clrType == typeof(long)) return "BIGINT";
            if (clrType == typeof(float)) return "REAL";
            if (clrType == typeof(double)) return "FLOAT";
            if (clrType == typeof(decimal)) return "MONEY";
            if (clrType == typeof(DateTime)) return "DATETIME";
            if (clrType == typeof(byte[])) return "VARBINARY(MAX)";
            if (clrType == typeof(TimeSpan)) return "TIME";
            if (clrType == typeof(Guid)) return "UNIQUEIDENTIFIER";
            return "NVARCHAR(MAX)";
        }

        protected override bool TableExists(string tableName)
        {
            return Database.SqlQuery<int>("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @p0", tableName).Single() > 0;
        }
    }
}
