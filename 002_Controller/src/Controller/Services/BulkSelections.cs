using System;
using System.Collections.Generic;

namespace Controller.Services
{
    /// <summary>A master group chosen for a bulk master sync.</summary>
    public class BulkMasterSelection
    {
        public int MasterType { get; set; }
        /// <summary>The group whose masters (and those of its sub-groups) are sent; 0 for every master of the type.</summary>
        public int GrpCode { get; set; }
        /// <summary>The master type's name as the screen shows it (for prompts and the log).</summary>
        public string Name { get; set; }
    }

    /// <summary>What a bulk master push to the branches did.</summary>
    public class BulkMasterWriteResult
    {
        public bool Success { get; set; }
        public string ErrMsg { get; set; }
        /// <summary>Masters queued for the branches.</summary>
        public int MastersResolved { get; set; }
        /// <summary>The log of the push written to disk; null when none was written.</summary>
        public string LogFilePath { get; set; }
    }

    /// <summary>A voucher type/series chosen for a bulk voucher sync.</summary>
    public class BulkVoucherSelection
    {
        public int VchType { get; set; }
        /// <summary>The voucher type's name as the screen shows it (for prompts and the log).</summary>
        public string Name { get; set; }
        /// <summary>The series to send; null for every series of the type.</summary>
        public List<long> SeriesCodes { get; set; }
    }

    /// <summary>What a bulk voucher push to the branches did.</summary>
    public class BulkVoucherWriteResult
    {
        /// <summary>False when the push failed (reason in ErrMsg).</summary>
        public bool Success { get; set; } = true;
        /// <summary>True when the push was stopped before it finished (reason in ErrMsg).</summary>
        public bool Aborted { get; set; }
        public string ErrMsg { get; set; }
        public int VouchersQueued { get; set; }
        /// <summary>Vouchers not sent because no chosen branch has the right to receive them or their series is not tagged to it.</summary>
        public int SkippedNoRight { get; set; }
        /// <summary>Vouchers queued per voucher type name.</summary>
        public Dictionary<string, int> SyncedByType { get; set; } = new Dictionary<string, int>();
        /// <summary>The log of the push written to disk; null when none was written.</summary>
        public string LogFilePath { get; set; }
    }

    /// <summary>Result of the bank reconciliation part of a bulk voucher sync.</summary>
    public partial class BulkBankRecoResult
    {
    }
}
