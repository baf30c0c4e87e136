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
        public decimal ACessPrcnt { get; set; }
        public decimal Amount { get; set; }
        public string BankAcNo { get; set; }
        public string BankAcType { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public decimal CGSTAmt { get; set; }
        public decimal CGSTPrcnt { get; set; }
        public decimal CessPrcnt { get; set; }
        public DateTime ChallanDate { get; set; }
        public string ChallanNo { get; set; }
        public DateTime ChequeDate { get; set; }
        public string ChequeNo { get; set; }
        public string Description { get; set; }
        public short I1 { get; set; }
        public decimal IGSTAmt { get; set; }
        public decimal IGSTPrcnt { get; set; }
        public decimal Interest { get; set; }
        public decimal InterestAcess { get; set; }
        public decimal InterestCGST { get; set; }
        public decimal InterestCess { get; set; }
        public decimal InterestIGST { get; set; }
        public decimal InterestSGST { get; set; }
        public decimal LateFee { get; set; }
        public decimal LateFeeAcess { get; set; }
        public decimal LateFeeCGST { get; set; }
        public decimal LateFeeCess { get; set; }
        public decimal LateFeeIGST { get; set; }
        public decimal LateFeeSGST { get; set; }
        public decimal Penalty { get; set; }
        public decimal PenaltyAcess { get; set; }
        public decimal PenaltyCGST { get; set; }
        public decimal PenaltyCess { get; set; }
        public decimal PenaltyIGST { get; set; }
        public decimal PenaltySGST { get; set; }
        public short RecType { get; set; }
        public decimal SGSTAmt { get; set; }
        public decimal SGSTPrcnt { get; set; }
        public long SrNo { get; set; }
        public short Type { get; set; }
        public long tmpVchCode { get; set; }
        public short tmpZeroTaxType { get; set; }
    }
}
