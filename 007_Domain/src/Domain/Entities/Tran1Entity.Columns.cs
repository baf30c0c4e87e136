using System;

namespace Domain.Entities
{
    /// <summary>
    /// The voucher header columns of Tran1 as this program reads them beyond those in Tran1Entity.cs
    /// (the dashboard's Tran1Row names them): sale/purchase amount, second master, CM1, tran type,
    /// approval status, currency conversion rate, e-invoice acknowledgement number and GST record type.
    /// </summary>
    public partial class Tran1Entity
    {
        public double VchSalePurcAmt { get; set; }
        public int MasterCode2 { get; set; }
        public int CM1 { get; set; }
        public short TranType { get; set; }
        public short ApprovalStatus { get; set; }
        public double CurConRate { get; set; }
        public string EInvAckNo { get; set; }
        public short GSTRectype { get; set; }
    }
}
