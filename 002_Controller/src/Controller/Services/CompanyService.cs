using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System.Data.Entity;
using System;

namespace Controller.Services
{
    /// <summary>
    /// CompanyService for the screens: each member goes to the ICompanyRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class CompanyService
    {
        private ICompanyRepository repository;

        public CompanyService()
        {
        }

        public CompanyService(ICompanyRepository repository)
        {
            this.repository = repository;
        }

        private ICompanyRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<ICompanyRepository>());

        /// <summary>The years of the company compCode (the screens pass the company code alone).</summary>
        public List<string> getAllFinYears(string compCode) => Repo.getAllFinYears(string.Empty, compCode);
        public long getCompanyDataSizeBytes(string serverName, string databaseName) => Repo.getCompanyDataSizeBytes(serverName, databaseName);
        public bool saveCompany(string databaseName, ref string message, bool createUsingTemplate, int fyStartYear, string dbPrefix = "") => Repo.saveCompany(databaseName, ref message, createUsingTemplate, fyStartYear, dbPrefix);
        /// <summary>
        /// Stores the company form's details; CompanyConfig and CompSettings are then read again, as the
        /// form compares the saved address with the one it opened with; CompSettingsSaved then tells the login cache.
        /// </summary>
        public bool modifyCompany(CompanyDTO inputCompDTO, ref string message, bool copyUsersFromLatestComp, string dbPrefix = "")
        {
            if (!Repo.modifyCompany(inputCompDTO, ref message, copyUsersFromLatestComp, dbPrefix)) return false;
            loadCompanyConfig();
            loadCompSettings();
            CompSettingsSaved?.Invoke();
            return true;
        }
        public bool isBusyMagicCompany(string databaseName) => Repo.isBusyMagicCompany(databaseName);
        public void updateDoNotMaintainStkBalDefaultValue(bool doNotMaintainStkBalDefaultValue) => Repo.updateDoNotMaintainStkBalDefaultValue(doNotMaintainStkBalDefaultValue);
        public bool createStPtTypes(int brCode, double rate1, double rate2, bool saveForMultiCust = false, bool saveForBranch = false) => Repo.createStPtTypes(brCode, rate1, rate2, saveForMultiCust, saveForBranch);
        public bool createTDSCategories() => Repo.createTDSCategories();
        public bool purgeCheckList() => Repo.purgeCheckList();
        public bool ifAuditTrailDetailedEntryExists() => Repo.ifAuditTrailDetailedEntryExists();
        public bool isCompanyDatabaseInUse(string databaseName) => Repo.isCompanyDatabaseInUse(databaseName);
        public void restoreMultiUserMode(string databaseName) => Repo.restoreMultiUserMode(databaseName);
        public bool validateCompanyCreationDate(string databaseName, int intCompCode) => Repo.validateCompanyCreationDate(databaseName, intCompCode);
        public void updateLastLogin(DateTime lastLogin) => Repo.updateLastLogin(lastLogin);
        public bool runPostChangeFYMigration(int oldFYStartYear, int newFYStartYear, out string errorMessage) => Repo.runPostChangeFYMigration(oldFYStartYear, newFYStartYear, out errorMessage);
        public bool userExistsInCompany(string authLogin) => Repo.userExistsInCompany(authLogin);
        public void refreshDbContextForFY(int fyStartYear) => Repo.refreshDbContextForFY(fyStartYear);
    }
}
