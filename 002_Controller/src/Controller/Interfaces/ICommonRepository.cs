using System.Data;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Interface for Common (not Common Core) operations
    /// </summary>
    public interface ICommonRepository
    {
        /// <summary>
        /// Runs a raw query string as given.
        /// </summary>
        object getRecordset(string strQry);
        /// <summary>
        /// Extra values are passed along with the query.
        /// </summary>
        DataTable getDataTable(string strQry, params object[] vchType);
        /// <summary>
        /// Gives back the underlying data objects as plain object.
        /// </summary>
        object getBusyObjFI(); object getBusyObjFI1(); object getBusyObjComp(); object getBusyObjMS(); object getBusyObjOS(); object getBusyObjCL();

        /// <summary>
        /// Prepares the repository before use.
        /// </summary>
        void initialize();

        /// <summary>
        /// To Find Login Authentication, 1. SQL Server Authentication, 2. Windows Authentication
        /// </summary>
        bool ValidateSqlCredentials(string inputLogin, string inputPassword, string serverName, string portNo, out string errorMessage);

        /// <summary>
        /// Returns the export path, also given back through filePath.
        /// </summary>
        string getAppPathForExport(out string filePath);
        /// <summary>
        /// Tells whether the given financial year number exists.
        /// </summary>
        bool finYrExist(int inputFinYrNo);

        /// <summary>
        /// Restores a SQL Server backup file on the server's master connection: over the database of the
        /// company compCode and year when compCode is given (its files named for that database), else into
        /// the database named in the backup.
        /// </summary>
        void restoreSqlBackup(string bakFile, string compCode, int year);

        /// <summary>The SQL Server database of the company compCode for the year.</summary>
        string getSqlDatabaseName(string compCode, int year);
    }
}
