using System;
using System.Collections.Generic;
using Domain.Entities;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IVchListingRepository
    {
        /// <summary>
        /// Gets voucher listing totals for Inventory vouchers
        /// </summary>
        VchListingTotalsDTO getVchList4InventoryTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, System.Collections.Generic.List<int> masterCodes = null, VchListingFilterCriteria filters = null);
        
        /// <summary>
        /// Gets voucher listing totals for Stock Transfer vouchers
        /// </summary>
        VchListingTotalsDTO getVchList4StockTransferTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null);
        
        /// <summary>
        /// Gets voucher listing totals for accounting vouchers
        /// </summary>
        VchListingTotalsDTO getVchList4AccountingVchTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null);
        
        /// <summary>
        /// Gets voucher listing totals for single entry Receipt / Payment vouchers
        /// </summary>
        VchListingTotalsDTO getVchList4SingleEntryReceiptPaymentTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null);
        
        /// <summary>
        /// Gets voucher listing totals for Dr/Cr Note vouchers
        /// </summary>
        VchListingTotalsDTO getVchList4DrCrNoteTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null);
        
        /// <summary>
        /// Gets voucher list for VouchersWise mode
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran1Entity> getVchList4VchWise(int vchType, System.DateTime? fromDate = null, System.DateTime? toDate = null);
        /// <summary>
        /// Returns one page of vouchers; skip and take give the page, so skip is the count of rows
        /// before the page and take is the page size.
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran1Entity> getVchList4VchWisePaged(int vchType, int skip, int take, System.DateTime? fromDate = null, System.DateTime? toDate = null, System.Collections.Generic.List<int> filterCompCodes = null, string searchText = null, string searchField = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false);
        /// <summary>
        /// Takes the same filters as getVchList4VchWisePaged, so the count can set the page total;
        /// a filter passed to one and not the other makes the two disagree.
        /// </summary>
        int getVchList4VchWiseCount(int vchType, System.DateTime? fromDate = null, System.DateTime? toDate = null, System.Collections.Generic.List<int> filterCompCodes = null, string searchText = null, string searchField = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false);
        
        /// <summary>
        /// Gets voucher list for ItemsWise mode - returns Tran2Entity list
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getVchList4ItemWise(int vchType, System.DateTime? fromDate = null, System.DateTime? toDate = null);
        /// <summary>
        /// Returns one page of item rows, not whole vouchers, so one voucher with many items can
        /// span pages.
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getVchList4ItemWisePaged(int vchType, int skip, int take, System.DateTime? fromDate = null, System.DateTime? toDate = null, System.Collections.Generic.List<int> filterCompCodes = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false, bool reverseOrder = false);
        /// <summary>
        /// Takes the same filters as getVchList4ItemWisePaged, including reverseOrder, so that the
        /// count matches the paged rows.
        /// </summary>
        int getVchList4ItemWiseCount(int vchType, System.DateTime? fromDate = null, System.DateTime? toDate = null, System.Collections.Generic.List<int> filterCompCodes = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false, bool reverseOrder = false);
        
        /// <summary>
        /// Gets single voucher by vchCode
        /// </summary>
        Domain.Entities.Tran1Entity getTran1ByVchCode(int vchCode);

        /// <summary>
        /// Bulk lookup of Tran1 rows by primary key. Returns dictionary keyed by vchCode.
        /// </summary>
        System.Collections.Generic.Dictionary<int, Domain.Entities.Tran1Entity> getTran1ByVchCodes(System.Collections.Generic.List<int> vchCodes);
        
        /// <summary>
        /// Gets cancelled vouchers
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran1Entity> getCancelledVchList(int vchType, System.DateTime? fromDate = null, System.DateTime? toDate = null);
        
        /// <summary>
        /// Gets item rows for a voucher
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getItemRowsByVchCode(int vchCode);
        
        /// <summary>
        /// Gets account rows for a voucher
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getAccRowsByVchCode(int vchCode);
        
        /// <summary>
        /// Gets BillSundry rows for a voucher
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getBSRowsByVchCode(int vchCode);
        
        /// <summary>
        /// Takes a long vchCode and a required date range, unlike the int-keyed lookups around it.
        /// </summary>
        System.Collections.Generic.List<int> getBSVchTypeCol(long vchCode, System.DateTime fromDate, System.DateTime toDate);

        /// <summary>
        /// Gets GST summary rows for a voucher
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.VchGSTSumItemWiseEntity> getGSTSumRowsByVchCode(int vchCode);
        
        /// <summary>
        /// Gets Master1 entity by code
        /// </summary>
        Domain.Entities.Master1Entity getMaster1ByCode(int masterCode);
        
        /// <summary>
        /// Gets master address information by master code
        /// </summary>
        Domain.Entities.MasterAddressInfoEntity getMasterAddressInfo(int masterCode);

        /// <summary>
        /// Gets VchOtherInformation entity by vchCode
        /// </summary>
        Domain.Entities.VchOtherInfoEntity getVchOtherInfoByVchCode(int vchCode);
        
        /// <summary>
        /// Gets the count of previous consolidated RCM vouchers for a given transaction date
        /// </summary>
        int getNoOfConsolidatedRCMVch(DateTime transDate);

        /// <summary>
        /// Takes the voucher code spelled vchcode, keyed by int.
        /// </summary>
        string getHelp1NameAlias(int vchcode);
        /// <summary>
        /// The ref parameters are outputs the implementation fills in; the caller passes variables
        /// and reads them back after the call.
        /// </summary>
        void getSaleAndTaxAmt4GSTINDIA(long vchCode, ref double e_InvCharges, ref double totTaxAmt, ref double taxableAmt, ref double nonTaxableAmt, int pur_sale, ref double taxableAmtOnlyPer, ref double NetBillValue);
        /// <summary>
        /// Fills the ref amounts for a reverse-charge payable voucher; they are outputs, read back
        /// by the caller.
        /// </summary>
        void getSaleAndTaxAmt4GSTIndiaRCMPybl(long vchCode, ref double nonSupplyAmt, ref double inputTaxCreditAmtPer, ref double inputTaxCreditAmtCalc, ref double totalNonRCMTaxableAmt, ref double totalRCMTaxableAmt, int showSecQty, ref double ReverseChargeSaleAmt, ref double nonReverseChargeSaleAmt);
        /// <summary>
        /// Gets the Party, Broker (1B), and Broker (2B) name for a given voucher code.
        /// </summary>
        (string partyName, string brokerName, string broker2Name) getMastNames(int vchCode);

        /// <summary>
        /// Gets the Stored From and Stored To name for a given voucher code.
        /// </summary>
        (string storedFrom, string storedTo) getStoreNames(int vchCode);
        
        /// <summary>
        /// Returns the status text, and the out parameters carry the amounts and bill date;
        /// billDate is nullable, so a caller must handle a missing date.
        /// </summary>
        string getBillRefStatusFromVchCode(long vchCode, long masterCode, int vchSeriesType, out double pendingAmount, out double initAmount, out DateTime? billDate, out double billPaidAmt, out double billDiscAmt);

        /// <summary>
        /// Bill ref status for a voucher and a specific party.
        /// </summary>
        /// <param name="vchCode">The voucher whose bill-ref status is wanted.</param>
        /// <param name="masterCode">The party master.</param>
        string getBillRefStatusFromVchCodeNew(long vchCode, long masterCode, out double nonCashAmount, out double CashAmt);

        /// <summary>
        /// Gets the GST number for a given account/ledger master code
        /// </summary>
        string getPartyGstNo(long billingAcCode);

        /// <summary>
        /// Bulk-fetches <c>OrgVchNo</c> for a set of voucher codes.
        /// </summary>
        System.Collections.Generic.Dictionary<int, string> getOrgVchNoByVchCodes(System.Collections.Generic.List<int> vchCodes);

        /// <summary>
        /// The value is int?, so a voucher found in the result can still have no location type.
        /// </summary>
        System.Collections.Generic.Dictionary<int, int?> getLocTypeByVchCodes(System.Collections.Generic.List<int> vchCodes);
        /// <summary>
        /// Keyed by int vchCode, like the other single-voucher lookups.
        /// </summary>
        string getPaymentMode(int vchCode);
        
        /// <summary>
        /// Bulk preload lookup data for a page of VouchersWise results.
        /// </summary>
        vchListingBulkLookupDataForTran1 loadBulkLookupData4VchWise(System.Collections.Generic.List<Domain.Entities.Tran1Entity> pageItems, int vchType, bool isSingleEntry = true);

        /// <summary>Diagnostic: checks tax amount parity of the account rows for a given vch.</summary>
        void verifyAccountingTaxParity(int vchCode, System.Collections.Generic.List<(int masterCode, string masterAlias, double tran2Amount, double tran3Amount)> accountRows);

        /// <summary>
        /// Gets GST breakdown components for one or more vouchers.
        /// </summary>
        System.Collections.Generic.Dictionary<int, Controller.Interfaces.VchGstBreakdown> getGstBreakdown4Vouchers(System.Collections.Generic.List<int> vchCodes, int vchType);

        /// <summary>
        /// Item-wise (RowNumber-level) tax amounts for the requested vouchers.
        /// Returns dict keyed (vchCode, rowNumber) → (taxableAmt, taxAmt).
        /// </summary>
        System.Collections.Generic.Dictionary<(int vchCode, short rowNumber), (double taxableAmt, double taxAmt)> getItemWiseTaxAmounts(System.Collections.Generic.List<int> vchCodes, int vchType);

        /// <summary>
        /// HSN code per item row, keyed by (vchCode, rowNumber).
        /// </summary>
        System.Collections.Generic.Dictionary<(int vchCode, short rowNumber), string> getItemWiseHSNCodes(System.Collections.Generic.List<int> vchCodes, int vchType);

        /// <summary>
        /// Returns the subset of <paramref name="vchCodes"/> that live in the temp transaction database.
        /// </summary>
        System.Collections.Generic.HashSet<int> getTempVchCodes(System.Collections.Generic.IEnumerable<int> vchCodes);

        /// <summary>
        /// Gets stock transfer listing showing the Dr leg or the Cr leg
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getVchList4StockTransfer(
            int vchType,
            bool isDr,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null);

        /// <summary>
        /// Pages the Dr or Cr leg picked by isDr; skip and take work as in the other paged methods.
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getVchList4StockTransferPaged(
            int vchType,
            bool isDr,
            int skip,
            int take,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            VchListingFilterCriteria filters = null);

        /// <summary>
        /// Takes the same isDr and filters as the paged call, so the count matches that page set.
        /// </summary>
        int getVchList4StockTransferCount(
            int vchType,
            bool isDr,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            VchListingFilterCriteria filters = null);

        /// <summary>
        /// Returns Tran2 rows for accounting vouchers, so a page is counted in rows, not in
        /// vouchers.
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran2Entity> getVchList4AccountingVchPaged(
            int vchType,
            int skip,
            int take,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            string searchText = null,
            VchListingFilterCriteria filters = null,
            bool favoritesOnly = false);

        /// <summary>
        /// Single-entry vouchers are paged as Tran1 headers; their rows come from
        /// getTran2ByVchCodes4SingleEntry.
        /// </summary>
        System.Collections.Generic.List<Domain.Entities.Tran1Entity> getVchList4SingleEntryReceiptPaymentPaged(
            int vchType,
            int skip,
            int take,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            string searchText = null,
            VchListingFilterCriteria filters = null,
            bool favoritesOnly = false);

        /// <summary>
        /// Takes the same search and filters as the paged call, so the two agree on the total.
        /// </summary>
        int getVchList4SingleEntryReceiptPaymentCount(
            int vchType,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            string searchText = null,
            VchListingFilterCriteria filters = null,
            bool favoritesOnly = false);

        /// <summary>
        /// Groups each voucher's rows under its code, so one call covers a whole page of headers.
        /// </summary>
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Domain.Entities.Tran2Entity>> getTran2ByVchCodes4SingleEntry(System.Collections.Generic.List<int> vchCodes);

        /// <summary>
        /// Takes the same filters as getVchList4AccountingVchPaged, so it counts the same row set.
        /// </summary>
        int getVchList4AccountingVchCount(
            int vchType,
            System.DateTime? fromDate = null,
            System.DateTime? toDate = null,
            string searchText = null,
            VchListingFilterCriteria filters = null,
            bool favoritesOnly = false);

        /// <summary>
        /// Finds Order/Challan vouchers for the given party that still have pending quantity.
        /// Returns voucher codes and display vchNos.
        /// </summary>
        System.Collections.Generic.List<long> getPartyPendingOrderVch(long billingAcCode, int asVchType, out System.Collections.Generic.List<string> vchNos, System.DateTime? filterDate = null, long excludeVchCode = 0);
        
        /// <summary>
        /// Finds Quotation vouchers for the given party that still have pending quantity.
        /// Returns voucher codes and display vchNos.
        /// </summary>
        System.Collections.Generic.List<long> getPartyPendingQuotationVch(long billingAcCode, int asVchType, out System.Collections.Generic.List<string> vchNos, System.DateTime? filterDate = null, long excludeVchCode = 0);
        
        /// <summary>
        /// Finds delivery Challan vouchers for the given party that still have pending quantity.
        /// </summary>
        System.Collections.Generic.List<long> getPartyPendingChallanVch(long billingAcCode, int locationType, int CommandType, out System.Collections.Generic.List<string> vchNos, System.DateTime? filterDate = null, long excludeVchCode = 0);

        /// <summary>
        /// Gets the first item code of a voucher along with the item name.
        /// </summary>
        long getVchFirstItemcode(long vchCode, out string itemName);

        /// <summary>
        /// Gets the taxable, non-taxable and invoice charges amounts of a voucher.
        /// </summary>
        void getSaleAndTaxAmtNonGST(long vchCode, ref double taxableAmt, ref double nonTaxableAmt, ref double invChargesAmt, bool isRCM = false);

        /// <summary>
        /// Gets the voucher data from the Prev Fin. year data saved in a XML file.
        /// </summary>
        string getVchDataFromPrevFinYrXML(long p1, int p2, int p3);

        /// <summary>
        /// Check whether a purchase bill number already exists for a given party within the company.
        /// </summary>
        bool isPurcBillExist(string billNo, long masterCode, int compCode, out long vchCode, out DateTime givenDate);

        /// <summary>
        /// Check whether a sale voucher already exists with the same firm, party, and order number.
        /// </summary>
        bool isSaleVchExist(string orderNo, long masterCode, int compCode, out long vchCode, out DateTime givenDate);
    }
}
