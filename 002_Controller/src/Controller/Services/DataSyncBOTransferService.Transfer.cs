using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;

namespace Controller.Services
{
    /// <summary>
    /// Moves data between this branch office and its head office through DataSyncBOEngine. Send: the masters
    /// (with their whole record) and vouchers (with the voucher's JSON) the screen data lists as not yet synced
    /// go to the head office, type by type, and are marked synced once the head office has taken them; then the
    /// vouchers deleted since they were sent, and the entries queued for the head office (bank reconciliation).
    /// Receive: the records the head office holds for the branch are applied as the head office applies a
    /// branch's (HoDataSyncEngine: masters through their services, vouchers through InvoiceService) and marked
    /// synced; one that can not be applied stays in the branch's DataSync queue and goes back to the head office
    /// as rejected by the branch, with the reason. What was taken is acknowledged to the head office. Each step
    /// is written to the log callback; ToQuit stops between steps.
    /// </summary>
    public partial class DataSyncBOTransferService
    {
        /// <summary>Asked between steps; true stops the transfer (the user pressed Esc).</summary>
        public Func<bool> ToQuit { get; set; }

        /// <summary>How many records the last call sent and received.</summary>
        public int SentCount { get; private set; }
        public int ReceivedCount { get; private set; }

        private readonly DataSyncBOEngine engine = new DataSyncBOEngine();

        private bool quit(ref string err)
        {
            if (ToQuit == null || !ToQuit()) return false;
            err = "Data synchronization aborted by user.";
            return true;
        }

        public bool SendToHO(CentralServerConfigDTO cfg, DataSyncBOScreenResult data, ref string err, Action<string> log = null)
        {
            SentCount = 0;
            if (data == null) return true;
            var countRepo = ServiceRegistry.Resolve<IDataSyncBOCountRepository>();
            var queueRepo = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            var invoiceRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
            foreach (var kv in data.SendMasterCodesByType ?? new Dictionary<int, List<long>>())
            {
                if (quit(ref err)) return false;
                if (kv.Value.Count == 0) continue;
                var names = queueRepo.GetMasterCodeNameMap((short)kv.Key);
                var records = kv.Value.Select(code => new SyncRecordDTO
                {
                    RecordType = SyncRecordType.BoToHo, Kind = SyncEntityKind.Master, VmType = kv.Key, I_Objectid = code,
                    MasterName = names != null && names.TryGetValue((int)code, out var n) ? n : ""
                }).ToList();
                foreach (var r in records) r.Payload = masterRecord(kv.Key, r.MasterName);
                if (engine.Call(cfg, DataSyncConstants.SC_DS_SEND_DATA, out string e, records) == null) { err = e; log?.Invoke(e); return false; }
                countRepo.MarkMastersSynced(kv.Value);
                SentCount += records.Count;
                log?.Invoke("Sent " + records.Count + " master(s) of type " + kv.Key);
            }
            foreach (var kv in data.SendVoucherRowsByType ?? new Dictionary<int, List<SendVchRowDTO>>())
            {
                if (quit(ref err)) return false;
                if (kv.Value.Count == 0) continue;
                var records = kv.Value.Select(v => new SyncRecordDTO
                {
                    RecordType = SyncRecordType.BoToHo, Kind = SyncEntityKind.Voucher, VmType = v.VchType, I_Objectid = v.VchCode,
                    VchNo = v.VoucherNo, Date = v.Date, VchSrName = v.SeriesName,
                    Payload = invoiceRepo.getInvoiceByCode(v.VchCode)   // the voucher as JSON, saved as such at the head office
                }).ToList();
                if (engine.Call(cfg, DataSyncConstants.SC_DS_SEND_DATA, out string e, records) == null) { err = e; log?.Invoke(e); return false; }
                countRepo.MarkVouchersSynced(kv.Value.Select(v => v.VchCode).ToList());
                SentCount += records.Count;
                log?.Invoke("Sent " + records.Count + " voucher(s) of type " + kv.Key);
            }
            var deleted = (data.SendDeletedVouchers ?? new List<DeletedVchRowDTO>()).Select(d => new SyncRecordDTO
            {
                RecordType = SyncRecordType.BoDeleted, ActionType = SyncAction.Delete, Kind = SyncEntityKind.Voucher,
                VmType = d.DELVOUCHERTYPE, I_Objectid = d.DELRECORDID, Date = d.DELVOUCHERDATE ?? DateTime.MinValue
            }).ToList();
            if (deleted.Count > 0)
            {
                if (quit(ref err)) return false;
                if (engine.Call(cfg, DataSyncConstants.SC_DS_SEND_DATA, out string e, deleted) == null) { err = e; log?.Invoke(e); return false; }
                foreach (var d in deleted) countRepo.ReArmVoucherSync(d.I_Objectid);   // the deletion is sent: its mark goes
                SentCount += deleted.Count;
                log?.Invoke("Sent " + deleted.Count + " voucher deletion(s)");
            }
            var queued = queueRepo.ReadRowsToSend(0, false);
            if (queued.Count > 0)
            {
                if (quit(ref err)) return false;
                if (engine.Call(cfg, DataSyncConstants.SC_DS_SEND_DATA, out string e, queued.ToList()) == null) { err = e; log?.Invoke(e); return false; }
                foreach (var q in queued) queueRepo.DeleteSyncRecordFromDataSync(q.I_SeqOrder);
                SentCount += queued.Count;
                log?.Invoke("Sent " + queued.Count + " queued entries");
            }
            log?.Invoke("Data sent to Head Office: " + SentCount + " record(s).");
            return true;
        }

        public bool ReceiveFromHO(CentralServerConfigDTO cfg, ref string err, Action<string> log = null)
        {
            ReceivedCount = 0;
            if (quit(ref err)) return false;
            var reply = engine.Call(cfg, DataSyncConstants.SC_DS_RECEIVE_DATA, out string e);
            if (reply == null) { err = e; log?.Invoke(e); return false; }
            var queueRepo = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            var countRepo = ServiceRegistry.Resolve<IDataSyncBOCountRepository>();
            var applier = new HoDataSyncEngine();
            var taken = new List<string>();
            var refused = new List<SyncRecordDTO>();
            bool aborted = false;
            // Masters first: the vouchers name them.
            foreach (var rec in (reply.Records ?? new List<SyncRecordDTO>()).OrderBy(r => r.Kind == SyncEntityKind.Master ? 0 : 1).ToList())
            {
                if (quit(ref err)) { aborted = true; break; }
                string what = rec.Kind == SyncEntityKind.Master ? "master '" + rec.MasterName + "'" : "voucher '" + rec.VchNo + "'";
                if (!string.IsNullOrEmpty(rec.I_GuidNo)) taken.Add(rec.I_GuidNo);
                ReceivedCount++;
                if (applier.apply(rec, out string why))
                {
                    // What came from the head office is not sent back to it.
                    if (rec.Kind == SyncEntityKind.Master) countRepo.MarkMastersSynced(new List<long> { MasterHelper.MasterName2CodeIfExist(rec.MasterName, rec.VmType) });
                    else if (rec.RecordType == SyncRecordType.HoToBo) countRepo.MarkVouchersSynced(new List<long> { queueRepo.GetSyncedVchCode(0, rec.I_Objectid) });
                    log?.Invoke("Received " + what);
                    continue;
                }
                rec.I_Narration = why;
                queueRepo.InsertReceivedRow(0, rec);   // kept as from the head office (0): the branch is known by name, not by a code here
                rec.RecordType = SyncRecordType.BoRejected;
                rec.I_GuidNo = null;
                refused.Add(rec);
                log?.Invoke("Could not save " + what + ": " + why);
            }
            // The head office learns what the branch could not save, with the reason.
            if (refused.Count > 0 && engine.Call(cfg, DataSyncConstants.SC_DS_SEND_DATA, out e, refused) == null)
            {
                err = e; log?.Invoke(e); return false;
            }
            // The head office drops what the branch has taken, also when the user stopped half way.
            if (taken.Count > 0 && engine.Call(cfg, DataSyncConstants.SC_DS_ACK_RECEIVED, out e, uids: taken) == null)
            {
                err = e; log?.Invoke(e); return false;
            }
            log?.Invoke("Data received from Head Office: " + ReceivedCount + " record(s).");
            return !aborted;
        }

        /// <summary>
        /// Send, then receive. beforeTransfer (the screen's last checks) runs first; false from it cancels.
        /// </summary>
        public bool SendReceive(CentralServerConfigDTO cfg, DataSyncBOScreenResult data, ref string err, Action<string> log = null, Func<bool> beforeTransfer = null)
        {
            if (beforeTransfer != null && !beforeTransfer()) return false;
            return SendToHO(cfg, data, ref err, log) && ReceiveFromHO(cfg, ref err, log);
        }
    }
}
