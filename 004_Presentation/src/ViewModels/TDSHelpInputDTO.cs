/*
 * Carries the input for a TDS help lookup as settable properties with no logic: an expense account
 * and amount, a payee with PAN, return-filing flag and deductee category, and the voucher's date,
 * type, number and code.
 */
using System;

namespace Presentation.ViewModels
{
    public class TDSHelpInputDTO
    {
        public string ExpAccountName { get; set; }
        public long ExpAccountCode { get; set; }
        public long ExpTDSCatCode { get; set; }
        public double ExpAmt { get; set; }
        public long ExpVchCode { get; set; }
        public string PayeeName { get; set; }
        public long PayeeCode { get; set; }
        public string PayeeITPAN { get; set; }
        public bool PayeeITReturnNotFiled { get; set; }
        public short PayeeDeducteeCatCode { get; set; }
        public DateTime VchDate { get; set; }
        public double OtherAmt { get; set; }
        public short VchType { get; set; }
        public string VchNo { get; set; }
        public long VchCode { get; set; }
        public bool IsAdvance { get; set; }
        public string TDSAccountPreset { get; set; }
        /// <summary>
        /// This is nullable, so a caller can leave it unset (null), which stays distinct from an
        /// explicit false.
        /// </summary>
        public bool? IncludePreviousInitial { get; set; }
    }
}
