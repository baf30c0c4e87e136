/*
 * Holds one tax journal voucher as plain properties: header ids, dates, party and references, then
 * many tax amounts split into Igst, Cgst, Sgst and Cess. Every amount is decimal, so 0.1 plus 0.2
 * sums to exactly 0.3, unlike the double fields in other records here. No property is derived from
 * another. TotalTax, TotalInputTax and the Payable, Credit and Cash groups are each set on their
 * own, and nothing here keeps a total equal to the sum of its parts.
 */
using System;

namespace Controller.DTOs
{
    public partial class GstJvDTO
    {
        public long JvId { get; set; }
        public short BranchId { get; set; }
        public short VchSeriesId { get; set; }
        /// <summary>
        /// The DateTime fields are not nullable, so an unset VchDate, InvoiceDate or RefDate reads
        /// as DateTime.MinValue and cannot be told apart from a value really set to it.
        /// </summary>
        public DateTime VchDate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal IgstAmt { get; set; }
        public decimal CgstAmt { get; set; }
        public decimal SgstAmt { get; set; }
        public decimal CessAmt { get; set; }
        public decimal TotalTax { get; set; }
        public string PartyGstin { get; set; }
        public decimal InputIgst { get; set; }
        public decimal InputCgst { get; set; }
        public decimal InputSgst { get; set; }
        public decimal InputCess { get; set; }
        public decimal TotalInputTax { get; set; }
        public long PartyId { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string RefNo { get; set; }
        public DateTime RefDate { get; set; }
        public string PlaceOfSupply { get; set; }
        public string Narration { get; set; }
        public decimal OutputIgst { get; set; }
        public decimal OutputCgst { get; set; }
        public decimal OutputSgst { get; set; }
        public string StateCode { get; set; }
        public string ReturnPeriod { get; set; }
        public short TaxType { get; set; }
        public decimal TaxRate { get; set; }
        public decimal IgstPayable { get; set; }
        public decimal CgstPayable { get; set; }
        public decimal SgstPayable { get; set; }
        public decimal CessPayable { get; set; }
        public decimal IgstCredit { get; set; }
        public decimal CgstCredit { get; set; }
        public decimal SgstCredit { get; set; }
        public decimal CessCredit { get; set; }
        public decimal IgstCash { get; set; }
        public decimal CgstCash { get; set; }
        public decimal SgstCash { get; set; }
        public decimal CessCash { get; set; }
        public decimal InterestAmt { get; set; }
        public decimal LateFeeAmt { get; set; }
        public short Status { get; set; }
    }
}
