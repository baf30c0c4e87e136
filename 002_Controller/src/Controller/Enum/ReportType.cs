/*
 * Numbers the report areas from 1 to 48 without gaps, stored as a short.
 */
namespace Controller.Enum
{
    /// <summary>
    /// No member has the value 0, so default(ReportType) and an unset field match no name. A cast
    /// from any short compiles, even one outside 1 to 48.
    /// </summary>
    public enum ReportType : short
    {
        ACCOUNT_BOOKS = 1,
        INVENTORY_BOOKS = 2,
        MY_DASH_BOARD = 3,
        OUTSTANDING = 4,
        STOCK_STATUS = 5,
        COMMISSION = 6,
        COST_CENTRE = 7,
        DEPRECIATION = 8,
        FINAL_RESULTS = 9,
        INTEREST = 10,
        ROYALTY = 11,
        FINANCIAL_SUMMARY = 12,
        TRIAL_BALANCE = 13,
        TDS_TCS = 14,
        VAT_REPORTS = 15,
        BATCH_MRP_SRNO_PARAM_WISE = 16,
        CONSUMPTION = 17,
        ISSUE_RECEIPT = 18,
        ITEM_RECEIVABLE_ISSUABLE = 19,
        PRODUCTION = 20,
        SCHEME = 21,
        INVENTORY_SUMMARY = 22,
        CONSIGNMENT = 23,
        INDENT_QUOTATION_ORDER_CHALLAN = 24,
        JOB_WORK = 25,
        PURCHASE_ANALYSIS = 26,
        SALES_ANALYSIS = 27,
        CHECK_LIST = 28,
        MIS = 29,
        QUERY_SYSTEM = 30,
        CUSTOM_REPORTS = 31,
        PRINT_UTILITIES = 32,

        /// <summary>
        /// Values 33 to 47 form a PWE_ set that echoes earlier areas, e.g. PWE_STOCK_STATUS 37
        /// beside STOCK_STATUS 5; each pair holds two distinct values.
        /// </summary>
        PWE_ACCOUNTS_BOOKS = 33,
        PWE_COST_CENTRE_REPORTS = 34,
        PWE_OUTSTANDING_ANALYSIS = 35,
        PWE_ROYALTY_CALCULATION = 36,
        PWE_STOCK_STATUS = 37,
        PWE_INVENTORY_BOOK = 38,
        PWE_INVENTORY_SUMMARY = 39,
        PWE_SALES_ANALYSIS = 40,
        PWE_PURCHASE_ANALYSIS = 41,
        PWE_ISSUE_RECEIPTS_ANALYSIS = 42,
        PWE_CONSUMPTION_ANALYSIS = 43,
        PWE_PARAMETER = 44,
        PWE_INDENT_QUOTATION_ORDER_CHALLAN_PROCESSING = 45,
        PWE_JOB_WORK_REPORTS = 46,
        PWE_MIS_REPORTS = 47,
        /// <summary>
        /// SETTLEMENT follows the PWE_ block and carries no prefix.
        /// </summary>
        SETTLEMENT = 48
    }
}
