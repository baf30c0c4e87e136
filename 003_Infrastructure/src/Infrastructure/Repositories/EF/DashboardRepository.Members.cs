using Controller.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using System;
using System.Collections.Generic;
using System.Linq;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    public partial class DashboardDataStore
    {
        internal bool Loaded => _loaded;
        internal List<Tran2ItemRow> Tran2Items => oTran2Item;

        /// <summary>
        /// Takes the snapshot: voucher headers, item and account lines, bill references, voucher
        /// bills (Tran4) and daily balances, and the highest financial year (April to March) seen.
        /// </summary>
        internal void Load(IMasterDbContext db)
        {
            oTran1 = db.Tran1Set.AsEnumerable().Select(t => new Tran1Row
            {
                VchCode = t.VchCode, VchType = (short)(t.VchType ?? 0), Date = t.Date ?? DateTime.MinValue,
                VchAmtBaseCur = t.VchAmtBaseCur ?? 0, VchSalePurcAmt = t.VchSalePurcAmt, VchSeriesCode = t.VchSeriesCode ?? 0,
                MasterCode1 = t.MasterCode1 ?? 0, MasterCode2 = t.MasterCode2, CM1 = t.CM1, TranType = t.TranType,
                ApprovalStatus = t.ApprovalStatus, CurConRate = t.CurConRate, EInvAckNo = t.EInvAckNo, GSTRectype = t.GSTRectype
            }).ToList();
            var lines = db.Tran2Set.AsEnumerable().ToList();
            oTran2Item = lines.Where(t => t.RecType == VC.T2_ITEM_DATA).Select(t => new Tran2ItemRow
            {
                Value1 = t.Value1, Value2 = t.Value2, Value3 = t.Value3, D6 = t.D6, D8 = t.D8, D13 = t.D13,
                MasterCode1 = t.MasterCode1 ?? 0, MasterCode2 = t.MasterCode2, VchType = t.VchType, Date = t.Date,
                VchCode = t.VchCode, VchNo = t.VchNo, SrNo = t.SrNo, CM3 = t.CM3, TranType = t.TranType,
                Balance1 = t.Balance1, VchSeriesCode = t.VchSeriesCode, RecType = t.RecType
            }).ToList();
            oTran2Acc = lines.Where(t => t.RecType == VC.T2_ACC_DATA).Select(t => new Tran2AccRow
            {
                Value1 = t.Value1, MasterCode1 = t.MasterCode1 ?? 0, VchType = t.VchType, Date = t.Date,
                VchSeriesCode = t.VchSeriesCode, VchCode = t.VchCode
            }).ToList();
            oTran3 = db.Tran3Set.AsEnumerable().Select(t => new Tran3Row
            {
                RefCode = t.RefCode, Value1 = t.Value1, Value2 = t.Value2, MasterCode1 = t.MasterCode1, CM1 = t.CM1,
                Date = t.Date, RecType = t.RecType, VchType = t.VchType, TranType = t.TranType, Method = t.Method,
                ApprovalStatus = t.ApprovalStatus, No = t.No, VchCode = t.VchCode, MasterCode2 = t.MasterCode2,
                DueDate = t.DueDate ?? t.Date
            }).ToList();
            oVchBills = db.Tran4Set.AsEnumerable().Select(t => new Tran4Row
            {
                D1 = t.D1, D2 = t.D2, D3 = t.D3, MasterCode1 = t.MasterCode1, MasterCode2 = t.MasterCode2
            }).ToList();
            oBalData = db.DailySumSet.AsEnumerable().Select(d => new DailySumRow
            {
                MasterCode1 = d.MasterCode1, MasterCode2 = d.MasterCode2, Date = d.Date, Dr1 = d.Dr1, Cr1 = d.Cr1,
                Dr2 = d.Dr2, Cr2 = d.Cr2, D1 = d.D1, D2 = d.D2, D3 = d.D3, D4 = d.D4
            }).ToList();
            oMaxFy = oTran1.Count == 0 ? 0 : oTran1.Max(t => t.Date.Month >= 4 ? t.Date.Year : t.Date.Year - 1);
            _loaded = true;
        }
    }

    /// <summary>
    /// The dashboard figures as LINQ over the company context. Sale and purchase totals are the
    /// vouchers' VchSalePurcAmt, payments and receipts their VchAmtBaseCur. Item lines of Tran2
    /// (RecType T2_ITEM_DATA) carry the quantity in Value1 (inward positive, outward negative), the
    /// amount in Value3, the material centre in MasterCode2 and the still pending quantity of an
    /// order or challan in Balance1. Bill references (Tran3) carry the amount in Value1, debit
    /// positive, so a bill with a debit balance is receivable and one with a credit balance payable.
    /// </summary>
    public partial class DashboardRepository
    {
        public DashboardRepository(IMasterDbContext context)
        {
            oDbContext = context;
        }

        public void Dispose()
        {
            if (isConnOwned && conn != null)
            {
                conn.Dispose();
                conn = null;
                isConnOwned = false;
            }
        }

        /// <summary>
        /// Clears the running figures and, once per process, loads the current user's voucher
        /// series restriction (the series of the group the user's rights specify).
        /// </summary>
        public void setPrivateFields()
        {
            openingBal = closingBal = totalDebit = totalCredit = netBal = 0;
            lock (userWiseLock)
            {
                if (userWiseLoaded) return;
                var rights = currentRights(out _);
                userWiseRestricted = rights != null && rights.specifyVchSeriesGrp;
                userVchSeries = userWiseRestricted ? getVchSeriesCodeListBasedOnVsGrp(getVchSeriesGrpCode()) : new List<int>();
                userWiseLoaded = true;
            }
        }

        private IQueryable<Tran1Entity> vouchers(int vchType, DateTime fromDate, DateTime toDate)
        {
            var q = oDbContext.Tran1Set.Where(t => t.VchType == vchType && t.Date >= fromDate && t.Date <= toDate);
            List<int> series;
            lock (userWiseLock) series = userWiseRestricted ? userVchSeries : null;
            if (series != null) q = q.Where(t => series.Contains(t.VchSeriesCode ?? 0));
            return q;
        }

        private double salePurcAmt(int vchType, DateTime fromDate, DateTime toDate)
            => vouchers(vchType, fromDate, toDate).Sum(t => (double?)t.VchSalePurcAmt) ?? 0;

        private double vchAmt(int vchType, DateTime fromDate, DateTime toDate)
            => vouchers(vchType, fromDate, toDate).Sum(t => t.VchAmtBaseCur) ?? 0;

        public double getTotalSalesAmt(DateTime fromDate, DateTime toDate) => salePurcAmt(VC.SALE, fromDate, toDate);
        public double getTotalPurchaseAmt(DateTime fromDate, DateTime toDate) => salePurcAmt(VC.PURCHASE, fromDate, toDate);
        public double getTotalPaymentAmt(DateTime fromDate, DateTime toDate) => vchAmt(VC.PAYMENT, fromDate, toDate);
        public double getTotalReceiptAmt(DateTime fromDate, DateTime toDate) => vchAmt(VC.RECEIPT, fromDate, toDate);

        /// <summary>Sales less sale returns and purchases less purchase returns.</summary>
        public void getSalePurchaseNet(DateTime fromDate, DateTime toDate, out double netSale, out double netPurchase)
        {
            netSale = getTotalSalesAmt(fromDate, toDate) - salePurcAmt(VC.SALE_RETURN, fromDate, toDate);
            netPurchase = getTotalPurchaseAmt(fromDate, toDate) - salePurcAmt(VC.PURCHASE_RETURN, fromDate, toDate);
        }

        /// <summary>
        /// Per cent change of amount against the comparison period fromDate..toDate that the screen
        /// gives (0 when that period has none); isTrendUP tells whether it rose.
        /// </summary>
        private static double trend(double prevAmt, double amt, ref bool isTrendUP)
        {
            isTrendUP = amt >= prevAmt;
            return prevAmt == 0 ? 0 : (amt - prevAmt) / prevAmt * 100;
        }

        public double getSaleAmtTrendComparison(DateTime fromDate, DateTime toDate, ref bool isTrendUP, double saleAmt)
            => trend(getTotalSalesAmt(fromDate, toDate), saleAmt, ref isTrendUP);

        public double getPurchaseAmtTrendComparison(DateTime fromDate, DateTime toDate, ref bool isTrendUP, double purchaseAmt)
            => trend(getTotalPurchaseAmt(fromDate, toDate), purchaseAmt, ref isTrendUP);

        /// <summary>Group 111 Cash-in-Hand and 112 Bank Accounts (as MasterHelper names them).</summary>
        private const int GRP_CASH = 111;
        private const int GRP_BANK = 112;

        /// <summary>
        /// The accounts' balance up to asAtDate, summed as InvoiceRepository.getAccountBalance gives it (the
        /// opening and the account lines, credit positive), as the dashboards read it (they show it negated).
        /// </summary>
        private double balanceOf(List<int> accCodes, DateTime asAtDate)
        {
            var balances = new InvoiceRepository(oDbContext);
            return accCodes.Sum(acc => balances.getAccountBalance(acc, asAtDate));
        }

        public double getClosingBalanceOfCashAccounts(DateTime asAtDate)
        {
            getMasterCodesUnderGroupFast(GRP_CASH, MC.ACC_MAST, MC.AGRP_MAST, out var accounts, out _);
            return balanceOf(accounts, asAtDate);
        }

        public double getClosingBalanceOfBankAccounts(DateTime asAtDate)
        {
            getMasterCodesUnderGroupFast(GRP_BANK, MC.ACC_MAST, MC.AGRP_MAST, out var accounts, out _);
            return balanceOf(accounts, asAtDate);
        }

        /// <summary>
        /// Masters of type partyAndBranch under grpCode (through its sub-groups of type masterType) in
        /// partyMasterCodeList, and those sub-groups in nonPartyMasterCodeList.
        /// </summary>
        public void getMasterCodesUnderGroupFast(int grpCode, short partyAndBranch, short masterType,
            out List<int> partyMasterCodeList, out List<int> nonPartyMasterCodeList, bool log = false)
        {
            var all = oDbContext.Master1Set.Where(m => m.ParentGroupCode != null && (m.MasterType == partyAndBranch || m.MasterType == masterType))
                .Select(m => new { m.Code, m.MasterType, Parent = m.ParentGroupCode.Value }).ToList();
            var groups = new HashSet<int> { grpCode };
            var subGroups = new List<int>();
            for (bool added = true; added;)
            {
                added = false;
                foreach (var m in all)
                    if (m.MasterType == masterType && groups.Contains(m.Parent) && groups.Add(m.Code))
                    {
                        subGroups.Add(m.Code);
                        added = true;
                    }
            }
            partyMasterCodeList = all.Where(m => m.MasterType == partyAndBranch && groups.Contains(m.Parent)).Select(m => m.Code).ToList();
            nonPartyMasterCodeList = subGroups;
        }

        /// <summary>Balance of each bill (account and reference) up to toDate; item references are no bills.</summary>
        private List<double> billBalances(DateTime toDate)
            => oDbContext.Tran3Set.Where(t => t.Date <= toDate && t.RecType < InvoiceRepository.REF_CHALLAN).GroupBy(t => new { t.MasterCode1, t.RefCode })
                .Select(g => g.Sum(t => t.Value1)).ToList();

        public double getTotalReceivables(DateTime fromDate, DateTime toDate, bool charts = false)
            => billBalances(toDate).Where(b => b > 0).Sum();

        public double getTotalPayables(DateTime fromDate, DateTime toDate, bool charts = false)
            => -billBalances(toDate).Where(b => b < 0).Sum();

        public ReceivablesPayablesDTO getReceivablesAndPayables(DateTime fromDate, DateTime toDate)
        {
            var balances = billBalances(toDate);
            var dto = new ReceivablesPayablesDTO { receivables = balances.Where(b => b > 0).Sum(), payables = -balances.Where(b => b < 0).Sum() };
            // Overdue: pending bills whose due date (the new reference's due date, else its date) is before toDate.
            foreach (var bill in oDbContext.Tran3Set.Where(t => t.Date <= toDate && t.RecType < InvoiceRepository.REF_CHALLAN).ToList().GroupBy(t => new { t.MasterCode1, t.RefCode }))
            {
                double bal = bill.Sum(t => t.Value1);
                var newRef = bill.FirstOrDefault(t => t.Method == VC.METHOD_NEWREF) ?? bill.OrderBy(t => t.Date).First();
                if ((newRef.DueDate ?? newRef.Date) >= toDate) continue;
                if (bal > 0) dto.overdueReceivables += bal;
                else if (bal < 0) dto.overduePayables -= bal;
            }
            return dto;
        }

        /// <summary>
        /// Outstanding bills by age at toDate, counted from the new reference's due date (else its
        /// date): bucket i holds ages up to ageingLimits[i] days, the last bucket the older ones.
        /// </summary>
        public ReceivablesAgeingDTO getReceivablesPayablesAgeing(DateTime toDate, int[] ageingLimits, bool areReceivables = true)
        {
            var limits = ageingLimits ?? new int[0];
            var amounts = new double[limits.Length + 1];
            foreach (var bill in oDbContext.Tran3Set.Where(t => t.Date <= toDate && t.RecType < InvoiceRepository.REF_CHALLAN).ToList().GroupBy(t => new { t.MasterCode1, t.RefCode }))
            {
                double bal = bill.Sum(t => t.Value1);
                if (areReceivables ? bal <= 0 : bal >= 0) continue;
                var newRef = bill.FirstOrDefault(t => t.Method == VC.METHOD_NEWREF) ?? bill.OrderBy(t => t.Date).First();
                int days = (toDate - (newRef.DueDate ?? newRef.Date)).Days;
                int bucket = 0;
                while (bucket < limits.Length && days > limits[bucket]) bucket++;
                amounts[bucket] += Math.Abs(bal);
            }
            var dto = new ReceivablesAgeingDTO();
            if (areReceivables) dto.receivable = amounts; else dto.payable = amounts;
            return dto;
        }

        private IQueryable<Tran2Entity> itemLines() => oDbContext.Tran2Set.Where(t => t.RecType == VC.T2_ITEM_DATA);

        /// <summary>
        /// Stock quantity of each item up to asAtDate valued at its average inward rate; isBillOnly
        /// leaves out challans (material issue and receipt). A stock transfer only moves stock between
        /// stores: it changes neither the company's quantity nor its average rate, and is left out.
        /// </summary>
        public double getClosingStock(DateTime asAtDate, bool isBillOnly = false)
        {
            var lines = itemLines().Where(t => t.Date <= asAtDate && t.VchType != VC.STOCK_TRANSFER);
            if (isBillOnly) lines = lines.Where(t => t.VchType != VC.MATERIAL_ISSUE && t.VchType != VC.MATERIAL_RECEIPT);
            var perItem = lines.GroupBy(t => t.MasterCode1).Select(g => new
            {
                Qty = g.Sum(t => t.Value1),
                InQty = g.Sum(t => t.Value1 > 0 ? t.Value1 : 0),
                InAmt = g.Sum(t => t.Value1 > 0 ? t.Value3 : 0)
            }).ToList();
            return perItem.Where(p => p.InQty > 0).Sum(p => p.Qty * p.InAmt / p.InQty);
        }

        public double getStockBalance(DateTime asAtDate) => getClosingStock(asAtDate);

        /// <summary>Net sales less net purchases plus the change in stock over the period.</summary>
        public double getProfitAndLossAmt(DateTime fromDate, DateTime toDate, bool log = false)
        {
            getSalePurchaseNet(fromDate, toDate, out double netSale, out double netPurchase);
            return netSale - netPurchase + getClosingStock(toDate) - getClosingStock(fromDate.AddDays(-1));
        }

        public int getMaxAgeingItems(DateTime fromDate, DateTime toDate, ref int unmovedItemDays)
        {
            var lastMoved = itemLines().Where(t => t.Date <= toDate).GroupBy(t => t.MasterCode1).Select(g => g.Max(t => t.Date)).ToList();
            if (lastMoved.Count == 0)
            {
                unmovedItemDays = 0;
                return 0;
            }
            DateTime oldest = lastMoved.Min();
            unmovedItemDays = (toDate - oldest).Days;
            return lastMoved.Count(d => d == oldest);
        }

        public int getTotalUnmovedItems(DateTime fromDate, DateTime toDate)
        {
            var moved = itemLines().Where(t => t.Date >= fromDate && t.Date <= toDate).Select(t => t.MasterCode1).Distinct();
            return oDbContext.Master1Set.Count(m => m.MasterType == MC.ITEM_MAST && !moved.Contains((int?)m.Code));
        }

        /// <summary>The same count from the in-memory store when it is loaded.</summary>
        public int getTotalUnmovedItemsFast(DateTime fromDate, DateTime toDate)
        {
            DashboardDataStore store;
            lock (dataStoreLock) store = dataStoreLoaded ? dataStore : null;
            if (store == null || !store.Loaded) return getTotalUnmovedItems(fromDate, toDate);
            var moved = new HashSet<int>(store.Tran2Items.Where(t => t.Date >= fromDate && t.Date <= toDate).Select(t => t.MasterCode1));
            return oDbContext.Master1Set.Where(m => m.MasterType == MC.ITEM_MAST).Select(m => m.Code).ToList().Count(c => !moved.Contains(c));
        }

        public int getTotalItemsCount() => oDbContext.Master1Set.Count(m => m.MasterType == MC.ITEM_MAST);

        /// <summary>Items whose stock at asAtDate is below the minimum level of the item master (Value4, the D4 column).</summary>
        public int getTotalItemBelowMinQty(DateTime asAtDate)
        {
            var mins = oDbContext.Master1Set.Where(m => m.MasterType == MC.ITEM_MAST && m.Value4 > 0)
                .Select(m => new { m.Code, Min = m.Value4.Value }).ToList();
            var qty = itemLines().Where(t => t.Date <= asAtDate).GroupBy(t => t.MasterCode1 ?? 0)
                .Select(g => new { Code = g.Key, Qty = g.Sum(t => t.Value1) }).ToList().ToDictionary(x => x.Code, x => x.Qty);
            return mins.Count(m => (qty.TryGetValue(m.Code, out double q) ? q : 0) < m.Min);
        }

        /// <summary>Vouchers of vchType in the period with a line of recType still pending.</summary>
        private int pendingVouchers(int vchType, int recType, DateTime fromDate, DateTime toDate)
        {
            return oDbContext.Tran2Set.Where(t => t.VchType == vchType && t.RecType == recType && t.Date >= fromDate && t.Date <= toDate && t.Balance1 > 0)
                .Select(t => t.VchCode).Distinct().Count();
        }

        /// <summary>Pending sale orders (isSales), else pending purchase orders, as the dashboard's tiles ask.</summary>
        public int getPendingOrder(DateTime fromDate, DateTime toDate, bool isSales)
            => pendingVouchers(isSales ? VC.SALE_ORDER : VC.PURCHASE_ORDER, VC.T2_ITEM_ORDER, fromDate, toDate);

        public void getPendingOrdersBoth(DateTime fromDate, DateTime toDate, out int saleCount, out int purchaseCount)
        {
            saleCount = getPendingOrder(fromDate, toDate, true);
            purchaseCount = getPendingOrder(fromDate, toDate, false);
        }

        /// <summary>Pending delivery challans (material issue, isSales), else pending purchase challans (material receipt).</summary>
        public int getPendingChallans(DateTime fromDate, DateTime toDate, bool isSales)
            => pendingVouchers(isSales ? VC.MATERIAL_ISSUE : VC.MATERIAL_RECEIPT, VC.T2_ITEM_DATA, fromDate, toDate);

        public void getPendingChallansBoth(DateTime fromDate, DateTime toDate, out int deliveryCount, out int purchaseCount)
        {
            deliveryCount = getPendingChallans(fromDate, toDate, true);
            purchaseCount = getPendingChallans(fromDate, toDate, false);
        }

        public List<int> getVchSeriesCodeListBasedOnVsGrp(int vsGrpCode)
            => oDbContext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.ParentGroupCode == vsGrpCode).Select(m => m.Code).ToList();

        /// <summary>General rights of the signed-in user (GlobalVars.currUser), null when none.</summary>
        private UserGeneralRightsEntity currentRights(out int userId)
        {
            userId = 0;
            string name = Controller.Constants.GlobalVars.currUser;
            if (string.IsNullOrEmpty(name)) return null;
            var user = oDbContext.UserProfileSet.ToList().FirstOrDefault(u => string.Equals(u.userName, name, StringComparison.OrdinalIgnoreCase));
            if (user == null) return null;
            int id = userId = user.userId;
            return oDbContext.UserGeneralRightsSet.FirstOrDefault(r => r.UserId == id);
        }

        private int groupCodeByName(short masterType, string name)
            => oDbContext.Master1Set.Where(m => m.MasterType == masterType && m.Name == name).Select(m => m.Code).FirstOrDefault();

        public int getVchSeriesGrpCode()
        {
            var rights = currentRights(out _);
            return rights != null && rights.specifyVchSeriesGrp ? groupCodeByName(MC.VCH_SERIES_GRP_MAST, rights.vchSeriesGrpName) : 0;
        }

        public int getMasterSeriesGrpCode()
        {
            var rights = currentRights(out _);
            return rights != null && rights.specifyMasterSeriesGrp ? groupCodeByName(MC.MAST_SERIES_GRP_MAST, rights.masterSeriesGrpName) : 0;
        }

        /// <summary>Whether the signed-in user is tied to a voucher series group; kept as the last result.</summary>
        public UserWiseResult getVsGrpCodeUserWise()
        {
            var rights = currentRights(out int userId);
            return keepResult(new UserWiseResult { UserId = userId, IsAllowed = rights != null && rights.specifyVchSeriesGrp });
        }

        public UserWiseResult getMasterSeriesGrpCodeUserWise()
        {
            var rights = currentRights(out int userId);
            return keepResult(new UserWiseResult { UserId = userId, IsAllowed = rights != null && rights.specifyMasterSeriesGrp });
        }

        private static UserWiseResult keepResult(UserWiseResult result)
        {
            lock (userWiseLock)
            {
                prevUserWiseResult = lastUserWiseResult;
                lastUserWiseResult = result;
            }
            return result;
        }

        /// <summary>Masters of masterType placed under the master series group msGrpCode.</summary>
        public List<int> getMasterCodeListBasedOnMsGrp(int msGrpCode, short masterType)
            => oDbContext.Master1Set.Where(m => m.MasterType == masterType && m.ParentGroupCode == msGrpCode).Select(m => m.Code).ToList();

        public bool isMasterSeriesTaggingEnabledInMaster(short masterType)
        {
            var groups = oDbContext.Master1Set.Where(g => g.MasterType == MC.MAST_SERIES_GRP_MAST).Select(g => (int?)g.Code);
            return oDbContext.Master1Set.Any(m => m.MasterType == masterType && groups.Contains(m.ParentGroupCode));
        }

        /// <summary>Vouchers with an account line of one of the accounts.</summary>
        public List<int> getVchCodeList(List<int> accCodeList, short dsfGrpCode = 0, short RAUserCode = 0)
        {
            var codes = accCodeList ?? new List<int>();
            return oDbContext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && codes.Contains(t.MasterCode1 ?? 0))
                .Select(t => t.VchCode).Distinct().ToList();
        }

        /// <summary>Date of the oldest bill reference; today when there is none.</summary>
        public DateTime getOldestTran3Date() => oDbContext.Tran3Set.Min(t => (DateTime?)t.Date) ?? DateTime.Today;

        /// <summary>Vouchers of the period whose other info (Config 155) marks an e-way bill as required.</summary>
        public int getEwayBillCount(DateTime fromDate, DateTime toDate)
        {
            var codes = new HashSet<int>(oDbContext.Tran1Set.Where(t => t.Date >= fromDate && t.Date <= toDate).Select(t => t.VchCode).ToList());
            return new GSTRepository(oDbContext).otherInfos().Count(x => x.Info.EWayBillReqd && codes.Contains(x.Code));
        }

        /// <summary>Vouchers of the period with an e-invoice acknowledgement number.</summary>
        public int getEinvoiceCount(DateTime fromDate, DateTime toDate)
            => oDbContext.Tran1Set.Count(t => t.Date >= fromDate && t.Date <= toDate && t.EInvAckNo != null && t.EInvAckNo != "");

        /// <summary>The dashboard has data to show once any voucher is saved.</summary>
        public bool showDataDashboard() => oDbContext.Tran1Set.Any();

        /// <summary>Takes a new snapshot; a load overtaken by a newer one (or a release) is dropped.</summary>
        public void loadDataIntoMemory()
        {
            int version;
            lock (dataStoreLock) version = ++loadVersion;
            var store = new DashboardDataStore();
            store.Load(oDbContext);
            lock (dataStoreLock)
            {
                if (version != loadVersion) return;
                dataStore = store;
                dataStoreLoaded = true;
            }
        }

        public void releaseInMemoryStore()
        {
            lock (dataStoreLock)
            {
                loadVersion++;
                dataStore = null;
                dataStoreLoaded = false;
            }
        }

        /// <summary>Average inward rate of the item at the material centre (any centre for 0) up to toDate; 0 without inward stock.</summary>
        public double getItemMCPrice(int itemMasterCode, int MCParty, DateTime toDate, int partyAcCode, double currAmt, double currQty, int prmtnSchCode = 0)
        {
            var inward = itemLines().Where(t => t.MasterCode1 == itemMasterCode && t.Date <= toDate && t.Value1 > 0);
            if (MCParty != 0) inward = inward.Where(t => t.MasterCode2 == MCParty);
            double qty = inward.Sum(t => (double?)t.Value1) ?? 0;
            double amt = inward.Sum(t => (double?)t.Value3) ?? 0;
            return qty > 0 ? amt / qty : 0;
        }

        /// <summary>Rate of the item's latest purchase line; 0 when it was never purchased.</summary>
        public double getItemMasterPurcPrice(int itemMasterCode)
        {
            var last = itemLines().Where(t => t.MasterCode1 == itemMasterCode && t.VchType == VC.PURCHASE && t.Value1 != 0)
                .OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode).Select(t => new { t.Value1, t.Value3 }).FirstOrDefault();
            return last == null ? 0 : Math.Abs(last.Value3 / last.Value1);
        }
    }
}
