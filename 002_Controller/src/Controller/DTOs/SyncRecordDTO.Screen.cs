using System;
using Domain.Enums;

namespace Controller.DTOs
{
    /// <summary>
    /// The names the data sync screens read a queued record by: its kind, date, master/voucher type and
    /// name stand over the queue columns; the voucher number and series are kept with the record.
    /// </summary>
    public partial class SyncRecordDTO
    {
        public SyncEntityKind Kind { get => I_LedgerType; set => I_LedgerType = value; }
        public DateTime Date { get => I_Date; set => I_Date = value; }
        public int VmType { get => I_Type; set => I_Type = value; }
        public string MasterName { get => I_Name; set => I_Name = value; }
        public string VchNo { get; set; }
        public long VchSrCode { get; set; }
        public string VchSrName { get; set; }
    }
}
