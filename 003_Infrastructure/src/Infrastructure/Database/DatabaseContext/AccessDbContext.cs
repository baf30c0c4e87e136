using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using JetEntityFrameworkProvider;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// Company database kept in an MS Access (Jet) file, opened through the Jet provider.
    /// </summary>
    public class AccessDbContext : MasterDbContext
    {
        public AccessDbContext(string accessDbPath, string password = null)
            : base(new JetConnection(JetConnection.BuildConnectionString(accessDbPath, password)), true)
        {
        }

        protected override string ColumnTypeOf(Type clrType, PropertyInfo property)
        {
            clrType = Nullable.GetUnderlyingType(clrType) ?? clrType;
            if (clrType.IsEnum) clrType = Enum.GetUnderlyingType(clrType);
            if (clrType == typeof(string))
            {
                int len = property?.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength ?? 0;
                return len > 0 && len <= 255 ? "TEXT(" + len + ")" : "MEMO";
            }
            if (clrType == typeof(bool)) return "BIT";
            if (clrType == typeof(byte)) return "BYTE";
            // A lone conventional integer Id key is numbered by the database, as SQL Server's IDENTITY: an auto-number.
            if (property != null && (clrType == typeof(short) || clrType == typeof(int) || clrType == typeof(long)) && HasConventionKey(property.ReflectedType)
                && KeyOf(property.ReflectedType).SequenceEqual(new[] { property.Name })) return "COUNTER";
            if (clrType == typeof(short)) return "SHORT";
            if (clrType == typeof(int) || clrType == typeof(long)) return "LONG";
            if (clrType == typeof(float)) return "SINGLE";
            if (clrType == typeof(double)) return "DOUBLE";
            if (clrType == typeof(decimal)) return "CURRENCY";
            if (clrType == typeof(DateTime)) return "DATETIME";
            if (clrType == typeof(byte[])) return "LONGBINARY";
            if (clrType == typeof(TimeSpan)) return "DATETIME";
            if (clrType == typeof(Guid)) return "GUID";
            return "MEMO";
        }

        protected override bool TableExists(string tableName)
        {
            var jet = (JetConnection)Database.Connection;
            bool wasClosed = jet.State != ConnectionState.Open;
            if (wasClosed) jet.Open();
            try
            {
                DataTable tables = jet.InnerConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, tableName, "TABLE" });
                return tables != null && tables.Rows.Count > 0;
            }
            finally
            {
                if (wasClosed) jet.Close();
            }
        }
    }
}
