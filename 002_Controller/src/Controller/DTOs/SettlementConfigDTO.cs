/*
 * Carries settlement settings as flat settable properties: bool switches, int selectors, and
 * strings for narrations and ledger names. It has no logic, so nothing ties a switch to the values
 * it governs. SettlementInputDataDTO holds one of these in Btn_BillWise.
 */
namespace Controller.DTOs
{
    public partial class SettlementConfigDTO
    {
        public bool Calculate_OBDiff_Automatically { get; set; }
        public bool Calculate_RD_FromBillRate { get; set; }
        public bool Calculate_RDAmt { get; set; }
        public bool CreateForNonCreditor { get; set; }
        public bool DefineNarrationForAdjusted { get; set; }
        /// <summary>
        /// DiscAdjustmentType, DiscTypeForAdjusted, TypeOfBillDefault and the filter fields are
        /// plain ints. No enum limits their range, so valid codes depend entirely on the code that
        /// reads them.
        /// </summary>
        public int DiscAdjustmentType { get; set; }
        public int DiscTypeForAdjusted { get; set; }
        public int F_MasterLedgerID { get; set; }
        public int NotAdjustedCreditorFilter { get; set; }
        public int NotAdjustedSundryDrFilter { get; set; }
        /// <summary>
        /// The narration names line up with the OBDiffLedger flags below: plain, invoice
        /// adjustment, PreRefVch and VchRef. The class does not require a narration to be set when
        /// its matching flag is true.
        /// </summary>
        public string NarrationForAdjusted { get; set; }
        public string NarrationForOBDiffLedger { get; set; }
        public string NarrationForOBDiffLedger_ForInvAdj { get; set; }
        public string NarrationForOBDiffLedger_ForInvAdj_PreRefVch { get; set; }
        public string NarrationForOBDiffLedger_ForInvAdj_VchRef { get; set; }
        public bool OBDiffLedger { get; set; }
        public bool OBDiffLedger_IfInvoiceAdjustment { get; set; }
        public bool OBDiffLedger_IfInvoiceAdjustment_PreRefVch { get; set; }
        public bool OBDiffLedger_IfInvoiceAdjustment_VchRef { get; set; }
        public bool OverrideLimit { get; set; }
        /// <summary>
        /// These ledger-related values are strings, unlike F_MasterLedgerID, which is an int ID.
        /// </summary>
        public string CommIfExist { get; set; }
        public string DiscCap { get; set; }
        public string DiscLedger { get; set; }
        public string SundryCrLimitLedger { get; set; }
        public string SundryDbLimitLedger { get; set; }
        public bool RDOn_Amt_RateDiff_Default { get; set; }
        public bool RDOn_Amt_RateDiff_Default_OnlyIfRD_CreditDays_Allowed { get; set; }
        /// <summary>
        /// These are two separate bools, and nothing here stops both from being true or both false.
        /// </summary>
        public bool SettlementType_Default { get; set; }
        public bool SettlementType_User { get; set; }
        public bool Show_BillRate { get; set; }
        public bool ShowOnBill { get; set; }
        public bool ShowSettledBills { get; set; }
        public int TypeOfBillDefault { get; set; }
        public bool Bifurcation_ByDefault { get; set; }
        public bool DefaultAsAbsoluteAmount { get; set; }
        public bool DefaultAsCondition { get; set; }
        public int UserDefFiltersForAdj { get; set; }
    }
}
