using Controller.Interfaces;
using Domain.Constants;
using Domain;
using Domain.Entities;
using System.Data.Common;
using System.Data.Entity;
using ADODB;
using Infrastructure.Database.DatabaseContext;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Controller.BusyObjects;
using JetEntityFrameworkProvider;

namespace Infrastructure.Repositories.Common
{
    /// <summary>
    /// Static state shares one ADODB connection and one company, master and serial context across
    /// every instance; touch it only under lockObj.
    /// </summary>
    public class CommonRepository : ICommonRepository
    {
        private static ADODB.Connection oAccessConn = null;
        /// <summary>
        /// Company whose Access connection is cached in oAccessConn; a different code means the
        /// connection belongs to another company.
        /// </summary>
        private static string fCompCode = null;
        private static int fMasterCode = 0;
        private static int fSerialNo = 0;
        private static readonly object lockObj = new object();

        /// <summary>
        /// Runs the query as given on the open company's database and hands back its rows as an
        /// ADODB.Recordset. An Access company's ADODB connection is kept open in oAccessConn for
        /// the next query of the same company.
        /// </summary>
        public object getRecordset(string strQry)
        {
            lock (lockObj)
            {
                var rs = new ADODB.Recordset();
                if (ContextFactory.isSqlDb)
                {
                    rs.Open(strQry, ContextFactory.GetSqlConnectionString(ContextFactory.fy));
                    return rs;
                }
                string key = ContextFactory.compCode + "|" + ContextFactory.fy + "|" + ContextFactory.accessDbPath;
                if (oAccessConn == null || fCompCode != key || oAccessConn.State != (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    oAccessConn?.Dispose();
                    oAccessConn = new ADODB.Connection();
                    oAccessConn.Open(JetConnection.BuildConnectionString(ContextFactory.GetAccessFilePath(ContextFactory.compCode, ContextFactory.fy)));
                    fCompCode = key;
                }
                rs.Open(strQry, oAccessConn);
                return rs;
            }
        }

        /// <summary>
        /// Runs the query on the open company's database with the extra values as its parameters, in
        /// order (written @p0, @p1, ... on SQL Server and ? on Access, see DBGateway.Param).
        /// </summary>
        public DataTable getDataTable(string strQry, params object[] vchType)
        {
            var conn = ContextFactory.GetDbContext().Database.Connection;
            bool wasClosed = conn.State != ConnectionState.Open;
            if (wasClosed) conn.Open();
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = strQry;
                    for (int i = 0; i < (vchType?.Length ?? 0); i++)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = "@p" + i;
                        p.Value = vchType[i] ?? DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    var table = new DataTable();
                    using (var reader = cmd.ExecuteReader())
                        table.Load(reader);
                    return table;
                }
            }
            finally
            {
                if (wasClosed) conn.Close();
            }
        }

        public object getBusyObjFI() => BusyObj.fi;
        public object getBusyObjFI1() => BusyObj.fi1;
        public object getBusyObjComp() => BusyObj.comp;
        public object getBusyObjMS() => BusyObj.ms;
        public object getBusyObjOS() => BusyObj.os;
        public object getBusyObjCL() => BusyObj.cl;

        /// <summary>
        /// Drops the cached ADODB connection and serial state, so the next query opens the company
        /// that is open now.
        /// </summary>
        public void initialize()
        {
            lock (lockObj)
            {
                oAccessConn?.Dispose();
                oAccessConn = null;
                fCompCode = null;
                fMasterCode = 0;
                fSerialNo = 0;
            }
        }

        /// <summary>
        /// Opens the server's master database with the login: an empty login tries Windows
        /// authentication, else SQL Server authentication. portNo, when given, follows the server name.
        /// </summary>
        public bool ValidateSqlCredentials(string inputLogin, string inputPassword, string serverName, string portNo, out string errorMessage)
        {
            errorMessage = "";
            string server = string.IsNullOrWhiteSpace(portNo) ? serverName : serverName + "," + portNo.Trim();
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = "master", ConnectTimeout = 15 };
            if (string.IsNullOrEmpty(inputLogin))
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = inputLogin;
                builder.Password = inputPassword ?? "";
            }
            try
            {
                using (var conn = new SqlConnection(builder.ConnectionString))
                    conn.Open();
                return true;
            }
            catch (Exception ex) when (ex is SqlException || ex is InvalidOperationException || ex is ArgumentException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The folder exports are written to (the program's Export folder, made when missing).
        /// </summary>
        public string getAppPathForExport(out string filePath)
        {
            filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Export");
            Directory.CreateDirectory(filePath);
            return filePath;
        }

        public bool finYrExist(int inputFinYrNo) => ContextFactory.FinancialYearAvailable(inputFinYrNo);

        public string getSqlDatabaseName(string compCode, int year) => ContextFactory.GetSqlDatabaseName(compCode, year);

        /// <summary>
        /// Over a chosen company the backup's files are moved to files named for its database (in the
        /// server's default data and log folders, else beside the backup's own) and its users are put
        /// out first; the year is the open one when none is given.
        /// </summary>
        public void restoreSqlBackup(string bakFile, string compCode, int year)
        {
            using (var conn = new SqlConnection(ContextFactory.GetSqlMasterConnectionString()))
            {
                conn.Open();
                DataTable run(string sql, params object[] args)
                {
                    using (var cmd = new SqlCommand(sql, conn) { CommandTimeout = 0 })
                    {
                        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                        var table = new DataTable();
                        using (var reader = cmd.ExecuteReader()) table.Load(reader);
                        return table;
                    }
                }
                if (string.IsNullOrWhiteSpace(compCode))
                {
                    string own = Convert.ToString(run("RESTORE HEADERONLY FROM DISK = @p0", bakFile).Rows[0]["DatabaseName"]);
                    run("RESTORE DATABASE @p0 FROM DISK = @p1", own, bakFile);
                    return;
                }
                string dbName = ContextFactory.GetSqlDatabaseName(compCode.Trim(), year > 0 ? year : ContextFactory.fy);
                DataTable paths = run("SELECT CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS nvarchar(400)), CAST(SERVERPROPERTY('InstanceDefaultLogPath') AS nvarchar(400))");
                var sql = new System.Text.StringBuilder("RESTORE DATABASE @p0 FROM DISK = @p1 WITH REPLACE");
                var args = new System.Collections.Generic.List<object> { dbName, bakFile };
                int n = 0;
                foreach (DataRow f in run("RESTORE FILELISTONLY FROM DISK = @p0", bakFile).Rows)
                {
                    bool log = Convert.ToString(f["Type"]) == "L";
                    string folder = Convert.ToString(paths.Rows[0][log ? 1 : 0]);
                    if (string.IsNullOrEmpty(folder)) folder = Path.GetDirectoryName(Convert.ToString(f["PhysicalName"]));
                    string file = n == 0 ? dbName + ".mdf" : dbName + "_" + n + (log ? ".ldf" : ".ndf");
                    sql.Append(", MOVE @p" + args.Count + " TO @p" + (args.Count + 1));
                    args.Add(Convert.ToString(f["LogicalName"]));
                    args.Add(Path.Combine(folder, file));
                    n++;
                }
                string quoted = "[" + dbName.Replace("]", "]]") + "]";
                SqlConnection.ClearAllPools();
                if (run("SELECT DB_ID(@p0)", dbName).Rows[0][0] != DBNull.Value)
                    run("ALTER DATABASE " + quoted + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
                try
                {
                    run(sql.ToString(), args.ToArray());
                }
                finally
                {
                    if (run("SELECT DB_ID(@p0)", dbName).Rows[0][0] != DBNull.Value)
                        run("ALTER DATABASE " + quoted + " SET MULTI_USER");
                }
            }
        }
    }
}
