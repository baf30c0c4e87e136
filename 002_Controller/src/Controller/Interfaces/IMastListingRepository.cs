/*
 * Serves master listings: paged, searched and type-filtered lists, their counts and matching
 * codes, export code selection and export settings, bulk lookups, and account, sub-ledger and tax
 * queries. The count overloads take the paged list's filter arguments without offset, limit and
 * ordering, so a page and its total can be requested with the same filter.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IMastListingRepository
    {        
        // Paged + search + optional type filter
        List<Master1Entity> getMastListPaged(int maValuesType,
            int offset,int limit,string searchTerm = null, string sortColumn = null,
            int? type = null,List<int> accCodes = null,string s_CodeOrderBy = "Name",bool countSingleDigitCode = true, long? ps_SelectedAcc = null);

        // Count with same filters
        int getMastListCount(int maValuesType, string searchTerm = null,
            string sortColumn = null, int? type = null,List<int> accCodes = null, 
            long? s_SelectedAcc = null);

        /// <summary>
        /// Gives the same filtered count, and also returns a total count and an active count
        /// through out parameters.
        /// </summary>
        int getMastListCount(int maValuesType, string searchTerm, string sortColumn,int? typeFilter,
                               List<int> accCodes, out int allCount, out int activeCount, long? s_SelectedAcc = null);

        /// <summary>
        /// Returns all codes that match the filters, with no offset or limit applied.
        /// </summary>
        List<int> getAllMatchingCodes(int maValuesType, string searchTerm = null, string sortColumn = null,int? type = null,
                           List<int> accCodes = null,  long? s_SelectedAcc = null);

        /// <summary>
        /// Selects masters for export, narrowed by type, a maintenance date range and the active or
        /// inactive flags.
        /// </summary>
        List<int> getExportMasterCodes(int maValuesType, int? typeFilter = null,
                           DateTime? maintenanceDateFrom = null, DateTime? maintenanceDateTo = null, 
                           bool includeActiveOnly = false, bool includeInactiveOnly = false);

        /// <summary>
        /// Get mastconfig for export (Load Config)
        /// </summary>
        XMLExportImportConfigDTO loadMastExportConfig();

        /// <summary>
        /// Save mastconfig for export (Save Configs)
        /// </summary>
        void saveMastExportConfig(XMLExportImportConfigDTO exportConfigS);

        // Get masters by codes
        List<Master1Entity> getMastersByCodes(int maValuesType, List<int> codes);

        /// <summary>
        /// Both dictionaries are passed by ref, so the callee may replace them, not only fill them.
        /// </summary>
        MastListingBulkLookupData loadBulkLookupData(List<Master1Entity> masters, 
          int maValuesType, ref Dictionary<long, double?> rateIN, ref Dictionary<long, int?> vchType);

        Master1Entity getMaster1ByCode(int code);

        /// <summary>
        /// Either value may be null.
        /// </summary>
        bool updateMaster1I20I21(int code, short? i20Value, short? i21Value);

        List<string> getAccCodesByBSTag(int tagName);       
        List<string> getAccCodesByPLTag(int tagName);
        List<string> getAccCodesByParentGroups(List<int> parentGLs);
        /// <summary>
        /// Reads the rows for one object code; the matching save takes a list of rows and returns
        /// success.
        /// </summary>
        List<Tran3Entity> getTran3BBDetails(int objCode);
        bool saveTran3BBDetails(int objCode, List<Tran3Entity> tran3Details);
        string getConfigI30Name(int vchType);
        int getGLCodeForSubLedger(string SubLedgerCode);
        bool IsSLExistUnderGL(long SelectedItem);
        bool IfAnySLExist();
        (long acHDCode, string taxCatCode, int taxType) GetAccTaxCatCodeAndHSNCode(long code,DateTime fromDt, DateTime toDt);
    }
}
