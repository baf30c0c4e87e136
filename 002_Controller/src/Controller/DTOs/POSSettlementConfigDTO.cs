/*
 * Groups settlement settings into one object: ledger codes are longs, on/off switches are bools,
 * and most text values are strings, with two int settings mixed in. It has no logic and no base
 * type, and POSVchConfigDTO reaches it through its Settlement property.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// POS settlement configuration.
    /// </summary>
    public class POSSettlementConfigDTO
    {
        /// <summary>
        /// Ledger codes are longs and read 0 until assigned, so a code that was never loaded looks
        /// the same as an explicit 0.
        /// </summary>
        public long DefltPrinterLedgerCode { get; set; }
        public long CashDiscountLedgerCode { get; set; }
        public long InternetBankingLedgerCode { get; set; }
        public long AdvanceReceiptLedgerCode { get; set; }
        public long DefaultMrAcCode { get; set; }

        /// <summary>
        /// Every switch below defaults to false, so all of them are off on a freshly constructed
        /// instance.
        /// </summary>
        public bool CashDiscountApplicable { get; set; }
        public bool PostNoOfCardInBarcode { get; set; }
        public bool PrintRightSettBFPreText { get; set; }
        public bool AutoCalcCashDiscInAddDeduct { get; set; }
        public bool RedirectDsc { get; set; }
        public bool PrintALLSettBFPreText { get; set; }
        public bool SettlementRightSectionUnderDev { get; set; }
        public bool PrintHWholesaleFromQuotation { get; set; }
        public bool PrintPWholesaleFromQuotation { get; set; }
        public bool Disallow3DigitDecimalInQty { get; set; }
        public bool DisallowMV3DDInQty { get; set; }
        public bool PrintItemShortNameInSettBill { get; set; }
        public bool AllowPartialPayment { get; set; }
        public bool AllowCreditSale { get; set; }
        public bool PrintAfterSave { get; set; }
        public bool ShowChangeAmount { get; set; }
        public bool RoundOffAmount { get; set; }
        public bool AskForPrint { get; set; }
        public bool AllowMultiCurrency { get; set; }

        public string VchsToLocalStock { get; set; }
        public string VisibleSettlementTabs { get; set; }
        public string ReportFilter { get; set; }
        public string PrinterNames { get; set; }
        public string PGBoxBcSticker { get; set; }
        /// <summary>
        /// PrintBarcodeCountInTSPLStickerIndex and AllowReprintOfVch are ints rather than bools, so
        /// each can hold more than two states.
        /// </summary>
        public int PrintBarcodeCountInTSPLStickerIndex { get; set; }
        public int AllowReprintOfVch { get; set; }
        public string InvoiceSno { get; set; }
        public string Footer { get; set; }
        public string Narration { get; set; }
        public string BarcodeStickerForQty { get; set; }
        public string SettlementType { get; set; }
    }
}
