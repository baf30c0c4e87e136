using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The GstJvDTO members the program reads and sets.
    /// </summary>
    public partial class GstJvDTO
    {
        public decimal ACessAmt { get; set; }
        public object ACessPrcnt { get; set; }
        public double Amount { get; set; }
        public string BankAcNo { get; set; }
        public string BankAcType { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public decimal CGSTAmt { get; set; }
        public object CGSTPrcnt { get; set; }
        public object CessPrcnt { get; set; }
        public DateTime ChallanDate { get; set; }
        public string ChallanNo { get; set; }
        public DateTime ChequeDate { get; set; }
        public string ChequeNo { get; set; }
        public string Description { get; set; }
        public short I1 { get; set; }
        public decimal IGSTAmt { get; set; }
        public object IGSTPrcnt { get; set; }
        public bool Interest { get; set; }
        public object InterestAcess { get; set; }
        public string InterestCGST { get; set; }
        public double InterestCess { get; set; }
        public string InterestIGST { get; set; }
        public string InterestSGST { get; set; }
        public bool LateFee { get; set; }
        public object LateFeeAcess { get; set; }
        public string LateFeeCGST { get; set; }
        public double LateFeeCess { get; set; }
        public string LateFeeIGST { get; set; }
        public string LateFeeSGST { get; set; }
        public bool Penalty { get; set; }
        public object PenaltyAcess { get; set; }
        public string PenaltyCGST { get; set; }
        public double PenaltyCess { get; set; }
        public string PenaltyIGST { get; set; }
        public string PenaltySGST { get; set; }
        public short RecType { get; set; }
        public decimal SGSTAmt { get; set; }
        public object SGSTPrcnt { get; set; }
        public long SrNo { get; set; }
        public short Type { get; set; }
        public long tmpVchCode { get; set; }
        public short tmpZeroTaxType { get; set; }
    }
}
