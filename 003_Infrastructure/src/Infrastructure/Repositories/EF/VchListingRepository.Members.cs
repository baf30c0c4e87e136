using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The voucher list as LINQ over the company context: voucher headers (Tran1) by type and date,
    /// their lines (Tran2: account, item and bill sundry rows by RecType) and the party (Master1).
    /// Members whose data has no column in the entities yet throw NotSupportedException.
    /// </summary>
    public partial class VchListingRepository
    {
        private readonly IMasterDbContext oDbContext;

        public VchListingRepository(IMasterDbContext context)
        {
            oDbContext = context;
        }

        private IEnumerable<Tran1Entity> headers(int vchType, DateTime? fromDate, DateTime? toDate, string searchText = null)
        {
            var q = oDbContext.Tran1Set.AsEnumerable().Where(t => t.VchType == vchType);
            if (fromDate.HasValue) q = q.Where(t => t.Date >= fromDate.Value.Date);
            if (toDate.HasValue) q = q.Where(t => t.Date <= toDate.Value.Date);
            if (!string.IsNullOrEmpty(searchText))
                q = q.Where(t => (t.VchNo ?? "").IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
            return q.OrderBy(t => t.Date).ThenBy(t => t.VchCode);
        }

        private IEnumerable<Tran2Entity> lines(int vchType, int recType, DateTime? fromDate, DateTime? toDate, string searchText = null)
        {
            var q = oDbContext.Tran2Set.AsEnumerable().Where(t => t.VchType == vchType && t.RecType == recType);
            if (fromDate.HasValue) q = q.Where(t => t.Date >= fromDate.Value.Date);
            if (toDate.HasValue) q = q.Where(t => t.Date <= toDate.Value.Date);
            if (!string.IsNullOrEmpty(searchText))
                q = q.Where(t => (t.VchNo ?? "").IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
            return q.OrderBy(t => t.Date).ThenBy(t => t.VchCode).ThenBy(t => t.SrNo);
        }

        private List<Tran2Entity> rowsOf(int vchCode, int recType)
            => oDbContext.Tran2Set.Where(t => t.VchCode == vchCode && t.RecType == recType).OrderBy(t => t.SrNo).ToList();

        private static VchListingTotalsDTO totals(int count) => new VchListingTotalsDTO { TotalRecords = count, TotalCount = count };

        private static NotSupportedException noColumn(string what)
            => new NotSupportedException(what + ": the voucher entities carry no column for this yet.");

        public VchListingTotalsDTO getVchList4InventoryTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, List<int> masterCodes = null, VchListingFilterCriteria filters = null)
            => totals(headers(vchType, fromDate, toDate).Count(t => masterCodes == null || masterCodes.Count == 0 || masterCodes.Contains(t.MasterCode1 ?? 0)));

        public VchListingTotalsDTO getVchList4StockTransferTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => totals(headers(vchType, fromDate, toDate).Count());

        public VchListingTotalsDTO getVchList4AccountingVchTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => totals(headers(vchType, fromDate, toDate).Count());

        public VchListingTotalsDTO getVchList4SingleEntryReceiptPaymentTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => totals(headers(vchType, fromDate, toDate).Count());

        public VchListingTotalsDTO getVchList4DrCrNoteTotals(int vchType, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => totals(headers(vchType, fromDate, toDate).Count());

        public List<Tran1Entity> getVchList4VchWise(int vchType, DateTime? fromDate = null, DateTime? toDate = null)
            => headers(vchType, fromDate, toDate).ToList();

        public List<Tran1Entity> getVchList4VchWisePaged(int vchType, int skip, int take, DateTime? fromDate = null, DateTime? toDate = null, List<int> filterCompCodes = null, string searchText = null, string searchField = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => headers(vchType, fromDate, toDate, searchText).Skip(skip).Take(take).ToList();

        public int getVchList4VchWiseCount(int vchType, DateTime? fromDate = null, DateTime? toDate = null, List<int> filterCompCodes = null, string searchText = null, string searchField = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => headers(vchType, fromDate, toDate, searchText).Count();

        public List<Tran2Entity> getVchList4ItemWise(int vchType, DateTime? fromDate = null, DateTime? toDate = null)
            => lines(vchType, VC.T2_ITEM_DATA, fromDate, toDate).ToList();

        public List<Tran2Entity> getVchList4ItemWisePaged(int vchType, int skip, int take, DateTime? fromDate = null, DateTime? toDate = null, List<int> filterCompCodes = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false, bool reverseOrder = false)
        {
            var q = lines(vchType, VC.T2_ITEM_DATA, fromDate, toDate, searchText);
            if (reverseOrder) q = q.Reverse();
            return q.Skip(skip).Take(take).ToList();
        }

        public int getVchList4ItemWiseCount(int vchType, DateTime? fromDate = null, DateTime? toDate = null, List<int> filterCompCodes = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false, bool reverseOrder = false)
            => lines(vchType, VC.T2_ITEM_DATA, fromDate, toDate, searchText).Count();

        public Tran1Entity getTran1ByVchCode(int vchCode)
            => oDbContext.Tran1Set.FirstOrDefault(t => t.VchCode == vchCode);

        public Dictionary<int, Tran1Entity> getTran1ByVchCodes(List<int> vchCodes)
            => oDbContext.Tran1Set.Where(t => vchCodes.Contains(t.VchCode)).ToList().GroupBy(t => t.VchCode).ToDictionary(g => g.Key, g => g.First());

        public List<Tran1Entity> getCancelledVchList(int vchType, DateTime? fromDate = null, DateTime? toDate = null)
        {
            var codes = new HashSet<int>(oDbContext.Tran2Set.Where(t => t.VchType == vchType
                && (t.RecType == VC.T2_ACC_DATA_CANCELLED || t.RecType == VC.T2_ITEM_DATA_CANCELLED)).Select(t => t.VchCode).ToList());
            return headers(vchType, fromDate, toDate).Where(t => codes.Contains(t.VchCode)).ToList();
        }

        public List<Tran2Entity> getItemRowsByVchCode(int vchCode) => rowsOf(vchCode, VC.T2_ITEM_DATA);

        public List<Tran2Entity> getAccRowsByVchCode(int vchCode) => rowsOf(vchCode, VC.T2_ACC_DATA);

        public List<Tran2Entity> getBSRowsByVchCode(int vchCode) => rowsOf(vchCode, VC.T2_BS_DATA);

        public List<int> getBSVchTypeCol(long vchCode, DateTime fromDate, DateTime toDate)
            => oDbContext.Tran2Set.Where(t => t.VchCode == vchCode && t.RecType == VC.T2_BS_DATA && t.Date >= fromDate && t.Date <= toDate)
                .Select(t => (int)t.VchType).Distinct().ToList();

        public List<VchGSTSumItemWiseEntity> getGSTSumRowsByVchCode(int vchCode) => throw noColumn("GST summary rows by voucher");

        public Master1Entity getMaster1ByCode(int masterCode)
            => oDbContext.Master1Set.FirstOrDefault(m => m.Code == masterCode);

        public MasterAddressInfoEntity getMasterAddressInfo(int masterCode)
        {
            string key = masterCode.ToString();
            return oDbContext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
        }

        public VchOtherInfoEntity getVchOtherInfoByVchCode(int vchCode) => throw noColumn("Voucher other information by voucher");

        /// <summary>The number of "Consolidated RCM Payable" vouchers (GST nature 61) dated on the day.</summary>
        public int getNoOfConsolidatedRCMVch(DateTime transDate)
        {
            DateTime day = transDate.Date, next = day.AddDays(1);
            return oDbContext.Tran1Set.Count(t => t.GSTRectype == InvoiceRepository.GST_NATURE_RCM_PAYABLE && t.Date >= day && t.Date < next);
        }

        public string getHelp1NameAlias(int vchcode)
        {
            var t1 = getTran1ByVchCode(vchcode);
            return t1?.MasterCode1 == null ? "" : getMaster1ByCode(t1.MasterCode1.Value)?.Alias ?? "";
        }

        public void getSaleAndTaxAmt4GSTINDIA(long vchCode, ref double e_InvCharges, ref double totTaxAmt, ref double taxableAmt, ref double nonTaxableAmt, int pur_sale, ref double taxableAmtOnlyPer, ref double NetBillValue)
            => throw noColumn("GST sale and tax amounts");

        public void getSaleAndTaxAmt4GSTIndiaRCMPybl(long vchCode, ref double nonSupplyAmt, ref double inputTaxCreditAmtPer, ref double inputTaxCreditAmtCalc, ref double totalNonRCMTaxableAmt, ref double totalRCMTaxableAmt, int showSecQty, ref double ReverseChargeSaleAmt, ref double nonReverseChargeSaleAmt)
            => throw noColumn("RCM payable amounts");

        public (string partyName, string brokerName, string broker2Name) getMastNames(int vchCode)
        {
            var t1 = getTran1ByVchCode(vchCode);
            string party = t1?.MasterCode1 == null ? "" : getMaster1ByCode(t1.MasterCode1.Value)?.Name ?? "";
            return (party, "", "");
        }

        public (string storedFrom, string storedTo) getStoreNames(int vchCode)
        {
            var t1 = getTran1ByVchCode(vchCode);
            if (t1 == null) return ("", "");
            string from = t1.MasterCode1 == null ? "" : getMaster1ByCode(t1.MasterCode1.Value)?.Name ?? "";
            string to = getMaster1ByCode(t1.MasterCode2)?.Name ?? "";
            return (from, to);
        }

        public string getBillRefStatusFromVchCode(long vchCode, long masterCode, int vchSeriesType, out double pendingAmount, out double initAmount, out DateTime? billDate, out double billPaidAmt, out double billDiscAmt)
            => throw noColumn("Bill reference status");

        public string getBillRefStatusFromVchCodeNew(long vchCode, long masterCode, out double nonCashAmount, out double CashAmt)
            => throw noColumn("Bill reference status");

        public string getPartyGstNo(long billingAcCode) => throw noColumn("Party GST number");

        public Dictionary<int, string> getOrgVchNoByVchCodes(List<int> vchCodes) => throw noColumn("OrgVchNo");

        public Dictionary<int, int?> getLocTypeByVchCodes(List<int> vchCodes) => throw noColumn("Location type");

        public string getPaymentMode(int vchCode) => throw noColumn("Payment mode");

        public vchListingBulkLookupDataForTran1 loadBulkLookupData4VchWise(List<Tran1Entity> pageItems, int vchType, bool isSingleEntry = true)
            => new vchListingBulkLookupDataForTran1
            {
                PartyNames = pageItems.GroupBy(t => t.VchCode).ToDictionary(g => g.Key, g => getMastNames(g.Key).partyName)
            };

        public void verifyAccountingTaxParity(int vchCode, List<(int masterCode, string masterAlias, double tran2Amount, double tran3Amount)> accountRows)
            => throw noColumn("Accounting tax parity");

        public Dictionary<int, VchGstBreakdown> getGstBreakdown4Vouchers(List<int> vchCodes, int vchType) => throw noColumn("GST breakdown");

        public Dictionary<(int vchCode, short rowNumber), (double taxableAmt, double taxAmt)> getItemWiseTaxAmounts(List<int> vchCodes, int vchType)
            => throw noColumn("Item-wise tax amounts");

        public Dictionary<(int vchCode, short rowNumber), string> getItemWiseHSNCodes(List<int> vchCodes, int vchType) => throw noColumn("Item-wise HSN codes");

        public HashSet<int> getTempVchCodes(IEnumerable<int> vchCodes) => throw noColumn("Temp transaction database");

        public List<Tran2Entity> getVchList4StockTransfer(int vchType, bool isDr, DateTime? fromDate = null, DateTime? toDate = null)
            => stockLeg(vchType, isDr, fromDate, toDate).ToList();

        // The Dr leg of a stock transfer is the inward item row (positive quantity in Value1), the Cr leg the outward one.
        private IEnumerable<Tran2Entity> stockLeg(int vchType, bool isDr, DateTime? fromDate, DateTime? toDate)
            => lines(vchType, VC.T2_ITEM_DATA, fromDate, toDate).Where(t => isDr ? t.Value1 >= 0 : t.Value1 < 0);

        public List<Tran2Entity> getVchList4StockTransferPaged(int vchType, bool isDr, int skip, int take, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => stockLeg(vchType, isDr, fromDate, toDate).Skip(skip).Take(take).ToList();

        public int getVchList4StockTransferCount(int vchType, bool isDr, DateTime? fromDate = null, DateTime? toDate = null, VchListingFilterCriteria filters = null)
            => stockLeg(vchType, isDr, fromDate, toDate).Count();

        public List<Tran2Entity> getVchList4AccountingVchPaged(int vchType, int skip, int take, DateTime? fromDate = null, DateTime? toDate = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => lines(vchType, VC.T2_ACC_DATA, fromDate, toDate, searchText).Skip(skip).Take(take).ToList();

        public List<Tran1Entity> getVchList4SingleEntryReceiptPaymentPaged(int vchType, int skip, int take, DateTime? fromDate = null, DateTime? toDate = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => headers(vchType, fromDate, toDate, searchText).Skip(skip).Take(take).ToList();

        public int getVchList4SingleEntryReceiptPaymentCount(int vchType, DateTime? fromDate = null, DateTime? toDate = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => headers(vchType, fromDate, toDate, searchText).Count();

        public Dictionary<int, List<Tran2Entity>> getTran2ByVchCodes4SingleEntry(List<int> vchCodes)
            => oDbContext.Tran2Set.Where(t => vchCodes.Contains(t.VchCode) && t.RecType == VC.T2_ACC_DATA).ToList()
                .GroupBy(t => t.VchCode).ToDictionary(g => g.Key, g => g.OrderBy(t => t.SrNo).ToList());

        public int getVchList4AccountingVchCount(int vchType, DateTime? fromDate = null, DateTime? toDate = null, string searchText = null, VchListingFilterCriteria filters = null, bool favoritesOnly = false)
            => lines(vchType, VC.T2_ACC_DATA, fromDate, toDate, searchText).Count();

        private List<long> pendingVch(long billingAcCode, int vchType, out List<string> vchNos, DateTime? filterDate, long excludeVchCode)
        {
            var rows = oDbContext.Tran2Set.Where(t => t.VchType == vchType && t.RecType == VC.T2_ITEM_DATA && t.Balance1 != 0 && t.VchCode != excludeVchCode).ToList()
                .Where(t => !filterDate.HasValue || t.Date <= filterDate.Value).Select(t => t.VchCode).Distinct().ToList();
            var heads = oDbContext.Tran1Set.Where(t => rows.Contains(t.VchCode) && t.MasterCode1 == billingAcCode).ToList()
                .OrderBy(t => t.Date).ThenBy(t => t.VchCode).ToList();
            vchNos = heads.Select(t => t.VchNo).ToList();
            return heads.Select(t => (long)t.VchCode).ToList();
        }

        public List<long> getPartyPendingOrderVch(long billingAcCode, int asVchType, out List<string> vchNos, DateTime? filterDate = null, long excludeVchCode = 0)
            => pendingVch(billingAcCode, asVchType, out vchNos, filterDate, excludeVchCode);

        public List<long> getPartyPendingQuotationVch(long billingAcCode, int asVchType, out List<string> vchNos, DateTime? filterDate = null, long excludeVchCode = 0)
            => pendingVch(billingAcCode, asVchType, out vchNos, filterDate, excludeVchCode);

        public List<long> getPartyPendingChallanVch(long billingAcCode, int locationType, int CommandType, out List<string> vchNos, DateTime? filterDate = null, long excludeVchCode = 0)
            => throw noColumn("Pending challans by location type");

        public long getVchFirstItemcode(long vchCode, out string itemName)
        {
            var row = rowsOf((int)vchCode, VC.T2_ITEM_DATA).FirstOrDefault();
            long code = row?.MasterCode1 ?? 0;
            itemName = row == null ? "" : getMaster1ByCode((int)code)?.Name ?? "";
            return code;
        }

        public void getSaleAndTaxAmtNonGST(long vchCode, ref double taxableAmt, ref double nonTaxableAmt, ref double invChargesAmt, bool isRCM = false)
            => throw noColumn("Non-GST sale and tax amounts");

        public string getVchDataFromPrevFinYrXML(long p1, int p2, int p3) => throw noColumn("Previous year XML data");

        public bool isPurcBillExist(string billNo, long masterCode, int compCode, out long vchCode, out DateTime givenDate)
            => throw noColumn("Purchase bill number");

        public bool isSaleVchExist(string orderNo, long masterCode, int compCode, out long vchCode, out DateTime givenDate)
            => throw noColumn("Sale order number");
    }
}
