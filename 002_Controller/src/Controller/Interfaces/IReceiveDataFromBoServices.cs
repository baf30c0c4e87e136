/*
 * Declares lookups that a sync component calls on: master name and code conversions, last-code
 * queries, company feature flags as read-only properties, and voucher-type and series name
 * conversions. It also covers per-branch sync configuration and rights, voucher existence checks,
 * and date-validity checks. Implementations answer through return values or out parameters, and
 * none of these members take a callback.
 */
using Domain.Entities;

//This Interface created to receive methods from HubImplementation
namespace Controller.Interfaces
{
    public interface IReceiveDataFromBoServices
    {
        bool MasterNameExist(string masterName, int masterType, bool ignoreCase);
        long GetMasterLastCode();
        int MasterName2CodeIfExist(string name, int masterType);
        string MasterCode2NameIfExist(long masterCode);
        string MasterType2Name(int masterType);
        bool EnableBankReco { get; }
        bool EnableDataSyncToHo { get; }
        bool EnableDataSyncToBo { get; }
        bool ApplicableMixModeForIndia { get; }
        bool CountryIsIndia { get; }
        System.DateTime GetGstApplicableDate();
        int GetStptVatGstType(long stptSeqNo);
        bool InvVch(int vchType);
        string VchType2FullName(int vchType);
        long GetTotalRejectedCountByBo(long branchCode);
        System.Collections.Generic.List<Controller.DTOs.SyncRightDTO> GetMasterRights(long branchCode);
        Controller.DTOs.HoBoSyncConfigDTO GetBranchSyncConfig(long branchCode);
        bool CheckIfBranchWiseAccBalsReqdInHo();
        string MasterName2Series(string masterName);
        string Series2MasterName(int vchType, string seriesName);
        /// <summary>
        /// The out parameter VchCode must be assigned by every implementation before returning,
        /// whatever the bool result, as C# requires for out parameters.
        /// </summary>
        bool IsHoBoVchExistInBoHo(int vchType, long masterCode1, System.DateTime vchDate, string hoboFileNo, out long VchCode);
        bool GetVchCodeIfVchExistFromIdentityInHo(string Identity, out long VchCode);
        /// <summary>
        /// Gives a bool, with any reason in the out errorMessage, which every implementation must
        /// assign on each return.
        /// </summary>
        bool ValidDateInTran(System.DateTime vchDate, int mastType, long masterCode, string dataBaseName, Domain.Enums.SyncAction syncAction, out string errorMessage, long refCode);
        long ExtractTmpPartyCode(string tmpPartyName);
        long GetVchLastCode();
        void UpdateUnadjustedReferences();
        System.Collections.Generic.IList<long> GetBranchCodeColFromServer();
        System.Collections.Generic.IList<DTOs.BoSeriesRowDTO> GetBoSeriesColFormServer(long branchCode);
    }
}
