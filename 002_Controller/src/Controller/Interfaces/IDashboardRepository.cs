/*
 * Dashboard figures over a date range or as at a date: sale, purchase, payment and receipt totals,
 * cash, bank and stock balances, and receivables, payables and their ageing. It also gives item,
 * order, challan, e-way bill and e-invoice counts and profit and loss. Some counts have a paired
 * form that returns two values through out parameters. User-wise voucher series and master series
 * group codes, and the code lists built from them, feed the voucher and master code queries.
 */
using Controller.DTOs;
using System;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    public interface IDashboardRepository
    {
        void setPrivateFields();

        double getTotalSalesAmt(DateTime fromDate, DateTime toDate);
        /// <summary>
        /// Takes the sale amount already computed for the range, sets the direction through the ref
        /// flag and returns a double; the purchase trend works the same way.
        /// </summary>
        double getSaleAmtTrendComparison(DateTime fromDate, DateTime toDate, ref bool isTrendUP, double saleAmt);
        double getTotalPurchaseAmt(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// Gives net sale and net purchase for the range in a single call, through two out
        /// parameters.
        /// </summary>
        void getSalePurchaseNet(DateTime fromDate, DateTime toDate, out double netSale, out double netPurchase);
        double getPurchaseAmtTrendComparison(DateTime fromDate, DateTime toDate, ref bool isTrendUP, double purchaseAmt);

        double getTotalPaymentAmt(DateTime fromDate, DateTime toDate);
        double getTotalReceiptAmt(DateTime fromDate, DateTime toDate);
        
        double getClosingBalanceOfCashAccounts(DateTime asAtDate);
        double getClosingBalanceOfBankAccounts(DateTime asAtDate);
        /// <summary>
        /// charts defaults to false; getTotalPayables takes the same switch.
        /// </summary>
        double getTotalReceivables(DateTime fromDate, DateTime toDate, bool charts = false);
        double getTotalPayables(DateTime fromDate, DateTime toDate, bool charts = false);
        Domain.DTOs.ReceivablesPayablesDTO getReceivablesAndPayables(DateTime fromDate, DateTime toDate);
        /// <summary>
        /// areReceivables defaults to true, so payables ageing needs false; ageingLimits is an int
        /// array passed by the caller.
        /// </summary>
        Domain.DTOs.ReceivablesAgeingDTO getReceivablesPayablesAgeing(DateTime toDate, int[] ageingLimits, bool areReceivables = true);
        /// <summary>Get Inventory Stock Balance</summary>
        double getStockBalance(DateTime asAtDate);
        /// <summary>
        /// unmovedItemDays is passed by ref, so the call can both read it and change it for the
        /// caller.
        /// </summary>
        int getMaxAgeingItems(DateTime fromDate, DateTime toDate, ref int unmovedItemDays);

        int getTotalUnmovedItems(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// A second form of the unmoved item count, with the same date range parameters as
        /// getTotalUnmovedItems.
        /// </summary>
        int getTotalUnmovedItemsFast(DateTime fromDate, DateTime toDate);

        int getTotalItemsCount();

        int getTotalItemBelowMinQty(DateTime asAtDate);

        /// <summary>
        /// presentYear (the screens pass isSales) chooses sale or purchase orders.
        /// </summary>
        int getPendingOrder(DateTime fromDate, DateTime toDate, bool presentYear);

        /// <summary>Get Pending Order count for both sale and purchase orders</summary>
        void getPendingOrdersBoth(DateTime fromDate, DateTime toDate, out int presentCount, out int prevCount);

        /// <summary>
        /// Takes the same presentYear flag as getPendingOrder; getPendingChallansBoth returns both
        /// counts at once through out parameters.
        /// </summary>
        int getPendingChallans(DateTime fromDate, DateTime toDate, bool presentYear);

        /// <summary>Get Pending Challan count for both delivery and purchase challans</summary>
        void getPendingChallansBoth(DateTime fromDate, DateTime toDate, out int presentCount, out int prevCount);

        /// <summary>
        /// Turns a voucher series group code into the list of its series codes.
        /// </summary>
        List<int> getVchSeriesCodeListBasedOnVsGrp(int vsGrpCode);

        /// <summary>
        /// Voucher series and master series group lookups both return a UserWiseResult.
        /// </summary>
        UserWiseResult getVsGrpCodeUserWise();

        UserWiseResult getMasterSeriesGrpCodeUserWise();

        /// <summary>
        /// The master codes of one master series group, limited to one master type.
        /// </summary>
        List<int> getMasterCodeListBasedOnMsGrp(int msGrpCode, short masterType);

        bool isMasterSeriesTaggingEnabledInMaster(short masterType);

        /// <summary>
        /// dsfGrpCode and RAUserCode are optional, so a call may pass only the account code list.
        /// </summary>
        List<int> getVchCodeList(List<int> accCodeList, short dsfGrpCode = 0, short RAUserCode = 0);
        DateTime getOldestTran3Date();
        
        int getEwayBillCount(DateTime fromDate, DateTime toDate);
        int getEinvoiceCount(DateTime fromDate, DateTime toDate);
        double getClosingStock(DateTime asAtDate, bool isBillOnly = false);
        double getProfitAndLossAmt(DateTime fromDate, DateTime toDate, bool log = false);

        bool showDataDashboard();

        int getVchSeriesGrpCode();
        int getMasterSeriesGrpCode();

        void loadDataIntoMemory();

        void releaseInMemoryStore();

        /// <summary>
        /// Passes back the masters under grpCode of masterType as two lists through out parameters,
        /// party codes and non-party codes.
        /// </summary>
        void getMasterCodesUnderGroupFast(int grpCode, short partyAndBranch, short masterType,
            out List<int> partyMasterCodeList, out List<int> nonPartyMasterCodeList,
            bool log = false);

        /// <summary>
        /// prmtnSchCode is optional; the party, amount, quantity and date are passed in alongside
        /// the item.
        /// </summary>
        double getItemMCPrice(int itemMasterCode, int MCParty, DateTime toDate, int partyAcCode, double currAmt, double currQty, int prmtnSchCode = 0);
        double getItemMasterPurcPrice(int itemMasterCode);
    }
}
