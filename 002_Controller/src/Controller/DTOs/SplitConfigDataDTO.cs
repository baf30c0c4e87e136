/*
 * Carries the settings for splitting a voucher across cost centres and ledgers: split switches,
 * source and target cost centres, posting ledgers, narration options and percentage values.
 * Round-off, discount, freight, tax, expense and income each appear as a name string, a long ID
 * and a Post bool. The class has no logic, so it never checks that a name matches its ID.
 */
namespace Controller.DTOs
{
    public class SplitConfigDataDTO
    {
        /// <summary>
        /// AllowSplit and the three btn flags are independent bools. The class does not stop more
        /// than one split mode from being on at once.
        /// </summary>
        public bool AllowSplit { get; set; }
        public bool btnExtraformWithCost { get; set; }
        public bool btnSplitCostCenter_ByItems { get; set; }
        public bool btnSplitCostCenter_WithRatio { get; set; }
        public string ChainLedgers { get; set; }
        public string ExpenseHeads { get; set; }
        public string FiscalPeriod { get; set; }
        public string Narration { get; set; }
        public long F_FromAcID { get; set; }
        public long F_PickItemGrpId { get; set; }
        public long F_SplitCostCenterID { get; set; }
        public bool F_UseExpenseFromHead { get; set; }
        public bool GenerateVchNoOnSave { get; set; }
        public bool IncludeAgencyConfig { get; set; }
        /// <summary>
        /// These are doubles with no range check, so a negative value or one above 100 is kept
        /// exactly as given.
        /// </summary>
        public double CalcMultiPercInPercent { get; set; }
        public double ConfigMultiPercValue { get; set; }
        public bool IncludeDepartmentConfig { get; set; }
        public bool IncludeEmployeesInCC { get; set; }
        public bool IncludeLedgerPosting { get; set; }
        public string TransferParty { get; set; }
        public int UserOption { get; set; }
        public string UserOptionCaption { get; set; }
        public int VoucherFormat { get; set; }
        public int SplitBasis { get; set; }
        public string LedHavingExpenseHead { get; set; }
        public long CostCenterIDFrmLdgrModByClick { get; set; }
        public bool IsExepenseHeadOnlyForSource { get; set; }
        /// <summary>
        /// Each Post flag is independent of its ledger fields. A true flag with ID 0 and a null
        /// name is not rejected here.
        /// </summary>
        public string RoundOffLedger { get; set; }
        public long RoundOffLedgerID { get; set; }
        public bool PostRoundOff { get; set; }
        public string DiscountLedger { get; set; }
        public long DiscountLedgerID { get; set; }
        public bool PostDiscount { get; set; }
        public string FreightLedger { get; set; }
        public long FreightLedgerID { get; set; }
        public bool PostFreight { get; set; }
        public bool IncludePositionsInCC { get; set; }
        public bool MultipleCostCentres_PerHead_Percent { get; set; }
        public bool MultipleCostCentresPerItem { get; set; }
        public string TaxLedger { get; set; }
        public long TaxLedgerID { get; set; }
        public bool PostTax { get; set; }
        public string ExpenseLedger { get; set; }
        public long ExpenseLedgerID { get; set; }
        public bool PostExpense { get; set; }
        public string IncomeLedger { get; set; }
        public long IncomeLedgerID { get; set; }
        public bool PostIncome { get; set; }
        /// <summary>
        /// Only the source cost centre has a type int; the target does not. ItemGroup follows the
        /// same pairing of name and ID.
        /// </summary>
        public string SourceCostCentre { get; set; }
        public long SourceCostCentreID { get; set; }
        public int SourceCostCentreType { get; set; }
        public string TargetCostCentre { get; set; }
        public long TargetCostCentreID { get; set; }
        public string ItemGroup { get; set; }
        public long ItemGroupID { get; set; }
        /// <summary>
        /// The two popup flags and NarrationOption are stored separately from Narration, and
        /// nothing here ties them together.
        /// </summary>
        public bool ShowPopupNarrationOnSave { get; set; }
        public bool ShowPopupNarrationOnValidate { get; set; }
        public int NarrationOption { get; set; }
        public bool SplitConfig_MultiPercPerHead { get; set; }
        public bool finalizeinclude { get; set; }
        public bool PostToSameVoucher { get; set; }
        public bool AutoSave { get; set; }
    }
}
