/*
 * Data sync engine: loads a branch master and a sync batch, which may resolve passwords through a
 * callback. It then applies master, voucher, delete, bank reconciliation and cancellation records
 * one at a time, each giving a bool and an error text. Error lines and a rejection flag are
 * exposed as read-only properties.
 */
using Controller.DTOs;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Controller.Interfaces
{
    public interface IDataSyncEngine
    {
        bool LoadCurrentBranchMaster(long branchCode);
        /// <summary>
        /// The long-running steps take a progress reporter and a cancellation token; this one also
        /// returns the invalid series names.
        /// </summary>
        bool CheckVchSeriesConfigOfBo(out IReadOnlyList<string> invalidNames, IProgress<SyncProgressDTO> progress, CancellationToken ct);

        void DeleteRejectedDataByBo(IReadOnlyList<SyncRecordDTO> rejectedRecords, IProgress<SyncProgressDTO> progress, CancellationToken ct);

        /// <summary>
        /// The batch return type is nullable, so callers must handle null; passwordResolver is
        /// optional and defaults to null.
        /// </summary>
        SyncBatchDTO? LoadSyncBatch(long branchCode, System.Func<string, bool>? passwordResolver = null);

        bool SyncHoBoMastInBoHo(SyncRecordDTO rec, out string error);

        bool SyncHoBoVchInBoHo(SyncRecordDTO rec, out string error);
        bool DeleteHoBoVchInBoHo(SyncRecordDTO rec, out string error);

        System.Collections.Generic.IReadOnlyList<string> ErrorFileLines { get;  }

        bool RejFound { get; }

        bool UpdateHoBoBankRecoEntriesInBoHo(SyncRecordDTO rec, out string error);

        bool UpdateHoBoCancelOrderEntriesInBoHo(SyncRecordDTO rec, out string error);

        bool UpdateHoBoCancelQuotationEntriesInBoHo(SyncRecordDTO rec, out string error);

        bool UpdateHoBoCancelIndentEntriesInBoHo(SyncRecordDTO rec, out string error);

        /// <summary>
        /// Works on a whole batch and, like the other long-running steps, reports progress and
        /// honours cancellation.
        /// </summary>
        void SyncXmlInHo(SyncBatchDTO batch, IProgress<SyncProgressDTO> progress, CancellationToken ct);
    }
}
