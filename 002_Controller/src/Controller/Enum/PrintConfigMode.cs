/*
 * Numbers twenty print-configuration modes from 0 to 19, mostly as Documents and Reports pairs.
 */
namespace Controller.Enum
{
    public enum PrintConfigMode
    {
        ItemSrNoDocuments = 0,
        ItemSrNoReports = 1,
        BillReferenceDocuments = 2,
        BillReferenceReports = 3,
        BatchDetailsDocuments = 4,
        BatchDetailsReports = 5,
        QuotationDetailsDocuments = 6,
        QuotationDetailsReports = 7,
        OrderDetailsDocuments = 8,
        OrderDetailsReports = 9,
        ChallanDetailsDocuments = 10,
        ChallanDetailsReports = 11,
        ParamStockDetailsDocuments = 12,
        ParamStockDetailsReports = 13,
        CostCentreDetailsDocuments = 14,
        /// <summary>
        /// CostCentreDetailsDocuments has no Reports partner, so from here Documents take odd
        /// values and Reports even ones, e.g. JobWorkDetailsDocuments 15 and JobWorkDetailsReports
        /// 16. Because of this, value % 2 can't tell the two kinds apart.
        /// </summary>
        JobWorkDetailsDocuments = 15,
        JobWorkDetailsReports = 16,
        ItemGroupSummaryDetailsDocuments = 17,
        ItemGroupSummaryDetailsReports = 18,
        SubLedgerDetailsDocuments = 19
    }
}
