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
    /// branch sees). Vouchers are saved from their JSON through InvoiceService (the engine's voucher save);
    /// a master is taken as applied when the head office already holds a master of that type and name.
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

        private bool apply(SyncRecordDTO rec, out string error)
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
        {
            error = "";
            if (new MasterService().masterNameExists(rec.VmType, rec.MasterName ?? "")) return true;
            error = "Master does not exist in Head Office.";
            return false;
        }

        public bool SyncHoBoVchInBoHo(SyncRecordDTO rec, out string error)
        {
            error = "";
            var dto = string.IsNullOrWhiteSpace(rec.Payload) ? null : JsonConvert.DeserializeObject<InvoiceDTO>(rec.Payload);
            if (dto == null) { error = "Voucher data is missing."; return false; }
            if (dto.VchType == 0) dto.VchType = rec.VmType;
            long code = 0;
            return new InvoiceService().createInvoice(dto, ref error, false, 0, ref code);
        }

        private static bool notApplied(string what, out string error)
        {
            error = what + " can not be applied in Head Office by this version.";
            return false;
        }

        public bool DeleteHoBoVchInBoHo(SyncRecordDTO rec, out string error) => notApplied("Voucher deletion", out error);

        public bool UpdateHoBoBankRecoEntriesInBoHo(SyncRecordDTO rec, out string error) => notApplied("Bank reconciliation", out error);

        public bool UpdateHoBoCancelOrderEntriesInBoHo(SyncRecordDTO rec, out string error) => notApplied("Order clearance", out error);

        public bool UpdateHoBoCancelQuotationEntriesInBoHo(SyncRecordDTO rec, out string error) => notApplied("Quotation clearance", out error);

        public bool UpdateHoBoCancelIndentEntriesInBoHo(SyncRecordDTO rec, out string error) => notApplied("Indent clearance", out error);
    }
}
