using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// The head office's side of the data sync (IDataSyncEngine, used by the HO data-sync screen): takes the
    /// records a branch queued in the DataSync queue (IDataSyncQueueRepository), applies them one by one,
    /// drops each applied record from the queue and marks each refused one with the reason (a rejection the
    /// branch sees). A master is created or modified from its record through its service
    /// (DataSyncBOTransferService.applyMaster); a voucher is saved from its JSON through InvoiceService, the
    /// voucher saved from an earlier sending of it modified (IDataSyncQueueRepository.GetSyncedVchCode);
    /// deletions go through InvoiceService.delete, bank reconciliation through the ledger's reconcile
    /// (IMasterServiceRepository.updateReconStatusInLedger), order, quotation and indent cancellations through
    /// InvoiceService.cancelInvoice. A branch applies what it receives from the head office the same way.
    /// With a central server setting, ExchangeWithBranches first moves the records through the data-sync service.
    /// </summary>
    public class HoDataSyncEngine : IDataSyncEngine
    {
        private static IDataSyncQueueRepository queue => ServiceRegistry.Resolve<IDataSyncQueueRepository>();

        private readonly List<string> errorLines = new List<string>();
        private long branchCode;

        public IReadOnlyList<string> ErrorFileLines => errorLines;

        public bool RejFound { get; private set; }

        /// <summary>True when the branch has records in the queue.</summary>
        public bool LoadCurrentBranchMaster(long branchCode)
        {
            this.branchCode = branchCode;
            return branchCode > 0 && queue.GetBranchCodeColFromServer().Contains(branchCode);
        }

        /// <summary>The branch's voucher series that the head office has no series of that name for.</summary>
        public bool CheckVchSeriesConfigOfBo(out IReadOnlyList<string> invalidNames, IProgress<SyncProgressDTO> progress, CancellationToken ct)
        {
            var masters = new MasterService();
            var missing = new List<string>();
            foreach (var s in queue.ReadBoVoucherSeries(branchCode))
            {
                if (ct.IsCancellationRequested) break;
                if (!string.IsNullOrWhiteSpace(s.Description) && !masters.masterNameExists((int)MasterType.Series, s.Description))
                    missing.Add(s.Description);
            }
            invalidNames = missing;
            return missing.Count == 0;
        }

        public void DeleteRejectedDataByBo(IReadOnlyList<SyncRecordDTO> rejectedRecords, IProgress<SyncProgressDTO> progress, CancellationToken ct)
        {
            foreach (var r in rejectedRecords ?? new List<SyncRecordDTO>())
            {
                if (ct.IsCancellationRequested) break;
                queue.DeleteSyncedDataFromDataSync(r);
                progress?.Report(new SyncProgressDTO { Record = r, Saved = true });
            }
        }

        public SyncBatchDTO LoadSyncBatch(long branchCode, Func<string, bool> passwordResolver = null)
        {
            var batch = new SyncBatchDTO { BranchCode = branchCode };
            var rows = queue.ReadPendingRows(branchCode);
            batch.Records.AddRange(rows.Where(r => r.Kind == SyncEntityKind.Master));
            batch.Records.AddRange(rows.Where(r => r.Kind != SyncEntityKind.Master));
            return batch;
        }

        public void SyncXmlInHo(SyncBatchDTO batch, IProgress<SyncProgressDTO> progress, CancellationToken ct)
        {
            errorLines.Clear();
            RejFound = false;
            if (batch == null) return;
            long saved = 0, rejected = 0, total = batch.Records.Count;
            foreach (var rec in batch.Records)
            {
                if (ct.IsCancellationRequested) break;
                bool ok = apply(rec, out string error);
                if (ok)
                {
                    queue.DeleteSyncedDataFromDataSync(rec);
                    saved++;
                }
                else
                {
                    queue.UpdateDataSyncForSaveError(error, rec);
                    RejFound = true;
                    rejected++;
                    errorLines.Add((rec.Kind == SyncEntityKind.Master ? "Master '" + rec.MasterName : "Voucher '" + rec.VchNo) + "' : " + error);
                }
                progress?.Report(new SyncProgressDTO { Record = rec, Saved = ok, SaveCount = saved, RejCount = rejected, Total = total });
            }
            progress?.Report(new SyncProgressDTO { Done = true, SaveCount = saved, RejCount = rejected, Total = total });
        }

        internal bool apply(SyncRecordDTO rec, out string error)
        {
            if (rec.Kind == SyncEntityKind.Master) return SyncHoBoMastInBoHo(rec, out error);
            switch (rec.RecordType)
            {
                case SyncRecordType.BoDeleted:
                case SyncRecordType.HoDeleted: return DeleteHoBoVchInBoHo(rec, out error);
                case SyncRecordType.HoToBoBankReco:
                case SyncRecordType.BoToHoBankReco: return UpdateHoBoBankRecoEntriesInBoHo(rec, out error);
                case SyncRecordType.HoToBoCancelOrder:
                case SyncRecordType.BoToHoCancelOrder: return UpdateHoBoCancelOrderEntriesInBoHo(rec, out error);
                case SyncRecordType.HoToBoCancelQuotation:
                case SyncRecordType.BoToHoCancelQuotation: return UpdateHoBoCancelQuotationEntriesInBoHo(rec, out error);
                case SyncRecordType.HoToBoCancelIndent:
                case SyncRecordType.BoToHoCancelIndent: return UpdateHoBoCancelIndentEntriesInBoHo(rec, out error);
                default: return SyncHoBoVchInBoHo(rec, out error);
            }
        }

        public bool SyncHoBoMastInBoHo(SyncRecordDTO rec, out string error)
            => DataSyncBOTransferService.applyMaster(rec.VmType, rec.MasterName ?? "", rec.Payload, out error);

        public bool SyncHoBoVchInBoHo(SyncRecordDTO rec, out string error)
        {
            error = "";
            var dto = string.IsNullOrWhiteSpace(rec.Payload) ? null : JsonConvert.DeserializeObject<InvoiceDTO>(DataSyncBOTransferService.withoutLocalCodes(rec.Payload));
            if (dto == null) { error = "Voucher data is missing."; return false; }
            if (dto.VchType == 0) dto.VchType = rec.VmType;
            long code = syncedVchCode(rec);
            if (!new InvoiceService().createInvoice(dto, ref error, code > 0, code > 0 ? 5 : 0, ref code)) return false;
            queue.SetSyncedVchCode(branchCode, rec.I_Objectid, code);
            return true;
        }

        /// <summary>The voucher here saved from the record's voucher; 0 when none (or it is gone).</summary>
        private long syncedVchCode(SyncRecordDTO rec)
        {
            long code = queue.GetSyncedVchCode(branchCode, rec.I_Objectid);
            return code > 0 && ServiceRegistry.Resolve<IInvoiceRepository>().vchCodeExist(code) ? code : 0;
        }

        private long syncedVchCode(SyncRecordDTO rec, out string error)
        {
            long code = syncedVchCode(rec);
            error = code > 0 ? "" : "Voucher not found.";
            return code;
        }

        public bool DeleteHoBoVchInBoHo(SyncRecordDTO rec, out string error)
        {
            long code = syncedVchCode(rec, out error);
            if (code == 0 || !new InvoiceService().delete(code, rec.VmType, ref error)) return false;
            queue.SetSyncedVchCode(branchCode, rec.I_Objectid, 0);
            return true;
        }

        /// <summary>The record carries a BankRecoSendRowDTO (IDataSyncBOCountRepository.GetBankRecoSendRows).</summary>
        public bool UpdateHoBoBankRecoEntriesInBoHo(SyncRecordDTO rec, out string error)
        {
            long code = syncedVchCode(rec, out error);
            if (code == 0) return false;
            var row = string.IsNullOrWhiteSpace(rec.Payload) ? new BankRecoSendRowDTO() : JsonConvert.DeserializeObject<BankRecoSendRowDTO>(rec.Payload);
            try
            {
                ServiceRegistry.Resolve<IMasterServiceRepository>().updateReconStatusInLedger(true, "", code, VoucherConstants.T2_ACC_DATA, 17,
                    row.BalPaidInDate ?? rec.Date);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>The voucher is cancelled, its reason (I_Narration) kept as the narration.</summary>
        private bool cancel(SyncRecordDTO rec, out string error)
        {
            long code = syncedVchCode(rec, out error);
            return code > 0 && new InvoiceService().cancelInvoice(code, rec.I_Narration ?? "", rec.VmType, ref error);
        }

        public bool UpdateHoBoCancelOrderEntriesInBoHo(SyncRecordDTO rec, out string error) => cancel(rec, out error);

        public bool UpdateHoBoCancelQuotationEntriesInBoHo(SyncRecordDTO rec, out string error) => cancel(rec, out error);

        public bool UpdateHoBoCancelIndentEntriesInBoHo(SyncRecordDTO rec, out string error) => cancel(rec, out error);

        /// <summary>
        /// The head office's exchange with the data-sync service its central server setting names (WebIIS: the
        /// service's head-office address; a Central Server IP: that service's /HO side): for each branch, under its
        /// name, its alias and its code (the service knows a branch by the one its data-sync configuration names), the
        /// rows queued for it are sent
        /// (IDataSyncQueueRepository.ReadRowsToSend), and the records the branch sent are queued under its code and
        /// acknowledged; the rows sent leave the queue once every branch has had them. Without a server setting the
        /// branches' records reach the queue directly and there is nothing to exchange. False with the reason when
        /// the service can not be reached or refuses.
        /// </summary>
        public bool ExchangeWithBranches(CentralServerConfigDTO cfg, out string err)
        {
            err = "";
            string url = DataSyncBOEngine.ServerUrl(cfg);
            if (url == null) return true;
            // A Central Server IP names the service the branches post to; the head office's side is its /HO.
            if (!(cfg.WebIIS ?? "").Trim().StartsWith("http", StringComparison.OrdinalIgnoreCase)) url += "/HO";
            var engine = new DataSyncBOEngine();
            var sent = new HashSet<long>();
            foreach (var b in ServiceRegistry.Resolve<IBranchRepository>().getBranchList())
            foreach (string key in new[] { b.Name, b.Alias, b.Code.ToString() }.Where(k => !string.IsNullOrWhiteSpace(k)).Select(k => k.Trim()).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var branch = new CentralServerConfigDTO
                {
                    WebIIS = url, CentralSvrIP = cfg.CentralSvrIP, WebService = cfg.WebService, CompanyCode = cfg.CompanyCode,
                    SvrUserName = cfg.SvrUserName, UserName = cfg.UserName, SvrPassword = cfg.SvrPassword, BranchCode = key
                };
                var rows = queue.ReadRowsToSend(b.Code, true);
                if (rows.Count > 0 && engine.Call(branch, DataSyncConstants.SC_DS_SEND_DATA, out err, rows.ToList()) == null) return false;
                sent.UnionWith(rows.Select(r => (long)r.I_SeqOrder));
                var reply = engine.Call(branch, DataSyncConstants.SC_DS_RECEIVE_DATA, out err);
                if (reply == null) return false;
                var taken = new List<string>();
                foreach (var rec in reply.Records ?? new List<SyncRecordDTO>())
                {
                    queue.InsertReceivedRow(b.Code, rec);
                    if (!string.IsNullOrEmpty(rec.I_GuidNo)) taken.Add(rec.I_GuidNo);
                }
                if (taken.Count > 0 && engine.Call(branch, DataSyncConstants.SC_DS_ACK_RECEIVED, out err, uids: taken) == null) return false;
            }
            foreach (long syncNo in sent) queue.DeleteSyncRecordFromDataSync(syncNo);
            return true;
        }
    }
}
