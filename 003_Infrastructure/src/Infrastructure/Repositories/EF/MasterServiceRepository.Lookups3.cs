using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Lists and totals the utility screens read from the masters as their screens saved them (the
/// AccountDTO of an account, Config AccountRepository.RECTYPE_ACCOUNT_DTO, its opening in Folio1 credit positive;
/// the ItemDTO of an item; the GroupMastDTO of a group) and from the vouchers' account lines (Tran2
/// T2_ACC_DATA, Value1 debit positive).
/// </summary>
public partial class MasterServiceRepository
{
    /// <summary>The masters of the type (the image upload screen passes 6 items or 2 accounts): code, name and alias, by name.</summary>
    public List<(long, string, string)> getMastersForBulkImageUpload(int mastType)
        => ofType(mastType).OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).Select(m => ((long)m.Code, m.Name ?? "", m.Alias ?? "")).ToList();

    /// <summary>The names of the item's main and alternate units as its master saved them; "" when none.</summary>
    public (string, string) getItemUnitNames(long itemCode)
    {
        var item = savedItem(itemCode);
        return (item?.MainUnitName ?? item?.MainUnit ?? "", item?.AltUnitName ?? item?.AltUnit ?? "");
    }

    /// <summary>
    /// The tax category (its master code) and HSN code of an item group (the item master passes the
    /// group picked, whose items take them) or of an item; 0 and "" when none is specified.
    /// </summary>
    public (long, string) GetItemTaxDetails(long itemCode)
    {
        var m = byCode(itemCode);
        if (m == null) return (0, "");
        string taxCat, hsn;
        if (m.MasterType == MC.IGRP_MAST)
        {
            var grp = getGrpMastData(m.Code);
            (taxCat, hsn) = (grp?.TaxCatName, grp?.ItemHSNCode);
        }
        else
        {
            var item = savedItem(m.Code);
            (taxCat, hsn) = (item?.TaxCategory, item?.HSNCode);
        }
        return (string.IsNullOrWhiteSpace(taxCat) ? 0 : byName(taxCat, MC.TAX_CATEGORY_MAST)?.Code ?? 0, hsn ?? "");
    }

    /// <summary>
    /// The accounts under the group (every account when 0) for the auto adjustment of bill references:
    /// code, whether the account keeps bill-by-bill references, and its group.
    /// </summary>
    public List<(int Code, bool Auto, int GrpCode)> getAccountsForAutoAdjust(long grpCode)
    {
        var under = grpCode > 0 ? new HashSet<long>(descendants(grpCode, false)) : null;
        var billByBill = new HashSet<int>(accountDtos().Where(x => x.Dto.BillByBillBalancing).Select(x => x.Code));
        return ofType(MC.ACC_MAST).Where(m => under == null || under.Contains(m.Code)).OrderBy(m => m.Code)
            .Select(m => (m.Code, billByBill.Contains(m.Code), m.ParentGroupCode ?? 0)).ToList();
    }

    /// <summary>
    /// (name, code) of the accounts under the bank group (Bank Accounts, Bank O/D) or its sub-groups, by name: the bank
    /// accounts a bank statement can be reconciled against.
    /// </summary>
    public List<(string, int)> getBankAccountsUnderGroup(int grpCode) => getMastersNameList(MC.ACC_MAST, grpCode);

    /// <summary>The parties of the sale and purchase orders, with their groups, for the auto adjustment of order references.</summary>
    public List<(int Code, int GrpCode)> getAccountsForOrderAutoAdjust()
    {
        var parties = new HashSet<int>(oDbcontext.Tran1Set.Where(t => (t.VchType == VC.SALE_ORDER || t.VchType == VC.PURCHASE_ORDER) && t.MasterCode1 != null)
            .Select(t => t.MasterCode1.Value).ToList());
        return ofType(MC.ACC_MAST).Where(m => parties.Contains(m.Code)).OrderBy(m => m.Code).Select(m => (m.Code, m.ParentGroupCode ?? 0)).ToList();
    }

    /// <summary>The items, each with whether it keeps batch-wise details, for the auto adjustment of batch references.</summary>
    public List<(int Code, bool Auto)> getItemsForAutoAdjust()
    {
        var batchWise = new HashSet<int>(itemDtos().Where(x => x.Dto.BatchByBatchDetails).Select(x => x.Code));
        return ofType(MC.ITEM_MAST).OrderBy(m => m.Code).Select(m => (m.Code, batchWise.Contains(m.Code))).ToList();
    }

    /// <summary>
    /// The opening and closing trial balance totals over the accounts, in the order the startup check
    /// reads them: credit and debit of the openings, debit and credit of the closing balances (opening
    /// plus the year's account lines).
    /// </summary>
    public (double, double, double, double) getTrialBalanceTotals()
    {
        var openings = oDbcontext.Folio1Set.Select(f => new { f.Number, f.Amount1 }).ToList().ToDictionary(f => f.Number, f => -(f.Amount1 ?? 0));
        var lines = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 != null).ToList()
            .GroupBy(t => t.MasterCode1.Value).ToDictionary(g => g.Key, g => g.Sum(t => t.Value1));
        double crOb = 0, drOb = 0, drCb = 0, crCb = 0;
        foreach (var code in ofType(MC.ACC_MAST).Select(m => m.Code))
        {
            double opening = openings.TryGetValue(code, out double o) ? o : 0;
            double closing = opening + (lines.TryGetValue(code, out double l) ? l : 0);
            if (opening > 0) drOb += opening; else crOb -= opening;
            if (closing > 0) drCb += closing; else crCb -= closing;
        }
        return (crOb, drOb, drCb, crCb);
    }
}
