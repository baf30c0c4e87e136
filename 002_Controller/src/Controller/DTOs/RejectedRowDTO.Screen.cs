using System;

namespace Controller.DTOs
{
    /// <summary>
    /// A record the head office rejected, as the Data Sync BO screen lists it: its queue id on the head
    /// office (Uid), kind (Type 1 = master, else voucher), master / voucher type, name or series and number,
    /// date and the head office's error text (Uid, Type, MasterName and StrError stand over RecordID, EntityType,
    /// RecordName and Reason).
    /// </summary>
    public partial class RejectedRowDTO
    {
        public string Uid { get => RecordID; set => RecordID = value; }
        public int Type { get => EntityType; set => EntityType = value; }
        public int VMType { get; set; }
        public long Code { get; set; }
        public string MasterName { get => RecordName; set => RecordName = value; }
        public string VchSrName { get; set; }
        public string VchNo { get; set; }
        public DateTime? Date { get; set; }
        public string StrError { get => Reason; set => Reason = value; }
    }
}
