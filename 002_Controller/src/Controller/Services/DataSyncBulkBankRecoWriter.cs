using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The bank reconciliation part of the bulk voucher sync: the reconciliation entries dated from..to
    /// (IDataSyncBOCountRepository.GetBankRecoSendRows) are queued, each as JSON, in the data-sync queue -
    /// from the head office for the chosen branches, or from a branch for its head office.
    /// </summary>
    public class DataSyncBulkBankRecoWriter
    {
        /// <summary>Head office: queues the entries for each branch.</summary>
        public BulkBankRecoResult PushToBranches(List<int> branchCodes, DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
            => queueEntries((branchCodes ?? new List<int>()).Select(b => (long)b).ToList(), SyncRecordType.HoToBoBankReco, "HO", fromDate, toDate, progress);

        /// <summary>
        /// Branch: queues the entries for the head office (0; the branch is known to it by the name or alias its
        /// data-sync configuration gives, not by a code here).
        /// </summary>
        public BulkBankRecoResult ReQueueToHeadOffice(DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
        {
            if (string.IsNullOrWhiteSpace(DataSyncBOConfigService.LoadCentralServerConfig()?.BranchCode))
                return new BulkBankRecoResult { ErrMsg = "This company does not synchronize data with a Head Office." };
            return queueEntries(new List<long> { 0 }, SyncRecordType.BoToHoBankReco, "BO", fromDate, toDate, progress);
        }

        private static BulkBankRecoResult queueEntries(List<long> branchCodes, SyncRecordType recordType, string source,
            DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
        {
            var result = new BulkBankRecoResult();
            if (branchCodes.Count == 0) { result.ErrMsg = "No branch selected."; return result; }
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            var rows = (ServiceRegistry.Resolve<IDataSyncBOCountRepository>().GetBankRecoSendRows() ?? new List<BankRecoSendRowDTO>())
                .Where(r => r.BalDate.HasValue && r.BalDate.Value.Date >= fromDate.Date && r.BalDate.Value.Date <= toDate.Date).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                var r = rows[i];
                progress?.Report(new BulkSyncProgress { Message = "Bank Reco. entry " + (i + 1) + " of " + rows.Count });
                string json = JsonConvert.SerializeObject(r);
                foreach (long branch in branchCodes)
                    queue.InsertHoToBoVoucherRow(r.BalID, (int)recordType, r.BalRef, branch, json, r.BalDate, null, null, DateTime.Now, source);
                result.EntriesQueued++;
            }
            result.Success = true;
            return result;
        }
    }
}
