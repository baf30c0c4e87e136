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
    /// from the head office for the chosen branches, or from a branch for its head office; QueueEntry queues one voucher's.
    /// </summary>
    public class DataSyncBulkBankRecoWriter
    {
        /// <summary>Head office: queues the entries for each branch.</summary>
        public BulkBankRecoResult PushToBranches(List<int> branchCodes, DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
            => queueEntries((branchCodes ?? new List<int>()).Select(b => (long)b).ToList(), SyncRecordType.HoToBoBankReco, fromDate, toDate, progress);

        /// <summary>
        /// Branch: queues the entries for the head office (0; the branch is known to it by the name or alias its
        /// data-sync configuration gives, not by a code here).
        /// </summary>
        public BulkBankRecoResult ReQueueToHeadOffice(DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
        {
            if (string.IsNullOrWhiteSpace(DataSyncBOConfigService.LoadCentralServerConfig()?.BranchCode))
                return new BulkBankRecoResult { ErrMsg = "This company does not synchronize data with a Head Office." };
            return queueEntries(new List<long> { 0 }, SyncRecordType.BoToHoBankReco, fromDate, toDate, progress);
        }

        /// <summary>
        /// One voucher's clearing date of a bank account, as the clearing-date dialog (FrmClrDate) hands it on through the
        /// engine: queued from the head office for the branch (HoToBoBankReco), or from a branch for its head office (0, as
        /// ReQueueToHeadOffice queues; BoToHoBankReco). The voucher is found by its type, series and number. False when it is not found
        /// or no clearing date of the account is kept for it.
        /// </summary>
        public bool QueueEntry(SyncRecordType recordType, long branchCode, int vchType, int seriesCode, string vchNo, int bankCode)
        {
            bool toHO = recordType == SyncRecordType.BoToHoBankReco;
            if (toHO) branchCode = 0;
            var vch = ServiceRegistry.Resolve<IInvoiceRepository>().lookupVchByVchNo(vchNo ?? "", vchType, seriesCode, DateTime.MinValue);
            if (toHO ? string.IsNullOrWhiteSpace(DataSyncBOConfigService.LoadCentralServerConfig()?.BranchCode) : branchCode == 0) return false;
            if (vch == null) return false;
            var rows = sendRows().Where(r => r.BalID == vch.Value.vchCode && r.BalBillNo == bankCode).ToList();
            foreach (var r in rows) queueRow(r, recordType, branchCode);
            return rows.Count > 0;
        }

        private static List<BankRecoSendRowDTO> sendRows()
            => ServiceRegistry.Resolve<IDataSyncBOCountRepository>().GetBankRecoSendRows() ?? new List<BankRecoSendRowDTO>();

        private static void queueRow(BankRecoSendRowDTO r, SyncRecordType recordType, long branch)
            => ServiceRegistry.Resolve<IDataSyncQueueRepository>().InsertHoToBoVoucherRow(r.BalID, (int)recordType, r.BalRef, branch,
                JsonConvert.SerializeObject(r), r.BalDate, null, null, DateTime.Now, recordType == SyncRecordType.HoToBoBankReco ? "HO" : "BO");

        private static BulkBankRecoResult queueEntries(List<long> branchCodes, SyncRecordType recordType,
            DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress)
        {
            var result = new BulkBankRecoResult();
            if (branchCodes.Count == 0) { result.ErrMsg = "No branch selected."; return result; }
            var rows = sendRows().Where(r => r.BalDate.HasValue && r.BalDate.Value.Date >= fromDate.Date && r.BalDate.Value.Date <= toDate.Date).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                var r = rows[i];
                progress?.Report(new BulkSyncProgress { Message = "Bank Reco. entry " + (i + 1) + " of " + rows.Count });
                foreach (long branch in branchCodes)
                    queueRow(r, recordType, branch);
                result.EntriesQueued++;
            }
            result.Success = true;
            return result;
        }
    }
}
