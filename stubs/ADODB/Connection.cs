// Stand-in for ADODB.Connection (the ADODB interop library is not served on NuGet): an open/close
// connection that hands its work to System.Data - OleDbConnection when the connection string names
// an OLE DB Provider (Access/Jet), SqlConnection otherwise.
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ADODB
{
    public class Connection : IDisposable
    {
        private DbConnection inner;

        public string ConnectionString { get; set; } = "";

        /// <summary>
        /// The System.Data connection doing the work (null until opened).
        /// </summary>
        public DbConnection InnerConnection => inner;

        /// <summary>
        /// adStateClosed (0) or adStateOpen (1).
        /// </summary>
        public int State => inner != null && inner.State == ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed;

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (!string.IsNullOrEmpty(ConnectionString)) this.ConnectionString = ConnectionString;
            string cs = this.ConnectionString;
            if (!string.IsNullOrEmpty(UserID)) cs += ";User ID=" + UserID;
            if (!string.IsNullOrEmpty(Password)) cs += ";Password=" + Password;
            inner?.Dispose();
            inner = IsOleDb(cs) ? (DbConnection)new OleDbConnection(cs) : new SqlConnection(cs);
            inner.Open();
        }

        /// <summary>
        /// Runs a statement; a statement giving rows comes back as an open Recordset, else as a
        /// closed one, with the affected row count in RecordsAffected.
        /// </summary>
        public Recordset Execute(string CommandText, out object RecordsAffected, int Options = -1)
        {
            EnsureOpen();
            using (DbCommand cmd = inner.CreateCommand())
            {
                cmd.CommandText = CommandText;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    var rs = new Recordset();
                    if (reader.FieldCount > 0)
                    {
                        var table = new DataTable();
                        table.Load(reader);
                        rs.Load(table);
                    }
                    RecordsAffected = reader.RecordsAffected;
                    return rs;
                }
            }
        }

        public Recordset Execute(string CommandText)
        {
            return Execute(CommandText, out _);
        }

        public void Close()
        {
            if (inner == null) throw new InvalidOperationException("Operation is not allowed when the object is closed.");
            inner.Close();
            inner.Dispose();
            inner = null;
        }

        internal void EnsureOpen()
        {
            if (State != (int)ObjectStateEnum.adStateOpen)
                throw new InvalidOperationException("Operation is not allowed when the object is closed.");
        }

        internal static bool IsOleDb(string connectionString)
        {
            return connectionString != null && connectionString.IndexOf("Provider=", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void Dispose()
        {
            inner?.Dispose();
            inner = null;
        }
    }

    public enum ObjectStateEnum
    {
        adStateClosed = 0,
        adStateOpen = 1
    }
}
