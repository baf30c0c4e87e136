using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The WarningAlarmDTO members the program reads and sets.
    /// </summary>
    public partial class WarningAlarmDTO
    {
        public int AutoVchNumVchs { get; set; }
        public int BackDateEntry { get; set; }
        public int BeforeAfterGSTAppDate { get; set; }
        public int BlankHSNinItem { get; set; }
        public int BudgetLimit { get; set; }
        public double CashAmt { get; set; }
        public int CashTranGreaterThanSpecifiedAmt { get; set; }
        public int CreditLimit { get; set; }
        public bool CreditLimitForClearedCheque { get; set; }
        public int DrugLiceNo { get; set; }
        public bool DueBillWarningForOrder { get; set; }
        public bool ExcludePDCDueBills { get; set; }
        public bool IncludePDC { get; set; }
        public int InvalidTaxRate { get; set; }
        public int MaximumLevel { get; set; }
        public int MinSalePrice { get; set; }
        public int MinimumLevel { get; set; }
        public int NegStockUnit { get; set; }
        public int NegativeCash { get; set; }
        public int NegativeCashStartup { get; set; }
        public int NegativeStock { get; set; }
        public int OBDifferenceStartup { get; set; }
        public int PDCStartup { get; set; }
        public int PendingBills { get; set; }
        public int ReorderLevel { get; set; }
        public int RetInvoice2RD { get; set; }
        public double SRAmt { get; set; }
        public int SalePriceGreaterThanMRP { get; set; }
        public int SaleReceiptPAN { get; set; }
        public int TaxInvoice2URD { get; set; }
        public bool TreatDontAllowAsAllowWithWarnForSuperUser { get; set; }
        public bool TreatPurcPriceAsMSP { get; set; }
    }
}
