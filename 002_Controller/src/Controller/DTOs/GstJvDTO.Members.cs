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
        public object InterestCGST { get; set; }
        public double InterestCess { get; set; }
        public object InterestIGST { get; set; }
        public object InterestSGST { get; set; }
        public bool LateFee { get; set; }
        public object LateFeeAcess { get; set; }
        public object LateFeeCGST { get; set; }
        public double LateFeeCess { get; set; }
        public object LateFeeIGST { get; set; }
        public object LateFeeSGST { get; set; }
        public bool Penalty { get; set; }
        public object PenaltyAcess { get; set; }
        public object PenaltyCGST { get; set; }
        public double PenaltyCess { get; set; }
        public object PenaltyIGST { get; set; }
        public object PenaltySGST { get; set; }
        public short RecType { get; set; }
        public decimal SGSTAmt { get; set; }
        public object SGSTPrcnt { get; set; }
        public long SrNo { get; set; }
        public short Type { get; set; }
        public long tmpVchCode { get; set; }
        public short tmpZeroTaxType { get; set; }
    }
}
