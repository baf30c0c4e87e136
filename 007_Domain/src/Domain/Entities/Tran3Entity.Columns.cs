using System;

namespace Domain.Entities
{
    /// <summary>
    /// The bill-reference columns of Tran3 as this program reads them (the dashboard's Tran3Row names
    /// the same columns): the reference (RefCode, No), the account (MasterCode1) and second master
    /// (MasterCode2), amounts Value1/Value2, the voucher (VchCode, VchType, Date), the reference
    /// method (new reference or adjustment), RecType, TranType, CM1, approval status and due date.
    /// </summary>
    public partial class Tran3Entity
    {
        public int RefCode { get; set; }
        public int VchCode { get; set; }
        public short VchType { get; set; }
        public DateTime Date { get; set; }
        public int MasterCode1 { get; set; }
        public int MasterCode2 { get; set; }
        public int CM1 { get; set; }
        public short RecType { get; set; }
        public short TranType { get; set; }
        public short Method { get; set; }
        public short ApprovalStatus { get; set; }
        public int No { get; set; }
        public DateTime? DueDate { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
    }
}
