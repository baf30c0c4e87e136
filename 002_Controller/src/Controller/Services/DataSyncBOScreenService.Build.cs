using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// The Data Sync BO screen's figures in one pass: what this branch still has to send (masters not yet
    /// synced, by master type; vouchers not yet synced and those deleted since they were sent, by voucher type,
    /// and those without a number) from IDataSyncBOCountRepository, the bank reconciliation entries queued for
    /// the head office, and what the head office holds for the branch (counts and rejected rows)
    /// from the head office through DataSyncBOEngine.
    /// </summary>
    public partial class DataSyncBOScreenService
    {
        private static IDataSyncBOCountRepository countRepo => ServiceRegistry.Resolve<IDataSyncBOCountRepository>();

        public DataSyncBOScreenResult BuildScreenData(CentralServerConfigDTO cfg)
        {
            var r = new DataSyncBOScreenResult
            {
                MasterSend = new Dictionary<int, int>(), MasterReceive = new Dictionary<int, int>(),
                VoucherSend = new Dictionary<int, VoucherSyncCountDTO>(), VoucherReceive = new Dictionary<int, VoucherSyncCountDTO>(),
                SendMasterCodesByType = new Dictionary<int, List<long>>(), SendVoucherRowsByType = new Dictionary<int, List<SendVchRowDTO>>(),
                SendDeletedVouchers = new List<DeletedVchRowDTO>(), Rejected = new List<RejectedRowDTO>(),
                UnNumbered = new List<SendVchRowDTO>(), UnTagged = new List<SeriesCountRowDTO>(), UnApproved = new List<SeriesCountRowDTO>()
            };
            var repo = countRepo;
            foreach (short type in repo.GetSendMasterCandidateTypes())
            {
                var codes = repo.GetSendMasterCodes(type);
                if (codes.Count == 0) continue;
                r.SendMasterCodesByType[type] = codes;
                r.MasterSend[type] = codes.Count;
            }
            foreach (var v in repo.GetSendVoucherCandidates(0))
            {
                if (string.IsNullOrWhiteSpace(v.VoucherNo)) r.UnNumbered.Add(v);
                if (!r.SendVoucherRowsByType.TryGetValue(v.VchType, out var rows))
                    r.SendVoucherRowsByType[v.VchType] = rows = new List<SendVchRowDTO>();
                rows.Add(v);
                if (!r.VoucherSend.TryGetValue(v.VchType, out var c)) r.VoucherSend[v.VchType] = c = new VoucherSyncCountDTO();
                c.Count++;
            }
            foreach (var d in repo.GetDeletedVoucherRows(0))
            {
                r.SendDeletedVouchers.Add(d);
                if (!r.VoucherSend.TryGetValue(d.DELVOUCHERTYPE, out var c)) r.VoucherSend[d.DELVOUCHERTYPE] = c = new VoucherSyncCountDTO();
                c.DeletionCount++;
            }
            r.SendBankReco = ServiceRegistry.Resolve<IDataSyncQueueRepository>().ReadRowsToSend(0, false).Count(q => q.RecordType == Domain.Enums.SyncRecordType.BoToHoBankReco);
            r.HasDataToSend = r.MasterSend.Values.Any(c => c > 0) || r.VoucherSend.Values.Any(v => v.Count > 0 || v.DeletionCount > 0) || r.SendBankReco > 0;

            var reply = new DataSyncBOEngine().Call(cfg, DataSyncConstants.SC_DS_GET_RECEIVE_COUNTS, out string err);
            if (reply == null)
            {
                r.ErrMsg = err;
                return r;
            }
            foreach (var kv in reply.MasterCounts ?? new Dictionary<int, int>()) r.MasterReceive[kv.Key] = kv.Value;
            foreach (var kv in reply.VoucherCounts ?? new Dictionary<int, VoucherSyncCountDTO>()) r.VoucherReceive[kv.Key] = kv.Value;
            r.Rejected.AddRange(reply.Rejected ?? new List<RejectedRowDTO>());
            r.HasDataToReceive = r.MasterReceive.Values.Any(c => c > 0) || r.VoucherReceive.Values.Any(v => v.Count > 0 || v.DeletionCount > 0);
            r.Validated = true;
            return r;
        }

        /// <summary>
        /// Data sync is not open to a demo copy (the caller shows "Invalid Copy !" with the reason).
        /// </summary>
        public bool IsTransactionInsideDemoRange(out string message)
        {
            message = "";
            if (!GlobalVars.DEMO_COPY) return true;
            message = "Data Synchronization is not available in the demo copy.";
            return false;
        }

        /// <summary>
        /// Marks the rejected records to be sent again: each rejected voucher, and the masters of each rejected
        /// master's type (Type 1 = master).
        /// </summary>
        public void ReArmRejected(IEnumerable<RejectedRowDTO> rejected)
        {
            var repo = countRepo;
            foreach (var r in rejected ?? Enumerable.Empty<RejectedRowDTO>())
                if (r.Type != 1) repo.ReArmVoucherSync(r.Code);
            foreach (int type in (rejected ?? Enumerable.Empty<RejectedRowDTO>()).Where(r => r.Type == 1).Select(r => r.VMType).Distinct())
                repo.ReArmMastersByType(0, type);
        }
    }
}
