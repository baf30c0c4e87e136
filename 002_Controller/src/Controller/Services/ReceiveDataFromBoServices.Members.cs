using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The members of the branch-sync data contract: master and voucher-type names through the master
    /// helpers and services, the company's sync switches from CompSettings, and the branch's queue, series
    /// and sync configuration through the repositories registered in ServiceRegistry. Members the tree gives
    /// no rule for (and that nothing calls) throw NotSupportedException naming the member.
    /// </summary>
    public sealed partial class ReceiveDataFromBoServices
    {
        public ReceiveDataFromBoServices()
        {
            invoiceRepository = resolve<IInvoiceRepository>();
            branchSyncRepository = resolve<IBranchSyncRepository>();
            dataSyncQueueRepository = resolve<IDataSyncQueueRepository>();
            voucherNumberingRepository = resolve<IVoucherNumberingRepository>();
            mastConfigService = new MastConfigService();
            tranServices = new TranServices();
        }

        private static T resolve<T>() where T : class
            => ServiceRegistry.IsRegistered<T>() ? ServiceRegistry.Resolve<T>() : null;

        private static NotSupportedException noRule(string member)
            => new NotSupportedException("ReceiveDataFromBoServices." + member + ": the tree gives no rule for it.");

        public bool MasterNameExist(string masterName, int masterType, bool ignoreCase) => MasterHelper.MasterNameExist(masterName, masterType, ignoreCase);

        public int MasterName2CodeIfExist(string name, int masterType) => MasterHelper.MasterName2CodeIfExist(name, masterType);

        public string MasterCode2NameIfExist(long masterCode) => MasterHelper.masterCode2NameIfExist(masterCode);

        public string MasterType2Name(int masterType) => mastConfigService.MasterType2Name(masterType);

        public bool EnableBankReco => CompSettings.EnableBankReco;

        public bool EnableDataSyncToHo => CompSettings.EnableDataSyncToHO;

        public bool EnableDataSyncToBo => CompSettings.EnableDataSyncToBO;

        public bool CountryIsIndia => CompSettings.Country == COUNTRY.INDIA;

        public bool ApplicableMixModeForIndia => throw noRule(nameof(ApplicableMixModeForIndia));

        public DateTime GetGstApplicableDate() => throw noRule(nameof(GetGstApplicableDate));

        public int GetStptVatGstType(long stptSeqNo) => throw noRule(nameof(GetStptVatGstType));

        public bool InvVch(int vchType) => GSTFunc.InvVch(vchType);

        public string VchType2FullName(int vchType) => tranServices.VchType2FullName(vchType);

        /// <summary>Rows of the branch that the head office rejected.</summary>
        public long GetTotalRejectedCountByBo(long branchCode) => dataSyncQueueRepository.GetXmlCountInHoRejectedByBo(branchCode);

        public List<SyncRightDTO> GetMasterRights(long branchCode) => GetBranchSyncConfig(branchCode)?.MasterSyncRights;

        /// <summary>
        /// The branch's sync configuration as the branch keeps it: the HO-offline config row that the branch
        /// configuration screen saves ("1;" or "0;" and BOOfflineConfigCodec's JSON); null when none is saved.
        /// </summary>
        public HoBoSyncConfigDTO GetBranchSyncConfig(long branchCode)
        {
            string saved = ServiceRegistry.Resolve<IDataSyncBORepository>().LoadHOOfflineConfigStr() ?? "";
            int sep = saved.IndexOf(';');
            string json = sep >= 0 ? saved.Substring(sep + 1) : saved;
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<HoBoSyncConfigDTO>(json);
        }

        public bool CheckIfBranchWiseAccBalsReqdInHo() => branchSyncRepository.AnyAccountRequiresBranchwiseBal();

        public string MasterName2Series(string masterName) => MasterHelper.MasterName2Series(masterName);

        public string Series2MasterName(int vchType, string seriesName) => MasterHelper.series2MasterName(vchType, seriesName);

        public long GetMasterLastCode() => throw noRule(nameof(GetMasterLastCode));

        public long GetVchLastCode() => throw noRule(nameof(GetVchLastCode));

        public bool IsHoBoVchExistInBoHo(int vchType, long masterCode1, DateTime vchDate, string hoboFileNo, out long VchCode)
            => throw noRule(nameof(IsHoBoVchExistInBoHo));

        public bool GetVchCodeIfVchExistFromIdentityInHo(string Identity, out long VchCode)
            => throw noRule(nameof(GetVchCodeIfVchExistFromIdentityInHo));

        public bool ValidDateInTran(DateTime vchDate, int mastType, long masterCode, string dataBaseName, Domain.Enums.SyncAction syncAction, out string errorMessage, long refCode)
            => throw noRule(nameof(ValidDateInTran));

        public long ExtractTmpPartyCode(string tmpPartyName) => throw noRule(nameof(ExtractTmpPartyCode));

        public void UpdateUnadjustedReferences() => ServiceRegistry.Resolve<IDataSyncBOCountRepository>().UpdateUnadjustedReferences();

        public IList<long> GetBranchCodeColFromServer() => dataSyncQueueRepository.GetBranchCodeColFromServer().ToList();

        public IList<BoSeriesRowDTO> GetBoSeriesColFormServer(long branchCode) => dataSyncQueueRepository.ReadBoVoucherSeries(branchCode).ToList();
    }
}
