using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Whether transactions of some kind exist in the company, as LINQ over the voucher tables (the
    /// configuration screens lock an option once such vouchers are there). Voucher lines follow the
    /// DashboardRepository layout: Tran2 item lines (RecType T2_ITEM_DATA) carry the item in
    /// MasterCode1, the material centre in MasterCode2, the quantity in Value1, the price in Value2,
    /// the amount in Value3 and the still pending quantity of an order or challan in Balance1;
    /// account lines (T2_ACC_DATA) the account in MasterCode1 and the amount in Value1.
    /// </summary>
    public class TranServicesRepository : ITranServicesRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public TranServicesRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private IQueryable<Tran2Entity> itemLines => oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ITEM_DATA);

        /// <summary>
        /// An inventory line that names a material centre.
        /// </summary>
        public bool ifMCWiseInventoryTranExists() => itemLines.Any(t => t.MasterCode2 > 0);

        /// <summary>
        /// More than one material centre master.
        /// </summary>
        public bool ifMultiMCExist() => oDbcontext.Master1Set.Count(m => m.MasterType == MC.MC_MAST) > 1;

        /// <summary>
        /// A voucher whose item lines name more than one material centre.
        /// </summary>
        public bool isVchWithMCAtItemLevelExist()
            => itemLines.Where(t => t.MasterCode2 > 0).Select(t => new { t.VchCode, t.MasterCode2 }).Distinct().ToList()
                .GroupBy(t => t.VchCode).Any(g => g.Count() > 1);

        /// <summary>
        /// A challan (material receipt or issue) item line of which some quantity is adjusted, i.e.
        /// whose pending quantity (Balance1) is less than its quantity.
        /// </summary>
        public bool ifChallanAdjustmentExist()
            => itemLines.Where(t => t.VchType == VC.MATERIAL_RECEIPT || t.VchType == VC.MATERIAL_ISSUE).ToList()
                .Any(t => Math.Abs(t.Balance1) < Math.Abs(t.Value1) - VC.ZERO_VAL);

        public bool ifSaleReturnQtyTranExist() => itemLines.Any(t => t.VchType == VC.SALE_RETURN && t.Value1 != 0);

        public bool ifPurcReturnQtyTranExist() => itemLines.Any(t => t.VchType == VC.PURCHASE_RETURN && t.Value1 != 0);

        /// <summary>
        /// An item with an alias of its own besides its name and alias: a Help1 row of an item whose
        /// text is neither the item's name nor its alias.
        /// </summary>
        public bool ifMultipleItemAliasExist()
        {
            var items = oDbcontext.Master1Set.Where(m => m.MasterType == MC.ITEM_MAST).ToList().ToDictionary(m => m.Code);
            return oDbcontext.Help1Set.Where(h => h.MasterType == MC.ITEM_MAST).ToList().Any(h =>
                items.TryGetValue(h.Code, out var item) && !string.IsNullOrWhiteSpace(h.NameAlias)
                && !same(h.NameAlias, item.Name) && !same(h.NameAlias, item.Alias));
        }

        private static bool same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True when a voucher of one of the types exists; vchTypeCodesStr gets the types found, comma-separated.
        /// </summary>
        public bool tranExistForVchTypes(List<int> vchTypeCodes, ref string vchTypeCodesStr)
        {
            var wanted = (vchTypeCodes ?? new List<int>()).ToList();
            var found = oDbcontext.Tran1Set.Where(t => t.VchType.HasValue && wanted.Contains(t.VchType.Value))
                .Select(t => t.VchType.Value).Distinct().ToList().OrderBy(v => v).ToList();
            vchTypeCodesStr = string.Join(",", found);
            return found.Count > 0;
        }

        /// <summary>
        /// A voucher dated stDt..edDt of another type than voucher vchCode.
        /// </summary>
        public bool tranExistsForOtherVchTypes(int vchCode, DateTime stDt, DateTime edDt)
        {
            int? type = oDbcontext.Tran1Set.Where(t => t.VchCode == vchCode).Select(t => t.VchType).FirstOrDefault();
            return oDbcontext.Tran1Set.Any(t => t.VchCode != vchCode && t.Date >= stDt && t.Date <= edDt && t.VchType != type);
        }

        /// <summary>
        /// A post-dated cheque line (account or sub-account lines of PDC vouchers).
        /// </summary>
        public bool tranExistForPDC() => oDbcontext.Tran2Set.Any(t => t.RecType == VC.T2_ACC_DATA_PDC || t.RecType == VC.T2_SUB_ACC_DATA_PDC);

        /// <summary>
        /// A voucher carrying a GST advance (receipt, payment, their refunds or adjustments).
        /// </summary>
        public bool checkIfAdvanceTranExists()
        {
            var advance = new short[]
            {
                (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_RECEIPT, (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_RECEIPT_REFUND,
                (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_PAID_UNREG_DLR, (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_PAID_UNREG_DLR_REFUND,
                (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_ADJUSTED_IN_SALE, (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_PAYMENT,
                (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_PAYMENT_REFUND, (short)Controller.Constants.GlobalVars.GST_RT_ADVANCE_ADJUSTED_IN_PURC
            };
            return oDbcontext.Tran1Set.Any(t => advance.Contains(t.GSTRectype));
        }

        /// <summary>
        /// The item lines of itemCode in voucher vchCode (all vouchers when vchCode is 0), with quantity,
        /// price and amount. The voucher tables keep no manufacturing date, so every line is given
        /// whatever mfgDate says.
        /// </summary>
        public List<Tran2ItemRow> getTran2ItemDataForPricing(long vchCode, long itemCode, DateTime mfgDate, bool ignoreMfgDateAndGivePricesOfAllMfgDates)
        {
            int vch = (int)vchCode, item = (int)itemCode;
            return itemLines.Where(t => t.MasterCode1 == item && (vch == 0 || t.VchCode == vch)).ToList()
                .OrderBy(t => t.Date).ThenBy(t => t.VchCode).ThenBy(t => t.SrNo)
                .Select(t => new Tran2ItemRow
                {
                    VchCode = t.VchCode, VchDate = t.Date, RowNumber = (short)t.SrNo,
                    Qty = t.Value1, Rate = t.Value2, Amount = t.Value3, TaxableAmount = t.Value3
                }).ToList();
        }

        /// <summary>
        /// Scheme lines are not kept in the voucher tables, so no voucher is found under a scheme.
        /// </summary>
        public bool isSchemeTranExistBetweenDateRange(long schemeCode, DateTime stDt, DateTime edDt, ref string itemDetails) => false;

        /// <summary>
        /// Accounts whose GSTIN carries the PAN (characters 3 to 12 of a GSTIN), and those whose
        /// master names the PAN (the AccountDTO it saved).
        /// </summary>
        public List<int> getMasterCodesByITPAN(string itPAN)
        {
            string pan = (itPAN ?? "").Trim().ToUpperInvariant();
            if (pan.Length == 0) return new List<int>();
            var byGSTIN = oDbcontext.MasterAddressInfoSet.Where(a => a.CTXREGCODE != null).ToList()
                .Where(a => a.CTXREGCODE.Trim().Length >= 12 && a.CTXREGCODE.Trim().Substring(2, 10).ToUpperInvariant() == pan)
                .Select(a => int.TryParse(a.CMASTERID, out int c) ? c : 0).Where(c => c > 0);
            var byPAN = oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO).ToList()
                .Where(c => (Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.DTOs.AccountDTO>(c.Value ?? "{}")?.Address?.ITPAN ?? "").Trim().ToUpperInvariant() == pan)
                .Select(c => c.Code);
            return byGSTIN.Concat(byPAN).Distinct().ToList();
        }

        /// <summary>
        /// The sum of account mastCode's lines dated before stDt, voucher vchCode left out, of the given
        /// voucher types (all types when none is given).
        /// </summary>
        public double getTran2AccDataSum(int mastCode, DateTime stDt, long vchCode, short[] vchTyes, bool fromBankReco)
        {
            int vch = (int)vchCode;
            var types = (vchTyes ?? new short[0]).ToList();
            var q = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 == mastCode && t.Date < stDt && t.VchCode != vch);
            if (types.Count > 0) q = q.Where(t => types.Contains(t.VchType));
            return q.Select(t => (double?)t.Value1).Sum() ?? 0;
        }

        /// <summary>
        /// Whether the value is used as parameter pNo (ParamText1..13) in the item parameter details of vouchers or
        /// masters; with chkGrp, of the items of the group grpCode only.
        /// </summary>
        public bool isTranExistForParamValue(string paramValue, long grpCode, bool chkGrp, int pNo)
        {
            string value = (paramValue ?? "").Trim();
            if (value.Length == 0 || pNo < 1 || pNo > 13) return false;
            var row = System.Linq.Expressions.Expression.Parameter(typeof(ItemParamDetEntity), "r");
            var uses = System.Linq.Expressions.Expression.Lambda<Func<ItemParamDetEntity, bool>>(System.Linq.Expressions.Expression.Equal(
                System.Linq.Expressions.Expression.Property(row, "ParamText" + pNo), System.Linq.Expressions.Expression.Constant(value)), row);
            var q = oDbcontext.ItemParamDetSet.Where(uses);
            if (chkGrp)
            {
                int grp = (int)grpCode;
                var items = oDbcontext.Master1Set.Where(m => m.MasterType == MC.ITEM_MAST && m.ParentGroupCode == grp).Select(m => m.Code);
                q = q.Where(r => items.Contains(r.ItemCode));
            }
            return q.Any();
        }
    }
}
