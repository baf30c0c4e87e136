using System;
using System.Data.SqlClient;
using Controller.BusyObjects;

namespace Controller.Services
{
    /// <summary>
    /// Hands the screens the engine objects BusyObj holds, and checks SQL Server sign-in details.
    /// </summary>
    public class CommonServices
    {
        public dynamic getBusyObjMS() => BusyObj.ms;
        public dynamic getBusyObjComp() => BusyObj.comp;
        public dynamic getBusyObjOS() => BusyObj.os;
        public dynamic getBusyObjCL() => BusyObj.cl;
        public dynamic getBusyObjFI() => BusyObj.fi;

        /// <summary>
        /// Opens a connection to the database on the server with the given login; on failure the
        /// server's message is put in message and false is returned.
        /// </summary>
        public bool ValidateSqlCredentials(string serverName, string databaseName, string userId, string password, ref string message)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = serverName,
                InitialCatalog = databaseName,
                UserID = userId,
                Password = password,
                ConnectTimeout = 15
            };
            try
            {
                using (var connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
