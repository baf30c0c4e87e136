/*
 * Pairs a backup metadata record with a service class that holds static backup and restore
 * settings. The record holds a validity flag plus text for versions, company, date, machine, user
 * and remarks. The service's static values name the files and zip archives to back up, the
 * extensions and folders to skip, and the backup and restore locations.
 */
using System.Security.Cryptography;
using System.Web.UI;

namespace Controller.Services
{
    public partial class BackupMetadata
    {
        private bool m_IsValid;
        private string m_AppVersion;
        private string m_DbVersion;
        private string m_CompanyCode;
        private string m_CompanyName;
        private string m_BackupDate;
        private string m_MachineName;
        private string m_UserName;
        private string m_Remarks;
    }
    public partial class BackupRestoreService
    {
        private static readonly string[] m_filesForBackUp = { "cfg_preview", "rpt_template" };
        /// <summary>
        /// This array repeats the two zip-name constants below, so a renamed archive must be
        /// changed in both places.
        /// </summary>
        private static readonly string[] m_backUpZipFileNames = { "DATA.ZIP", "DATACS.ZIP"};
        private const string m_dataZipFileName = "DATA.ZIP";
        private const string m_dataCsZipFileName = "DATACS.ZIP";
        private static readonly string[] m_excludeExtensions = { ".$$s", ".$$q" };
        private static readonly string[] m_excludeFolders = { "MigratorBackups" };
        //following they are location for backup file in data folder
        private const string m_backUpPath = "DISK1.DB";
        private const string m_backUpPath2023 = "DISK1.CS";
        //restore path
        private const string m_restorePath = "CSRestore";
        private static readonly string m_maxForwardCsCode;
    }
}
