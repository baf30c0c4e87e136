using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The EWayBillVchDTO members the program reads and sets.
    /// </summary>
    public partial class EWayBillVchDTO
    {
        public string PartyName { get; set; }
        public int VchCode { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public string VchSeries { get; set; }
        public int VchTypeCode { get; set; }
        // The voucher's amount and its e-invoice / transport details, as the e-way bill voucher lists show them.
        public double Amount { get; set; }
        public string EInvAckNo { get; set; }
        public DateTime? EInvAckDate { get; set; }
        public string EInvIRN { get; set; }
        public bool CombinedEInvEWB { get; set; }
        public string QRCode { get; set; }
        public string TransportName { get; set; }
        public string GRRRNo { get; set; }
        public DateTime? GRRRDate { get; set; }
        public string Station { get; set; }
        public int MCCode { get; set; }
        public int MCCode1 { get; set; }
        public int ApprovalStatus { get; set; }
    }
}
