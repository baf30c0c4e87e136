/*
 * Holds details for one GSTIN as flat properties: text status fields, numeric codes, dates and
 * error flags, with no logic.
 */
using System;

namespace Controller.DTOs
{
    public partial class GSTINDetDTO
    {
        public string kGStinNo { get; set; }
        public string GSTStateNm { get; set; }
        public string GSTStatusNm { get; set; }
        public string EInvceStatus { get; set; }
        public string EWBStatus { get; set; }
        public string RGInd { get; set; }
        public string Typ { get; set; }
        public int GSTStateCode { get; set; }
        public int SutId { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so an unset value reads as DateTime.MinValue
        /// rather than null; CancellationDate is a separate string that the type does not tie to
        /// them.
        /// </summary>
        public DateTime RgDt { get; set; }
        public DateTime ECmRngDtTm { get; set; }
        public DateTime CxDt { get; set; }
        public string FlpMonStat { get; set; }
        public string MonthsFiled { get; set; }
        public string ReturnMonths { get; set; }
        public string CanFlag { get; set; }
        public string CanFlagDesc { get; set; }
        public string CptyTyp { get; set; }
        public string CancellationDate { get; set; }
        /// <summary>
        /// EInvoiceStatus sits beside the shorter-named EInvceStatus as a second string, and
        /// nothing here keeps the two in step.
        /// </summary>
        public string EInvoiceStatus { get; set; }
        public string EInvoiceStatusDesc { get; set; }
        public string EwbEtinstatus { get; set; }
        public string EwbEtinstatusDesc { get; set; }
        public string Adhrvdtn { get; set; }
        public string LegalName { get; set; }
        public string TradeName { get; set; }
        public string Tdssts { get; set; }
        public string Gstin { get; set; }
        /// <summary>
        /// The flags default to false and ErrorMessage defaults to null, so a fresh instance
        /// reports no error.
        /// </summary>
        public bool ErrorStatus { get; set; }
        public bool IsInvalid { get; set; }
        public bool Residential { get; set; }
        public string Temprefnum { get; set; }
        public string ErrorMessage { get; set; }
        public string Address { get; set; }
        public string PinCode { get; set; }
        public string StateName { get; set; }
        public int ResCode { get; set; }
    }
}
