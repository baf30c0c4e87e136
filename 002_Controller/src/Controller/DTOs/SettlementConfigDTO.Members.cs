using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SettlementConfigDTO members the program reads and sets.
    /// </summary>
    public partial class SettlementConfigDTO
    {
        public bool AddSettlementDetailsFromUtilityOnly { get; set; }
        public bool AllowCash { get; set; }
        public bool AllowCheque { get; set; }
        public bool AllowCreditCard1 { get; set; }
        public bool AllowCreditCard2 { get; set; }
        public bool AllowCreditCard3 { get; set; }
        public int CCAccCode1 { get; set; }
        public int CCAccCode2 { get; set; }
        public int CCAccCode3 { get; set; }
        public string CCCaption1 { get; set; }
        public string CCCaption2 { get; set; }
        public string CCCaption3 { get; set; }
        public bool CanChangeCC1Acc { get; set; }
        public bool CanChangeCC2Acc { get; set; }
        public bool CanChangeCC3Acc { get; set; }
        public bool CanChangeCashAcc { get; set; }
        public bool CanChangeChequeAcc { get; set; }
        public int CashAccCode { get; set; }
        public string CashCaption { get; set; }
        public int ChequeAccCode { get; set; }
        public string ChequeCaption { get; set; }
        public int DefaultSettlementMode { get; set; }
        public bool EnforceCCNarr1 { get; set; }
        public bool EnforceCCNarr2 { get; set; }
        public bool EnforceCCNarr3 { get; set; }
        public bool EnforceCashNarr { get; set; }
        public bool EnforceChequeNarr { get; set; }
        public bool EnforceCompleteAmountAdjustment { get; set; }
        public int FormatNo { get; set; }
        public bool PostSettlementWithParty { get; set; }
        public bool TagPrintFormat { get; set; }
        public string tmpCCAccName1 { get; set; }
        public string tmpCCAccName2 { get; set; }
        public string tmpCCAccName3 { get; set; }
        public string tmpCashAccName { get; set; }
        public string tmpChequeAccName { get; set; }
    }
}
