using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchOtherInfoDTO members the program reads and sets.
    /// </summary>
    public partial class VchOtherInfoDTO
    {
        /// <summary>
        /// The voucher notes (Notes), under the name the voucher screens use.
        /// </summary>
        public string VchNotes { get { return Notes; } set { Notes = value; } }
        public bool CombinedEwayBillEInvoice { get; set; }
        /// <summary>Set on a voucher saved as a temporary voucher of a same-series (cloud sync) series.</summary>
        public bool SameSeriesTempVchFlag { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchAddr3 { get; set; }
        public string DispatchAddr4 { get; set; }
        public bool DispatchDetReq { get; set; }
        public string DispatchGSTIN { get; set; }
        public string DispatchPIN { get; set; }
        public string DispatchPartyName { get; set; }
        public string DispatchPlace { get; set; }
        public int DispatchStateCode { get; set; }
        public DateTime EInvoiceAckDate { get; set; }
        public string EInvoiceAckNo { get; set; }
        public string EInvoiceIrn { get; set; }
        public bool EInvoiceReq { get; set; }
        public DateTime EWayBillDate { get; set; }
        public string EWayBillNo { get; set; }
        public bool EWayBillReqd { get; set; }
        public int EWayBillSubType { get; set; }
        public string EWayBillSubTypeDesc { get; set; }
        public int EWayBillTranType { get; set; }
        public DateTime EWayBillValidDate { get; set; }
        public string Form31No { get; set; }
        public string FromPlace { get; set; }
        public string FromState { get; set; }
        public string GRNo { get; set; }
        public DateTime GrDate { get; set; }
        public bool IsPartyInSEZUnitForEWB { get; set; }
        public string ItemDesc { get; set; }
        /// <summary>The optional field values by field index; a new voucher starts with none (the optional fields page pads them).</summary>
        public List<string> OFValues { get; set; } = new List<string>();
        public string PINCode { get; set; }
        public string PurchaseBillDate { get; set; }
        public string PurchaseBillNo { get; set; }
        public int Purpose { get; set; }
        public int ReasonCode { get; set; }
        public string ReasonRem { get; set; }
        public string Station { get; set; }
        public string TotalQty { get; set; }
        public string Transport { get; set; }
        public double tmpEntryTaxAmount { get; set; }
        public int tmpOtherMCCode { get; set; }
        public string tmpStateName { get; set; }
        public DateTime tmpVchDate { get; set; }
    }
}
