using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Party-wise item rates (PIR, frmPIRConfig and its imports): one Config row per set (RECTYPE_PIR,
/// Code = the set's number, Value = JSON), a set being the rows of a PIR type (4 party-item,
/// 3 party-item group, 2 party group-item, 1 party group-item group) for a party or party group,
/// a voucher type and a branch, in force from its WEF date. A row (PIRData) names its item or item
/// group by MasterCode. A row is in force on a date when its set is the latest one, of those dated
/// on or before it, that holds the item.
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_PIR = 184;

    private sealed class PirSet
    {
        public int PirType;
        public long Code;
        public int VchType;
        public long BranchCode;
        public DateTime WEF;
        public List<PIRData> Rows = new List<PIRData>();
    }

    private List<(ConfigEntity row, PirSet set)> pirSets(int pirType, long code, int vchType, long branchCode)
        => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_PIR).ToList()
            .Select(c => (c, JsonConvert.DeserializeObject<PirSet>(c.Value)))
            .Where(x => x.Item2.PirType == pirType && x.Item2.Code == code && x.Item2.VchType == vchType && x.Item2.BranchCode == branchCode).ToList();

    /// <summary>The set of the date, added when there is none (not saved yet).</summary>
    private (ConfigEntity row, PirSet set) pirSetOn(int pirType, long code, int vchType, long branchCode, DateTime wef)
    {
        var found = pirSets(pirType, code, vchType, branchCode).FirstOrDefault(x => x.set.WEF == wef.Date);
        if (found.row != null) return found;
        int next = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_PIR).Select(c => (int?)c.Code).Max() ?? 0) + 1;
        var row = new ConfigEntity { RecType = RECTYPE_PIR, Code = next };
        oDbcontext.ConfigSet.Add(row);
        return (row, new PirSet { PirType = pirType, Code = code, VchType = vchType, BranchCode = branchCode, WEF = wef.Date });
    }

    private void savePirSet((ConfigEntity row, PirSet set) x)
    {
        x.row.Value = JsonConvert.SerializeObject(x.set);
        oDbcontext.SaveChanges();
    }

    private static PIRData pirRowOf(PirSet set, PIRData r)
    {
        var copy = JsonConvert.DeserializeObject<PIRData>(JsonConvert.SerializeObject(r));
        copy.BranchCode = set.BranchCode;
        if (copy.PIRWEF == default(DateTime)) copy.PIRWEF = set.WEF;
        return copy;
    }

    /// <summary>
    /// The rows of the party (code; with partyCode given, code is an item and partyCode the party) for
    /// the PIR type, voucher type and branch, limited to itemCodes when given: in force on date (with
    /// no date the latest of each item), or with allDates every row dated from date to toDate (only the
    /// latest of each item with onlyLatest). mcCode narrows nothing: sets are kept per branch.
    /// </summary>
    public List<PIRData> loadPIR(int pirType, long code, int vchType, DateTime? date = null, long mcCode = -1L, bool allDates = false, long branchCode = 0L, DateTime? toDate = null, bool onlyLatest = false, List<long> itemCodes = null, long partyCode = 0L)
    {
        var items = new HashSet<long>(itemCodes ?? new List<long>());
        if (partyCode > 0) items.Add(code);
        var rows = pirSets(pirType, partyCode > 0 ? partyCode : code, vchType, branchCode).Select(x => x.set)
            .Where(s => allDates ? (date == null || s.WEF >= date.Value.Date) && (toDate == null || s.WEF <= toDate.Value.Date) : date == null || s.WEF <= date.Value.Date)
            .OrderBy(s => s.WEF).SelectMany(s => s.Rows.Select(r => (s, r))).Where(x => items.Count == 0 || items.Contains(x.r.MasterCode)).ToList();
        if (!allDates || onlyLatest)
            rows = rows.GroupBy(x => x.r.MasterCode).Select(g => g.Last()).ToList();
        return rows.OrderBy(x => x.r.MasterCode).ThenBy(x => x.s.WEF).Select(x => pirRowOf(x.s, x.r)).ToList();
    }

    /// <summary>
    /// Saves the rows into the party's set of the date (null: no date): the set's rows of the items in
    /// scope are replaced by them. The scope is the rows' own items and itemCodes, with saveMode 2 the
    /// items under grpCode too and with saveMode 3 (all items) the whole set.
    /// </summary>
    public void savePIR(int pirType, long code, long grpCode, List<PIRData> pirData, int vchType, long branchCode, List<long> itemCodes, int saveMode, DateTime? date = null, long mcCode = -1L)
    {
        var rows = (pirData ?? new List<PIRData>()).Where(r => r != null && r.MasterCode != 0).ToList();
        var scope = new HashSet<long>(rows.Select(r => r.MasterCode).Concat(itemCodes ?? new List<long>()));
        if (saveMode == 2 && grpCode > 0) scope.UnionWith(getAllChildArr(grpCode, MC.ITEM_MAST));
        var x = pirSetOn(pirType, code, vchType, branchCode, date ?? default(DateTime));
        x.set.Rows.RemoveAll(r => saveMode == 3 || scope.Contains(r.MasterCode));
        x.set.Rows.AddRange(rows);
        savePirSet(x);
    }

    /// <summary>
    /// Saves one item's row (pirData.MasterCode) into the set of the party the screen passes as the
    /// second argument, of the row's WEF date (else of date), replacing the item's row there.
    /// </summary>
    public void savePIRForItem(int pirType, long code, PIRData pirData, int vchType, DateTime date, long branchCode)
    {
        if (pirData == null || pirData.MasterCode == 0) return;
        var x = pirSetOn(pirType, code, vchType, branchCode, pirData.PIRWEF == default(DateTime) ? date : pirData.PIRWEF);
        x.set.Rows.RemoveAll(r => r.MasterCode == pirData.MasterCode);
        x.set.Rows.Add(pirData);
        savePirSet(x);
    }

    /// <summary>Whether the party (code) has a row of the item in force on the date.</summary>
    public bool checkPIRCombinationExist(int pirType, long code, long itemCode, int vchType, DateTime date, long branchCode)
        => loadPIR(pirType, code, vchType, date, -1L, false, branchCode, null, false, new List<long> { itemCode }).Count > 0;

    /// <summary>The master and the groups above it, nearest first; empty for code 0.</summary>
    private List<long> withParents(long code)
    {
        var chain = new List<long>();
        for (int c = (int)code; c > 0 && !chain.Contains(c) && chain.Count < MAX_GROUP_DEPTH;)
        {
            chain.Add(c);
            int cur = c;
            c = oDbcontext.Master1Set.Where(m => m.Code == cur).Select(m => m.ParentGroupCode).FirstOrDefault() ?? 0;
        }
        return chain;
    }

    /// <summary>A structure's row priced: its non-zero prices and MRP (a blank one leaves the item master's), its discount and markup.</summary>
    private static void takePrices(PricingInfo p, double price, double priceDU, double pricePU, double mrp, double disc, double discAmt, string compoundDisc, double markup, double markupAmt, string compoundMarkup)
    {
        if (price != 0) p.Price = price;
        if (priceDU != 0) p.PriceDU = priceDU;
        if (pricePU != 0) p.PricePU = pricePU;
        if (mrp != 0) p.MRP = mrp;
        p.DiscPercentage = disc; p.DiscAmt = discAmt; p.CompoundDisc = compoundDisc ?? "";
        p.MarkupPercentage = markup; p.MarkupAmt = markupAmt; p.CompoundMarkup = compoundMarkup ?? "";
    }

    /// <summary>
    /// The party's price of the item from the PIR rows in force on the date (the latest with ignoreDate
    /// or no date): the party's row of the item, else of the item's groups, else its groups' rows of the
    /// item, else of the item's groups, nearest group first. mcCode narrows nothing. False when none.
    /// </summary>
    public bool getPIRPrice1(int vchType, long itemCode, long partyCode, long mcCode, long branchCode, ref PricingInfo pricingInfo, DateTime? date = null, bool ignoreDate = false)
    {
        List<long> items = withParents(itemCode), parties = withParents(partyCode);
        var tries = new[] { (4, parties.Take(1), items.Take(1)), (3, parties.Take(1), items.Skip(1)), (2, parties.Skip(1), items.Take(1)), (1, parties.Skip(1), items.Skip(1)) };
        foreach (var (pirType, ps, its) in tries)
            foreach (long party in ps)
                foreach (long item in its)
                {
                    var row = loadPIR(pirType, party, vchType, ignoreDate ? null : date, branchCode: branchCode, itemCodes: new List<long> { item }).FirstOrDefault();
                    if (row == null) continue;
                    pricingInfo = pricingInfo ?? new PricingInfo();
                    takePrices(pricingInfo, row.Price, row.PriceDU, row.PricePU, row.MRP, row.DiscPerc, row.DiscAmt, row.CompoundDiscount, row.MarkUpPerc, row.MarkupAmt, row.CompoundMarkup);
                    return true;
                }
        return false;
    }

    /// <summary>
    /// The slab of the quantity (the first "upto" slab it does not pass, else the "above" slab it passes)
    /// in the quantity-discount structure of the voucher type in force on the date, of the item or else of
    /// its nearest group that has one (the screen keeps them at level 5). partyCode narrows nothing.
    /// </summary>
    public bool getIQDPrice(int vchType, long itemCode, long partyCode, double qty, DateTime date, ref PricingInfo pricingInfo)
    {
        var itemRepository = new ItemRepository(oDbcontext);
        foreach (long code in withParents(itemCode))
        {
            var slabs = itemRepository.loadIQD(vchType, code, 5, date);
            if (slabs.Count == 0) continue;
            var slab = slabs.OrderBy(r => r.SrNo).FirstOrDefault(r => r.DiscBasis == 1 ? qty <= r.Qty : r.DiscBasis == 2 && qty > r.Qty);
            if (slab == null) return false;
            pricingInfo = pricingInfo ?? new PricingInfo();
            takePrices(pricingInfo, slab.Price, 0, 0, slab.MRP, slab.DiscPerc, slab.AbsDiscAmt, slab.CompoundDiscount, slab.MarkUpPerc, slab.AbsMarkUpAmt, slab.CompoundMarkup);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The master of the type and name (made under parentGrp with the alias when there is none); its
    /// code, 0 for a blank name. mastCode and subType are not taken: codes are given out in order.
    /// </summary>
    public long createDefaultMaster(int mastType, string name, int parentGrp, long mastCode = 0L, string alias = "", int subType = 0)
    {
        var existing = ShortMasterStore.FindByName(oDbcontext, (short)mastType, name);
        if (existing != null) return existing.Code;
        string msg = null;
        var created = ShortMasterStore.Create(oDbcontext, (short)mastType, name, ref msg, m =>
        {
            if (parentGrp > 0) m.ParentGroupCode = parentGrp;
            if (!string.IsNullOrWhiteSpace(alias)) m.Alias = alias.Trim();
        });
        return created?.Code ?? 0;
    }

    /// <summary>The item's DTO as the item master saved it (ItemService's record, its Dto element); null when none.</summary>
    private ItemDTO savedItem(long itemCode) => itemDtoOf(setting(ItemRepository.RECTYPE_ITEM_XML, (int)itemCode));

    private List<long> defaultItems(long grpCode, List<long> itemCodes)
        => itemCodes != null && itemCodes.Count > 0 ? itemCodes
            : grpCode > 0 ? getAllChildArr(grpCode, MC.ITEM_MAST)
            : oDbcontext.Master1Set.Where(m => m.MasterType == MC.ITEM_MAST).OrderBy(m => m.Name).Select(m => (long)m.Code).ToList();

    /// <summary>A row of the item's sale (voucher type SALE) or purchase prices and discounts, from the branch row when given.</summary>
    private static PIRData defaultRow(long itemCode, int vchType, ItemDTO i, BranchWisePriceInfo b)
    {
        bool sale = vchType == Controller.Constants.VoucherConstants.SALE;
        if (b == null)
            return new PIRData
            {
                MasterCode = itemCode, MRP = i.MRP, Price = sale ? i.SalePrice : i.PurchasePrice, PriceDU = sale ? i.SalePriceDU : i.PurchasePriceDU,
                PricePU = sale ? i.SalePricePU : i.PurcPricePU, DiscPerc = sale ? i.SalesDiscount : i.PurcDiscount,
                CompoundDiscount = (sale ? i.CompoundSalesDisc : i.CompoundPurcDisc) ?? "", MarkUpPerc = sale ? i.SaleMarkup : i.PurcMarkup,
                CompoundMarkup = (sale ? i.CompoundSalesMarkup : i.CompoundPurcMarkup) ?? ""
            };
        return new PIRData
        {
            MasterCode = itemCode, MRP = b.MRP, Price = sale ? b.SalePrice : b.PurchasePrice, PriceDU = sale ? b.SalePriceDU : b.PurcPriceDU,
            PricePU = sale ? b.SalePricePU : b.PurcPricePU, DiscPerc = sale ? b.SalesDiscount : b.PurcDiscount,
            CompoundDiscount = (sale ? b.CompoundSaleDiscount : b.CompoundPurcDiscount) ?? "", MarkUpPerc = sale ? b.SalesMarkup : b.PurcMarkup,
            CompoundMarkup = (sale ? b.CompoundSaleMarkup : b.CompoundPurcMarkup) ?? "", PIRWEF = b.WEFDate, BranchCode = b.tmpBranchCode
        };
    }

    /// <summary>
    /// The item master's prices and discounts of the items (itemCodes; else those under the item group
    /// the screen passes as partyCode; else all items). mcCode narrows nothing.
    /// </summary>
    public List<PIRData> getItemsDefaultPriceDisc(int vchType, long partyCode, long mcCode, List<long> itemCodes)
        => getItemsDefaultPriceDiscForBranch(-1, vchType, partyCode, default(DateTime), itemCodes);

    /// <summary>
    /// As getItemsDefaultPriceDisc, from the item's price row of the branch in force on the date (no
    /// date: its latest) where the item keeps one (ItemDTO.MaintainMultiBranchDet).
    /// </summary>
    public List<PIRData> getItemsDefaultPriceDiscForBranch(long branchCode, int vchType, long partyCode, DateTime date, List<long> itemCodes)
    {
        var list = new List<PIRData>();
        foreach (long code in defaultItems(partyCode, itemCodes))
        {
            var item = savedItem(code);
            if (item == null) continue;
            var branchRow = item.MaintainMultiBranchDet?.Where(b => b.tmpBranchCode == branchCode && (date == default(DateTime) || b.WEFDate <= date))
                .OrderBy(b => b.WEFDate).LastOrDefault();
            list.Add(defaultRow(code, vchType, item, branchRow));
        }
        return list;
    }
}
