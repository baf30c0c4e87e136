using System;
using System.Collections.Generic;
using Controller.DTOs;
using System.Data.Entity;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Company database lifecycle, settings, cache and connection health.
    /// </summary>
    public interface ICompanyRepository
    {
        /// <summary>
        /// Companies visible to a login.
        /// </summary>
        List<CompanyInfoDTO> getCompList(string Login);

        /// <summary>
        /// Company list for a named server and SQL login.
        /// </summary>
        List<CompanyInfoDTO> getCompListCS(string Login, string serverName, string SQLLogin);

        /// <summary>
        /// An empty databaseName is the default.
        /// </summary>
        List<string> getAllFinYears(string sqlServerName, string databaseName = "");

        /// <summary>
        /// Data size of a company database in bytes.
        /// </summary>
        long getCompanyDataSizeBytes(string serverName, string databaseName);

        /// <summary>
        /// A template may be used, with the financial year starting at fyStartYear.
        /// </summary>
        bool saveCompany(string databaseName, ref string message, bool createUsingTemplate, int fyStartYear, string dbPrefix = "");

        /// <summary>
        /// Can copy users from the latest company while applying the changes.
        /// </summary>
        bool modifyCompany(CompanyDTO inputCompDTO, ref string message, bool copyUsersFromLatestComp, string dbPrefix = "");

        bool updateCompanyShortName(string inputCompShortName, ref string message);

        /// <summary>
        /// Copies configuration, masters or both from another company.
        /// </summary>
        bool copyMastersConfigFromCompany(string companyName, bool copyConfig, bool copyMasters, ref string errorMessage);
        bool copyUsersFromCompany(string companyName, ref string errorMessage);
        bool isBusyMagicCompany(string databaseName);
        /// <summary>
        /// renameDatabase also renames the database as well as the company name.
        /// </summary>
        void changeName(string oldName, string newName, bool renameDatabase, string dbPrefix = "");

        /// <summary>
        /// BDEP configuration can be set, cleared, or have only its password changed.
        /// </summary>
        void updateBDEPConfigInDB(BDEPConfigDTO bdepDTO);
        void clearBDEPConfigInDB();
        void updateBDEPPasswordInDB(string password);
        string getCompanyConfig();
        /// <summary>
        /// Settings are loaded and saved as one string.
        /// </summary>
        string loadCompSettings();
        bool saveCompSettings(string compSettings, ref string result);
        /// <summary>
        /// The Voucher Audit Configuration page's rows, as one string ("" when none are saved).
        /// </summary>
        string loadVchAuditConfig();
        bool saveVchAuditConfig(string json, ref string result);
        bool getPOSBillingFlag();
        bool setPOSBillingFlag(bool isPosBilling, ref string message);
        bool getShowSPFromPPAtVchSaving();
        bool setShowSPFromPPAtVchSaving(bool show, ref string message);
        /// <summary>
        /// Closes the open company.
        /// </summary>
        void closeCompany();
        void updateDoNotMaintainStkBalDefaultValue(bool doNotMaintainStkBalDefaultValue);
        
        /// <summary>
        /// Creation options default to false when not passed.
        /// </summary>
        bool createStPtTypes(int intDefDispUnit, double dPermissibleInwardQuality, double dPermissibleOutwardQuality, bool blnIsMultiManufacturerFlag = false, bool mbcFlag = false);
        
        bool createTDSCategories();
        
        bool purgeCheckList();

        /// <summary>
        /// Tells whether detailed audit trail entries exist.
        /// </summary>
        bool ifAuditTrailDetailedEntryExists();
        /// <summary>
        /// SQL authentication values are optional and default to empty.
        /// </summary>
        DateTime getCompBegFYFromDatabase(string databaseName, int intCompCode, string serverName, string appPath, int intCompanyLocCode = 0, string strSQLAuthUserID = "", string strSQLAuthPassword = "", string strSQLAuthServerName = "", string strSQLAuthPort = "");
        /// <summary>
        /// The company's database year path is given back through the out value.
        /// </summary>
        bool deleteCompany(string databaseName, int intCompanyLocCode, out string strCompDBFinYrPath);

        /// <summary>
        /// Deletes one financial year of the company (Access: the year's file; SQL Server: the year's
        /// database); refused (false, reason in errorMsg) when the company or year is not found or the
        /// year is the company's only one.
        /// </summary>
        bool deleteCompanyYear(string databaseName, int fyStartYear, out string errorMsg);
        
        /// <summary>
        /// Checked before restore or delete, which need the database free.
        /// </summary>
        bool isCompanyDatabaseInUse(string databaseName);

        /// <summary>
        /// Sets the database back to multi-user mode.
        /// </summary>
        void restoreMultiUserMode(string databaseName);

        /// <summary>
        /// Checks the creation date of the given company in the database.
        /// </summary>
        bool validateCompanyCreationDate(string databaseName, int intCompCode);

        /// <summary>
        /// Records the last login time.
        /// </summary>
        void updateLastLogin(DateTime lastLogin);

        void updateCompOptions4Config();

        /// <summary>
        /// Options come back keyed by name.
        /// </summary>
        Dictionary<string, object> getCompOptions4Config();

        /// <summary>
        /// Moves data from the old financial year start to the new one.
        /// </summary>
        bool runPostChangeFYMigration(int oldFYStartYear, int newFYStartYear, out string errorMessage);
        
        bool userExistsInCompany(string authLogin);

        /// <summary>
        /// Rebuilds the data context for the given financial year.
        /// </summary>
        void refreshDbContextForFY(int fyStartYear);
        
        /// <summary>
        /// Setup and new table builds report their status through out values.
        /// </summary>
        bool setupBusy(out string errorMessage);
        
        bool buildNewTables(out string NewTableBuildStatus);
        
        /// <summary>
        /// Key-value cache held in the company database.
        /// </summary>
        string getCacheValue(string cacheKey);
        
        /// <summary>
        /// cacheTranDate may be null.
        /// </summary>
        void upsertCache(string cacheKey, string cacheValueStr, string cacheValueType, int cacheFlag, int? cacheTranDate, string fYearFrom);

        void deleteCache(string cacheKey);

        void clearAllCache();

        void clearCacheByType(string cacheValueType);
        
        /// <summary>
        /// When the oldest entry of the company's login cache for the year was written, whatever its type
        /// (CacheServices' rows: the key names the company, the flag is the year); null when none is cached.
        /// </summary>
        DateTime? getOldestCacheDate(string compCode, int finYear);

        /// <summary>
        /// Set up and clear are called as a pair for each thread.
        /// </summary>
        void setupThreadLocalContext();

        void clearThreadLocalContext();

        /// <summary>
        /// Problems with the environment come back in environmentError while a list is still
        /// returned.
        /// </summary>
        List<CompanyInfoDTO> getCompanyList(out string environmentError, string serverName = "", string SQLLogin = "", bool listBackupFYCompForcefully = false);

        /// <summary> Find users authorized for backup </summary>
        (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isRestoreCloudBackupFlags) getUsersForBackupAuth(string companyName);

        /// <summary> Find users authorized for restore overwrite </summary>
        (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isOverwriteFlags) getUsersForRestoreOverwriteAuth(string companyName);

        /// <summary> Find users authorized for company delete </summary>
        (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isAuthorizedFlags) getSuperUserForDeleteAuth(string companyName);

        /// <summary>
        /// Checks the binding for a company, for one user, or for cloud or local.
        /// </summary>
        bool checkHDDBinding(string companyName, out string errorMsg);

        bool checkHDDBindingForUser(string companyName, string userCode, out string errorMsg);

        bool checkHDDBindingForCompany(bool isCloud, string companyName);
        
        /// <summary>
        /// Keep-alive check against the OS layer.
        /// </summary>
        void pingCompanyDatabaseOsLayer();

        /// <summary>
        /// Probes the EF and COM layers and reports the outcome.
        /// </summary>
        KeepAliveProbeOutcome probeEfAndComLayers();
        
        /// <summary>
        /// Rebuilds the data contexts and COM objects.
        /// </summary>
        RecreateContextsOutcome recreateContextsAndCom();

        /// <summary>
        /// Releases the data context.
        /// </summary>
        void disposeDbContext();
    }
}
