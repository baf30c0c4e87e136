using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Converts SQL Server or mdf companies into the local target.
    /// </summary>
    public interface IDataConversionService
    {
        /// <summary>Lists the companies available on a source SQL Server</summary>
        List<SourceCompanyInfo> GetSourceSqlCompanies(string serverName, string loginId, string password, bool isSqlAuth, ref string strErrMsg);

        /// <summary>
        /// version1 is given back through ref.
        /// </summary>
        bool IsSourceLoginRequired(string serverName, string loginId, string authFlag, string version, bool isSqlAuth, ref string strErrMsg, ref string version1);

        /// <summary>Validates that the selected source company can be imported into the local target</summary>
        bool CheckReadyForImport(string serverName, string loginId, string password, string databaseName, bool isSqlAuth, string targetServerName, string targetDbName, bool isOnlyInconsistencyCheckForOldCompany, ref string strErrMsg);

        /// <summary>Converts (imports) a source SQL Server company into the local target.</summary>
        bool ConvertCompany(string serverName, string loginId, string password, string databaseName, bool isOnlyInconsistencyCheckForOldCompany, ref string strErrMsg);

        /// <summary>Whether the TARGET SQL server itself is 64-bit (true) vs 32-bit (false).</summary>
        bool IsTargetSql64Bit();

        /// <summary>Lists the companies present in a Busy .mdf source file.</summary>
        List<SourceCompanyInfo> GetSourceAccessCompanies(string mdfFilePath, ref string strErrMsg);

        /// <summary>
        /// The database password is given back through strDBPass.
        /// </summary>
        bool IsSourceAccessLoginRequired(string mdfFilePath, string companyName, ref string strErrMsg, ref string strDBPass);

        /// <summary>Validates that the selected mdf company can be imported into the local target before importing.</summary>
        bool CheckReadyForImportFromAccess(string mdfFilePath, string companyName, bool isPasswordRequired, string sqlAuthLogin, string sqlAuthPass, ref string strErrMsg);

        /// <summary>Imports a Busy mdf company into the local target.</summary>
        bool ConvertCompanyFromAccess(string mdfFilePath, string companyName, ref string strErrMsg);
        
        /// <summary>Whether the shared destination is currently taken over by an in-flight conversion/replacement process</summary>
        bool IsDestinationInUse();

        /// <summary>
        /// Acquire and Release are paired around work that takes over the destination.
        /// </summary>
        void AcquireDestinationLock();

        void ReleaseDestinationLock();

        /// <summary>
        /// Progress callback that takes two numbers and a message.
        /// </summary>
        System.Action<int, int, string> ConversionProgress { get; set; }
    }
}
